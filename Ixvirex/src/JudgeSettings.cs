/*
 * Loads judge settings from an XML file whose root element is csSetting, copying the text of each
 * known child element into a field. Each field is exposed through a read-only property and is set
 * only in the constructor. When the file does not exist, every field gets a fixed default. When
 * the file exists, any field whose element is absent keeps its type default (false, 0 or null), so
 * ListenPort is 0 rather than 12345 and ProxyPort is 0 rather than -1.
 */
using UnityEngine;
using System.IO; // file stream 
using System.Xml; // XmlDocument
using System.Xml.XPath;// xpath

public class JudgeSettings
{
    bool mUseLocalAssets;
    string mDomain;
    string mProxyAddress;
    int mProxyPort;
    string mProxyKey;
    int mListenPort;
    int mGameMode;

    string mSettingInfo;
    string mLocation;
    /// <summary>
    /// Holds the path only when the file was found; otherwise it stays empty.
    /// </summary>
    string mXmlPath = string.Empty;

    public JudgeSettings(string xmlPath)
    {
        if (File.Exists(xmlPath))
        {
            mXmlPath = xmlPath;

            using (FileStream fs = File.Open(xmlPath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                XmlDocument xDoc = new XmlDocument();
                // A null resolver stops the parser from fetching external resources, such as DTDs
                // or entities, that the document refers to.
                xDoc.XmlResolver = null;
                xDoc.Load(fs);

                // If the root element is not csSetting, settingNode is null and the next
                // SelectSingleNode call throws a NullReferenceException.
                XmlNode settingNode = xDoc.SelectSingleNode("/csSetting");
                XmlNode node;

                if ((node = settingNode.SelectSingleNode("LocalAssets")) != null)
                {
                    // TryParse accepts true or false in any letter case; other text leaves the
                    // field false.
                    bool.TryParse(node.InnerText, out mUseLocalAssets);
                }

                if ((node = settingNode.SelectSingleNode("Domain")) != null)
                {
                    mDomain = node.InnerText;
                }
                if ((node = settingNode.SelectSingleNode("Host")) != null)
                {
                    mProxyAddress = node.InnerText;
                }
                if ((node = settingNode.SelectSingleNode("Port")) != null)
                {
                    // Unparseable text leaves the port at 0, not at the -1 used when the file is
                    // missing.
                    int.TryParse(node.InnerText, out mProxyPort);
                }
                if ((node = settingNode.SelectSingleNode("PKEY")) != null)
                {
                    mProxyKey = node.InnerText;
                }

                if ((node = settingNode.SelectSingleNode("ListenPort")) != null)
                {
                    int.TryParse(node.InnerText, out mListenPort);
                }
                if ((node = settingNode.SelectSingleNode("Mode")) != null)
                {
                    int.TryParse(node.InnerText, out mGameMode);
                }

                if ((node = settingNode.SelectSingleNode("Info")) != null)
                {
                    mSettingInfo = node.InnerText;
                }
                if ((node = settingNode.SelectSingleNode("Location")) != null)
                {
                    mLocation = node.InnerText;
                }
            }
        }
        else
        {
            // default parameter
            mUseLocalAssets = false;
            mDomain = string.Empty;
            mProxyAddress = string.Empty;
            // The values -1 and 12345 apply only on this branch, when no file exists.
            mProxyPort = -1;
            mProxyKey = string.Empty;
            mListenPort = 12345;
            mGameMode = 0;
            mSettingInfo = string.Empty;
            mLocation = string.Empty;
        }
    }

    public bool UseLocalAssets
    {
        get { return mUseLocalAssets; }
    }

    public string Domain
    {
        get { return mDomain; }
    }
    public string ProxyAddress
    {
        get { return mProxyAddress; }
    }
    public int ProxyPort
    {
        // Returns -1 when the file is missing, and 0 when the Port element is absent or not a
        // number.
        get { return mProxyPort; }
    }
    public string ProxyKey
    {
        get { return mProxyKey; }
    }

    public int ListenPort
    {
        // Returns 12345 when the file is missing, and 0 when the ListenPort element is absent or
        // not a number.
        get { return mListenPort; }
    }
    public int GameMode
    {
        get { return mGameMode; }
    }

    public string Info
    {
        get { return mSettingInfo; }
    }
    public string Location
    {
        get { return mLocation; }
    }
}
