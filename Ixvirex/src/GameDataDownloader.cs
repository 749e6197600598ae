/*
 * Downloads a table-list CSV, then fetches each asset bundle it lists and copies the bundle's
 * elements into static dictionaries keyed by element Id, which other code reads directly. Awake
 * creates every dictionary and the parser before calling the base class. DownloadAllCsv waits for
 * the table CSV, whose parsed list SingleCsvFinish stores in mAssetBundleData, and only then
 * starts DownloadDataTable over that list. Each bundle is tried against successive asset locations
 * until one succeeds, then dispatched by name to its dictionary, raising progress per bundle and
 * one completion event at the end. Each Awake reassigns the shared static dictionaries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameDataDownloader : Downloader
{
    /// <summary>
    /// Raised after the table CSV has been parsed, always with TABLE_CSV as its argument whatever
    /// csvName was passed.
    /// </summary>
    public event Action<string> OnTableCsvComplete;
    /// <summary>
    /// Raised after each bundle loads, with its name and the fraction of the list reached; for
    /// example the third of eight entries reports 3/8 = 0.375.
    /// </summary>
    public event Action<string, float> OnProgress;
    /// <summary>
    /// Raised once when the bundle loop ends, even if some bundles failed at every location, since
    /// failures are only reported.
    /// </summary>
    public event Action OnAllElementComplete;

    public const string TABLE_CSV = "tableCRC.csv";
    /// <summary>
    /// One static table per bundle name, filled by GenerateDataTable; an element whose Id is
    /// already present overwrites the earlier entry.
    /// </summary>
    public static Dictionary<string, TankDataElement> TankData;
    public static Dictionary<string, SpGunElement> GunData;
    public static Dictionary<string, DecalElement> DecalData;
    public static Dictionary<string, BroadcastElement> BroadCastData;
    public static Dictionary<string, RewardElement> RewardData;
    public static Dictionary<string, GrowElement> GrowData;
    public static Dictionary<string, GrowElement> GrowCostData;
    public static Dictionary<string, InboxElement> InboxData;
    public static Dictionary<string, BuffElement> BuffData;
    public static Dictionary<string, IapElement> IapData;
    public static Dictionary<string, Iap2Element> Iap2Data;
    public static Dictionary<string, SingleScoreRankElement> SingleScoreRankData;
    public static Dictionary<string, RankEventElement> RankEventData;
    public static Dictionary<string, GlobalRankElement> GlobalRankData; 
	public static Dictionary<string, MonthlyBonusElement> MonthlyData;
	public static Dictionary<string, DriverElement> DriverData;
	public static Dictionary<string, DriverComboElement> DriverComboData;
	public static Dictionary<string, DriverEffectElement> DriverEffectData;
    public static Dictionary<string, GrowElement> GrowDriverData;
    public static Dictionary<string, GrowElement> GrowDriverExpData;
	public static Dictionary<string, GrowGunElement> GrowGunData;
	public static Dictionary<string, ItemElement> ItemData;
	public static Dictionary<string, FireRecoilElement> FireRecoilData;
	public static Dictionary<string, FireRecoilSetElement> FireRecoilSetData;
	public static Dictionary<string, TacticsTeamElement> TacticsTeamData;
	public static Dictionary<string, TacticsFormationElement> TacticsFormationData;
	public static Dictionary<string, TacticsTerrainElement> TacticsTerrainData;
	public static Dictionary<string, TacticsBattleScoreElement> TacticsBattleScoreData;
	public static Dictionary<string, TacticsWarMapElement> TacticsWarMapData;
	public static Dictionary<string, TacticsWarRankRewardElement> TacticsWarRankRewardData;
	public static Dictionary<string, EmotionElement> EmotionData;
	public static Dictionary<string, AIAct2Element> AIAct2Data;

    /// <summary>
    /// Entries parsed from the table CSV; replaced wholesale on success and cleared on failure.
    /// </summary>
    private List<AssetBundleData> mAssetBundleData;
    /// <summary>
    /// Held in a field rather than a local so DisposeWWW can release the current request from any
    /// step, including after the loop.
    /// </summary>
    private WWW mWWW;

    /// <summary>
    /// Dictionaries and parser are assigned before base.Awake runs, so anything the base class
    /// starts there finds them ready; reassignment discards whatever an earlier instance had
    /// loaded.
    /// </summary>
    protected override void Awake()
    {
        TankData = new Dictionary<string, TankDataElement>();
        GunData = new Dictionary<string, SpGunElement>();
        DecalData = new Dictionary<string, DecalElement>();
        BroadCastData = new Dictionary<string, BroadcastElement>();
        RewardData = new Dictionary<string, RewardElement>();
        GrowData = new Dictionary<string, GrowElement>();
        GrowCostData = new Dictionary<string, GrowElement>();
        InboxData = new Dictionary<string, InboxElement>();
        BuffData = new Dictionary<string, BuffElement>();
        IapData = new Dictionary<string, IapElement>();
        Iap2Data = new Dictionary<string, Iap2Element>();
        SingleScoreRankData = new Dictionary<string, SingleScoreRankElement>();
        RankEventData = new Dictionary<string, RankEventElement>();
        GlobalRankData = new Dictionary<string, GlobalRankElement>();
        MonthlyData = new Dictionary<string, MonthlyBonusElement>();
		DriverData = new Dictionary<string, DriverElement>();
        DriverComboData = new Dictionary<string, DriverComboElement>();
        DriverEffectData = new Dictionary<string, DriverEffectElement>();
        GrowDriverData = new Dictionary<string,GrowElement>();
        GrowDriverExpData = new Dictionary<string, GrowElement>();
        GrowGunData = new Dictionary<string, GrowGunElement>();
		ItemData = new Dictionary<string, ItemElement>();
        FireRecoilData = new Dictionary<string,FireRecoilElement>();
        FireRecoilSetData = new Dictionary<string, FireRecoilSetElement>();
		TacticsTeamData =new Dictionary<string, TacticsTeamElement>();
		TacticsFormationData =new Dictionary<string, TacticsFormationElement>();
		TacticsTerrainData =new Dictionary<string, TacticsTerrainElement>();
		TacticsBattleScoreData =new Dictionary<string, TacticsBattleScoreElement>();
		TacticsWarMapData = new Dictionary<string,TacticsWarMapElement>();
		TacticsWarRankRewardData = new Dictionary<string,TacticsWarRankRewardElement>();
		EmotionData = new Dictionary<string, EmotionElement>();
		AIAct2Data = new Dictionary<string, AIAct2Element>();

        mParser = new CsvAssetBundleDataParser();
        mAssetBundleData = new List<AssetBundleData>();

        base.Awake();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Dropping subscribers keeps destroyed listeners from being held or called by this object.
        OnTableCsvComplete = null;
        OnProgress = null;
        OnAllElementComplete = null;
    }

    protected override IEnumerator DownloadAllCsv()
    {
        // Waits for the table CSV; success fills mAssetBundleData through SingleCsvFinish, failure
        // clears it through SingleCsvFail.
        yield return StartCoroutine(DownloadSingleCsv(TABLE_CSV));

        // With the error flag set, the bundle phase is skipped, so neither progress nor the
        // completion event is raised.
        if (mError)
            yield break;

        // Started without yielding on it, so this coroutine ends at once while the bundle loop
        // continues on its own.
        StartCoroutine(DownloadDataTable(mAssetBundleData));
    }

    protected override void SingleCsvFinish(WWW www, string csvName)
    {
        mAssetBundleData = mParser.Parse(www.bytes);
        NotifyTableCsvComplete();
    }

    protected override void SingleCsvFail()
    {
        mAssetBundleData.Clear();
    }

    /// <summary>
    /// Processes entries strictly in list order, one request at a time; an entry that fails at
    /// every location is skipped and the loop moves on.
    /// </summary>
    private IEnumerator DownloadDataTable(List<AssetBundleData> download)
    {
        for (int i = 0; i < download.Count; i++)
        {
            AssetBundleData data = download[i];

            int tryIndex = 0;
            // Each tryIndex from 0 to LocationNum - 1 picks a different base URL in GetPath; the
            // first success breaks out, so later locations are only used after earlier ones fail.
            while (tryIndex < AssetLoader.LocationNum)
            {
                string url = GetPath(data, tryIndex);

                // The entry's Version is passed so a cached bundle with a matching version is
                // reused instead of downloaded again.
                mWWW = WWW.LoadFromCacheOrDownload(url, data.Version);
                // Yielding 0 polls the request once per frame until it finishes.
                while (!mWWW.isDone)
                    yield return 0;

                if (string.IsNullOrEmpty(mWWW.error))
                {
                    GenerateDataTable(data, mWWW.assetBundle);
                    DisposeWWW();
                    // i + 1 is the entry's position, so earlier skipped entries still count toward
                    // the fraction.
                    NotifyProgress(data.Name, i + 1, download.Count);
                    break;
                }
                else
                {
                    // One report per failed attempt, so an entry failing at three locations
                    // produces three reports.
                    IssueUtility.IssueDL(IssueUtility.IssueCode.dl_table_fail, url, new string[] { mWWW.error });
                    DisposeWWW();
                    tryIndex++;
                }
            }
        }

        // Stops coroutines on this component, and the final DisposeWWW releases any request still
        // held before completion is announced.
        StopAllCoroutines();
        DisposeWWW();

		Funnel.Log (Funnel.Node.file_downloaded_end, false);

        NotifyAllElementComplete();

        yield return null;
    }

    private void NotifyAllElementComplete()
    {
        if (OnAllElementComplete != null)
            OnAllElementComplete();
    }

    /// <summary>
    /// Builds base URL + Type + "/" + Name + ".unity3d"; with base "B", Type "T" and Name
    /// "GrowTable" the result is "BT/GrowTable.unity3d", so the base URL must carry its own
    /// trailing separator.
    /// </summary>
    private string GetPath(AssetBundleData data, int index)
    {
        return string.Format("{0}{1}/{2}.unity3d", AssetLoader.GetAssetURL(index), data.Type, data.Name);
    }

    private void DisposeWWW()
    {
        if (mWWW != null)
        {
            mWWW.Dispose();
            mWWW = null;
        }
    }

    /// <summary>
    /// Chooses the target dictionary by the entry's Name; unrecognised names load nothing but their
    /// bundle is still unloaded below.
    /// </summary>
    private void GenerateDataTable(AssetBundleData data, AssetBundle assetBundle)
    {
        switch (data.Name)
        {
            case "NewTankTable":
                Add<NewTankScriptable, TankDataElement>(assetBundle, data.Name, TankData);
                break;
            case "SpGunTable":
                Add<SpGunScriptable, SpGunElement>(assetBundle, data.Name, GunData);
                break;
            case "NewDecalTable":
                Add<DecalScriptable, DecalElement>(assetBundle, data.Name, DecalData);
                break;
            case "RewardTable":
                Add<RewardScriptable, RewardElement>(assetBundle, data.Name, RewardData);
                break;
            case "BroadcastTable":
                Add<BroadcastScriptable, BroadcastElement>(assetBundle, data.Name, BroadCastData);
                break;
            case "GrowTable":
                Add<GrowScriptable, GrowElement>(assetBundle, data.Name, GrowData);
                break;
            case "GrowCostTable":
                Add<GrowCostScriptable, GrowElement>(assetBundle, data.Name, GrowCostData);
                break;
            case "InboxTable":
                Add<InboxScriptable, InboxElement>(assetBundle, data.Name, InboxData);
                break;
            case "BuffTable":
                Add<BuffScriptable, BuffElement>(assetBundle, data.Name, BuffData);
                break;
            case "IapTable":
                Add<IapScriptable, IapElement>(assetBundle, data.Name, IapData);
                break;
            case "Iap2Table":
                Add<Iap2Scriptable, Iap2Element>(assetBundle, data.Name, Iap2Data);
                break;
            case "SingleScoreRank":
                Add<SingleScoreRankScriptable, SingleScoreRankElement>(assetBundle, data.Name, SingleScoreRankData);
                break;
            case "RankEvent":
                Add<RankEventScriptable, RankEventElement>(assetBundle, data.Name, RankEventData);
                break;
            case "GlobalRank":
                Add<GlobalRankScriptable, GlobalRankElement>(assetBundle, data.Name, GlobalRankData);
                break;
            case "MonthlyBonusTable":
                Add<MonthlyBonusScriptable, MonthlyBonusElement>(assetBundle, data.Name, MonthlyData);
                break;
			case "DriverTable":
				Add<DriverScriptable,DriverElement>(assetBundle,data.Name,DriverData);
				break;
            case "DriverComboTable":
                Add<DriverComboScriptable, DriverComboElement>(assetBundle, data.Name, DriverComboData);
                break;
            case "DriverEffectTable":
                Add<DriverEffectScriptable, DriverEffectElement>(assetBundle, data.Name, DriverEffectData);
                break;
            case "GrowDriverTable":
                Add<GrowDriverScriptable, GrowElement>(assetBundle, data.Name, GrowDriverData);
                break;
            case "GrowDriverExpTable":
                Add<GrowDriverExpScriptable, GrowElement>(assetBundle, data.Name, GrowDriverExpData);
                break;
			case "TeamTable":
				Add<TacticsTeamScriptable, TacticsTeamElement>(assetBundle, data.Name, TacticsTeamData);
				break;
			case "FormationTable":
				Add<TacticsFormationScriptable, TacticsFormationElement>(assetBundle, data.Name, TacticsFormationData);
				break;
			case "TerrainTable":
				Add<TacticsTerrainScriptable, TacticsTerrainElement>(assetBundle, data.Name, TacticsTerrainData);
				break;
			case "scoreMatch":
				Add<TacticsBattleScoreScriptable, TacticsBattleScoreElement>(assetBundle, data.Name, TacticsBattleScoreData);
				break;
			case "WarMap":
				Add<TacticsWarMapScriptable, TacticsWarMapElement>(assetBundle, data.Name, TacticsWarMapData);
				break;
			case "WarRankReward":
				Add<TacticsWarRankRewardScriptable, TacticsWarRankRewardElement>(assetBundle, data.Name, TacticsWarRankRewardData);
				break;
            case "GrowGun2Table":
				Add<GrowGunScriptable, GrowGunElement>(assetBundle, data.Name, GrowGunData);
				break;
			case "ItemTable":
                Add<ItemScriptable, ItemElement>(assetBundle, data.Name, ItemData);
                break;
            case "Emotion":
                Add<EmotionScriptable, EmotionElement>(assetBundle, data.Name, EmotionData);
                break;
            case "AIAct2Table":
                Add<AIAct2Scriptable, AIAct2Element>(assetBundle, data.Name, AIAct2Data);
                break;
            case "FireRecoilTable":
                Add<FireRecoilScriptable, FireRecoilElement>(assetBundle, data.Name, FireRecoilData);
                break;
            case "FireRecoilSetTable":
                Add<FireRecoilSetScriptable, FireRecoilSetElement>(assetBundle, data.Name, FireRecoilSetData);
                break;
            case "i18n":
                I18nHandle(assetBundle);
                break;
            default:
                break;
		}

		// The i18n bundle is unloaded with false so the TextAsset handed to Localization2 stays
		// usable; other bundles are unloaded with true, after Add has already put their element
		// references into the dictionaries.
		if (data.Name == "i18n") {
			assetBundle.Unload (false);
		} else {
			assetBundle.Unload (true);
		}
	}

    /// <summary>
    /// Loads the asset named tableId as T and adds each element of its Content under its Id; if no
    /// asset of that name and type exists, the as-cast yields null and reading Content throws.
    /// </summary>
    private void Add<T, T2>(AssetBundle assetBundle, string tableId, Dictionary<string, T2> dict)
        where T : ScriptableBase<T2>
        where T2 : Element
    {
        T scriptableBase = assetBundle.Load(tableId, typeof(T)) as T;
        foreach (T2 t in scriptableBase.Content)
            dict[t.Id] = t;
    }

    /// <summary>
    /// Looks up a cost by level, truncating the stored float; with Values {100, 250.7}, level 1
    /// gives 250, while level 2, a negative level, an empty id or an unknown id returns false with
    /// cost 0.
    /// </summary>
    public static bool TryGetGrowCost(string growCostId, int level, out int cost)
    {
        if (string.IsNullOrEmpty(growCostId) || GrowCostData == null || !GrowCostData.ContainsKey(growCostId))
        {
            cost = 0;
            return false;
        }

        float[] costs = GrowCostData[growCostId].Values;
        if (level < 0 || level >= costs.Length)
        {
            cost = 0;
            return false;
        }

        cost = (int)costs[level];
        return true;
    }

    /// <summary>
    /// Does nothing when no Localization2 instance exists, leaving the bundle's text unused.
    /// </summary>
    private void I18nHandle(AssetBundle ab)
    {
        Localization2 l2 = Localization2.instance;
        if (l2 != null)
        {
            l2.Seti18nFromBundle(ab.mainAsset as TextAsset);
        }
    }

    private void NotifyTableCsvComplete()
    {
        if (OnTableCsvComplete != null)
            OnTableCsvComplete(TABLE_CSV);
    }

    /// <summary>
    /// Both operands are cast to float because integer division would give 0 for every entry except
    /// the last.
    /// </summary>
    private void NotifyProgress(string fileName, int index, int total)
    {
        if (OnProgress != null)
            OnProgress(fileName, (float)index / (float)total);
    }
}
