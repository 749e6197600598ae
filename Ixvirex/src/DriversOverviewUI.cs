using UnityEngine;
using System.Collections.Generic;

[NullCheckable]
//ドライバー概要
public class DriversOverviewUI : MonoBehaviour, IPopBackClickHandler
{
    public dfControl Container = null;
    [SerializeField]
    private dfPanel m_Scroller = null;
    [SerializeField]
    private GameObject m_AttributeItem = null;
    [SerializeField]
    private GameObject m_HorizontalItem = null;
    [SerializeField]
    private dfPanel m_AttributeItemPanel = null;
    [SerializeField]
    private dfPanel m_HorizontalItemPanel = null;
    [SerializeField]
    private LoadDriverFigure[] m_Avator = null;
    private static bool mIsOpened = false;
    
    private int mMaxDriverNumber = 5;

    private static DriversOverviewUI mInstance = null;
    public static DriversOverviewUI Instance
    {
        get
        {
            if (mInstance == null)
            {
                InstanceOverviewUI();
            }
            return mInstance;
        }
        set
        {
            mInstance = value;
        }
    }

    public static bool isOpen { get { return mIsOpened; } }

    private void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public static bool Open(List<Driver> list, int maxDriverNumber)
    {
        if (Instance != null)
        {
            Instance.mMaxDriverNumber = maxDriverNumber;
            Instance.Show(true);
            Instance.ContentUpdate(list);
            return true;
        }
        return false;
    }

    public static bool Close()
    {
        Instance.Show(false);
        return true;
    }

    public bool OnBackClick()
    {
        return SelectTankDriversUI.Close();
    }

    private static void InstanceOverviewUI()
    {
        
        IDFControlHost parent = null;

        if (SelectTankDriversUI.Instance != null)
        {
            parent = SelectTankDriversUI.Instance.Container;
        }

        // 表示先が決定できない場合は表示しない
        if (parent == null)
        {
            if (G.debugModeDisplay)
                Debug.LogWarning("InstanceOverviewUI() / Instance or App.Instance is null.");
            return;
        }

        GameObject prefab = Resources.Load("Prefab/UI/DriversOverview/DriversOverviewUI", typeof(GameObject)) as GameObject;

        if (prefab == null)
        {
            if (G.debugModeDisplay)
                Debug.LogError("InstanceOverviewUI() / load failed.");
            return;
        }
        parent.AddPrefab(prefab);
    }

    private void Show(bool visible)
    {
        if (Container != null)
        {
            if (!visible)
            {
                ClearItem();
            }
            mIsOpened = visible;
            Container.IsVisible = visible;
        }
    }

    private void ContentUpdate(List<Driver> list)
    {
        Dictionary<string, AttributeItem.AttributeInfo> skillDict = SkillCategory(list);
        SetAvator(list);

        List<AttributeItem.AttributeInfo> infoList = new List<AttributeItem.AttributeInfo>();
        foreach (var item in skillDict)
        {
            infoList.Add(item.Value);
        }

        dfPanel prefabPanel = m_AttributeItem.GetComponent<dfPanel>();
        if (prefabPanel != null)
        {
            m_Scroller.Height = infoList.Count * prefabPanel.Height;
        }
        Vector3 relativePosition = Vector3.zero;
        int index = 0;
        foreach (AttributeItem.AttributeInfo info in infoList)
        {
            dfPanel panel = m_AttributeItemPanel.AddPrefab(m_AttributeItem) as dfPanel;
            AttributeItem item = panel.GetComponent<AttributeItem>();
            item.SetAttributeItemInfo(info);
            panel.RelativePosition = relativePosition;
            if (index % 2 == 0)
            {
                dfSlicedSprite hor = m_HorizontalItemPanel.AddPrefab(m_HorizontalItem).GetComponent<dfSlicedSprite>();
                hor.RelativePosition = relativePosition;
            }
            relativePosition += Vector3.up * panel.Height;

            index++;
        }
    }

    private Dictionary<string, AttributeItem.AttributeInfo> SkillCategory(List<Driver> list)
    {
        Dictionary<string, AttributeItem.AttributeInfo> skillDict = new Dictionary<string, AttributeItem.AttributeInfo>();
        if(GameDataDownloader.DriverData == null)
        {
            return skillDict;
        }

        DriverElement element = null;
        for (int i = 0; i < list.Count; i++)
        {
            if(G.debugModeDisplay)
                Debug.Log(list[i].Id + "_" + list[i].EffPlus1 + "_" + list[i].EffPlus2 + "_" + list[i].EffPlus3);

            try
            {
                if (GameDataDownloader.DriverData.TryGetValue(list[i].Id, out element))
                {
                    Dictionary<string, int> skillRt = GetSkillDictionary(element, list[i]);

                    foreach (var item in skillRt)
                    {
#if UNITY_EDITOR
                        if (G.debugModeDisplay)
                            Debug.Log(OverviewCommonDefine.GetSkillName(item.Key) + "_" + item.Value);
#endif
                        if (!skillDict.ContainsKey(item.Key))
                        {
                            AttributeItem.AttributeInfo info = new AttributeItem.AttributeInfo();
                            skillDict[item.Key] = info;
                        }
                        skillDict[item.Key].Name = item.Key;
                        skillDict[item.Key].Drivers[i] += item.Value;

                    }
                }
                else
                {
                    if (G.debugModeDisplay)
                        Debug.LogWarning("Not found " + list[i].Id);
                }
            }
            catch (System.Exception e)
            {
                if (G.debugModeDisplay)
                    Debug.LogError("DriverOverviewUI/SkillCategory()/error : " + e.ToString());
            }
        }
        return skillDict;
    }

    private Dictionary<string, int> GetSkillDictionary(DriverElement element, Driver driver)
    {
        Dictionary<string, int> skillRt = new Dictionary<string, int>();
        if (element.Effect1Id.Length > 0)
        {
            skillRt[element.Effect1Id] = (element.Effect1Num + driver.EffPlus1);
        }
        if (element.Effect2Id.Length > 0)
        {
            skillRt[element.Effect2Id] = (element.Effect2Num + driver.EffPlus2);
        }
        if (element.Effect3Id.Length > 0)
        {
            skillRt[element.Effect3Id] = (element.Effect3Num + driver.EffPlus3);
        }
        return skillRt;
    }

    private void SetAvator(List<Driver> list)
    {
        for (int i = 0; i < mMaxDriverNumber; i++)
        {
            if (i < list.Count)
            {
                m_Avator[i].LoadFigure(list[i].Id);
            }
            else
            {
                m_Avator[i].UnloadFigure();
            }
        }
    }

    private void ClearItem()
    {
        AttributeItem[] atts = m_AttributeItemPanel.GetComponentsInChildren<AttributeItem>();
        foreach (AttributeItem att in atts)
        {
            Destroy(att.gameObject);
        }

        dfSlicedSprite[] hors = m_HorizontalItemPanel.GetComponentsInChildren<dfSlicedSprite>();
        foreach (dfSlicedSprite hor in hors)
        {
            Destroy(hor.gameObject);
        }
    }
}
