/*
 * Fills one attribute row: a localized name, one label per driver contribution, a signed total and
 * a localized effect text. The effect text comes from buff ids chosen by downloaded driver-effect
 * thresholds. SetAttributeItemInfo renders the whole row in one pass. It sums the driver values,
 * passes the sum to GetEffectText to pick a buff id, and stores that id so the effect label's
 * single click handler can open the matching item detail through OnEffectClick. Calling it again
 * refreshes the row without adding more handlers.
 */
using System;
using UnityEngine;
using Ixvirex.Tank.UI.V3;

public class AttributeItem : MonoBehaviour
{
    [SerializeField]
    private dfPanel m_Panel;

    [SerializeField]
    private dfLabel m_dfName;

    [SerializeField]
    private dfLabel[] m_dfDrivers;

    [SerializeField]
    private dfLabel m_dfTotal;

    [SerializeField]
    private dfLabel m_dfEffect;

    public class AttributeInfo
    {
        public string Name = string.Empty;
        /// <summary>
        /// Read by index for every driver label, so it must hold at least as many entries as
        /// m_dfDrivers has labels.
        /// </summary>
        public int[] Drivers = new int[5];
        public int Total;
        public string Effect = string.Empty;
    }

    readonly Color GREEN = new Color( 168 / 255f, 1f, 0f );
    readonly Color RED = new Color( 0.95686275f, 0.1764706f, 0.1764706f );

    AttributeInfo mAttributeInfo;
    string mEffectID = string.Empty;
    /// <summary>
    /// Set on the first SetAttributeItemInfo call so the Click handler is attached only once across
    /// refreshes.
    /// </summary>
    bool mEffectClickBound;

    public void SetAttributeItemInfo( AttributeInfo info)
    {
        mAttributeInfo = info;
        string plusSymbol = "+";
        // Set Attribute name
        m_dfName.Text = mAttributeInfo.Name.GetLang();
        // Set Driver Attribute value
        int sum = 0;
        // Positive values get a leading plus and GREEN, negative ones keep their minus sign and
        // get RED, and zero leaves the label blank. Every value, zero included, goes into the sum.
        // Example: drivers 3, -1, 0, 2, 0 give labels "+3", "-1", "", "+2", "" and a sum of 4.
        for( int i = 0; i < m_dfDrivers.Length; ++i )
        {
            if( mAttributeInfo.Drivers[ i ] > 0 )
            {
                m_dfDrivers[ i ].Text = plusSymbol + mAttributeInfo.Drivers[ i ].ToString();
                m_dfDrivers[ i ].Color = GREEN;
            }
            else if( mAttributeInfo.Drivers[ i ] < 0 )
            {
                m_dfDrivers[ i ].Text = mAttributeInfo.Drivers[ i ].ToString();
                m_dfDrivers[ i ].Color = RED;
            }
            else
            {
                m_dfDrivers[ i ].Text = string.Empty;
            }
            sum += mAttributeInfo.Drivers[ i ];
        }
        // Set total value
        m_dfTotal.Text = sum > 0? plusSymbol + sum.ToString() : sum.ToString();
        string EffectID = GetEffectText(mAttributeInfo.Name, sum);
     
        m_dfEffect.Text = EffectID.GetLang();
        // Set color
        if ( sum > 0)
        {
            m_dfTotal.Color = GREEN;
            m_dfEffect.Color = GREEN;
        }

        else
        {
            m_dfTotal.Color = RED;
            m_dfEffect.Color = RED;
        }
        mEffectID = EffectID;
        if ( mEffectClickBound )
        {
            return;
        }
        mEffectClickBound = true;
        // The lambda reads mEffectID when clicked rather than capturing EffectID, so later
        // refreshes change what a click opens without rebinding.
        m_dfEffect.Click += ( dfControl c , dfMouseEventArgs args ) => 
        {
            OnEffectClick(mEffectID );
        };
    }

    /// <summary>
    /// Maps a summed value to a buff id using the thresholds stored under that attribute name. It
    /// returns empty when no data is loaded, the name is unknown, the value lies between WTotal and
    /// S1Total, or reading the element throws. A zero S2Total or S3Total means the tier below it
    /// has no upper limit. Example with WTotal -3, S1Total 5, S2Total 10, S3Total 0: -4 gives
    /// WBuffId, 2 gives empty, 7 gives S1BuffId, 12 gives S2BuffId.
    /// </summary>
    private string GetEffectText(string skill,int value)
    {
        string text = string.Empty;

        if (GameDataDownloader.DriverEffectData == null)
        {
            return text;
        }
        DriverEffectElement DriverEffectData = null;
        if (GameDataDownloader.DriverEffectData.TryGetValue(skill,out DriverEffectData))
        {
            try
            {
                int s1Total = DriverEffectData.S1Total;
                int s2Total = DriverEffectData.S2Total;
                int s3Total = DriverEffectData.S3Total;
                int wTotal = DriverEffectData.WTotal;
                // The weak tier is tested first, so a value at or below WTotal never reaches the
                // positive tiers.
                if (value <= wTotal)
                {
                    text = DriverEffectData.WBuffId;
                }
                else if (value < s1Total)
                {
                    text = string.Empty;
                }
                else
                {
                    if (value >= s1Total && (s2Total == 0 || value < s2Total))
                    {
                        text = DriverEffectData.S1BuffId;
                    }
                    else if (value >= s2Total && (s3Total == 0 || value < s3Total))
                    {
                        text = DriverEffectData.S2BuffId;
                    }
                    else if (value >= s3Total)
                    {
                        text = DriverEffectData.S3BuffId;
                    }
                }
            }
            catch (Exception)
            {
                
            }
        }
        return text;
    }

    void OnEffectClick(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            return;
        }
        SoundMgr.ClickSound();
        // The detail key is the buff id with "1" appended, localized before it is handed to
        // ItemDetailUI.
        string itemDetailID = id + "1";
        ItemDetailUI.OpenUI(Localization2.Localize(itemDetailID));
    }
}
