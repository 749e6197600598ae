/*
 * Loads the pre-match asset bundles, sounds and tank effect data while driving the match screen's
 * progress bars, and tracks scene bundles per level so they can be released later. LoadGameAsset
 * loads two bundle folders one after another, then hands its running count to PreloadMusic, which
 * polls the sound preload each frame and may trigger an automatic join at the end. Scene bundles
 * go into a static current list. UnloadLevel releases the previous list and rotates current into
 * it, while UnLoadAssetBundle releases both lists at once. The smoke and trail data loaded by
 * CoLoadTankEffects are cached in static fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ixvirex.Tank.UI.V3;
using JsonFx.Json;
using UnityEngine;

// Token: 0x02000466 RID: 1126
public class GameAssetLoadMgr : MonoSingleton<GameAssetLoadMgr>
{
	// Token: 0x06001BC5 RID: 7109 RVA: 0x000D7990 File Offset: 0x000D5B90
	protected override void Awake()
	{
		base.Awake();
		// The bundle lists are static and outlive this instance, so they are only created when
		// absent; bundles recorded earlier are kept.
		if (GameAssetLoadMgr.mLastBundles == null)
		{
			GameAssetLoadMgr.mLastBundles = new List<AssetLoader.csBundleUnit>();
		}
		if (GameAssetLoadMgr.mCurrentBundles == null)
		{
			GameAssetLoadMgr.mCurrentBundles = new List<AssetLoader.csBundleUnit>();
		}
	}

	// Token: 0x06001BC6 RID: 7110 RVA: 0x000D79B8 File Offset: 0x000D5BB8
	public IEnumerator LoadGameAsset(bool autoJoinSend = false)
	{
		this.mAutoJoinSend = autoJoinSend;
		AssetLoader.AssetFolder[] gameAssets = new AssetLoader.AssetFolder[]
		{
			AssetLoader.AssetFolder.NewEffect,
			AssetLoader.AssetFolder.SceneItem
		};
		SoundMgr.PreloadInfo info = new SoundMgr.PreloadInfo(new string[]
		{
			"battle_OGG"
		}, 10f);
		// Steps are bundle folders plus sound items; with 2 folders and info.Total of 3, the label
		// counts up to (5/5).
		int total = gameAssets.Length + info.Total;
		int progress = 0;
		if (BattleMatchUI.Instance != null)
		{
			uGUITools.SetActive(BattleMatchUI.Instance.DownloadingAssetsLabel, true);
			uGUITools.SetActive(BattleMatchUI.Instance.PercentageLabel, true);
			BattleMatchUI.Instance.PercentageLabel.text = string.Format("({0}/{1})", 0, total);
		}
		GoogleTracker.IntoGameSceneEvent("大廳進入遊戲流程事件_1:開始載入遊戲資源", "開始載入遊戲資源");
		for (int i = 0; i < gameAssets.Length; i++)
		{
			AssetLoader.csBundleUnit unit = AssetLoader.Instance.Load(gameAssets[i], gameAssets[i].ToString());
			float time = Time.realtimeSinceStartup;
			while (!unit.IsDone)
			{
				if (BattleMatchUI.Instance != null)
				{
					BattleMatchUI.Instance.SubProgressBar.value = unit.Progress;
				}
				// Wait one frame per check, mirroring the bundle's own progress on the sub bar
				// until it is done.
				yield return 0;
			}
			GoogleTracker.AssetLoadTiming(Time.realtimeSinceStartup - time, "配桌資源下載", unit.Name);
			if (BattleMatchUI.Instance != null)
			{
				// The count only advances while the match UI exists, so without the UI
				// PreloadMusic starts from 0.
				progress = i + 1;
				BattleMatchUI.Instance.SubProgressBar.value = 1f;
				BattleMatchUI.Instance.MainProgressBar.value = (float)progress / (float)total;
				BattleMatchUI.Instance.PercentageLabel.text = string.Format("({0}/{1})", progress, total);
			}
		}
		GoogleTracker.IntoGameSceneEvent("大廳進入遊戲流程事件_2:遊戲資源載入完畢", "遊戲資源載入完畢");
		// Waiting here means LoadGameAsset only finishes once the sounds are preloaded too.
		yield return base.StartCoroutine(this.PreloadMusic(info, progress, total));
		yield break;
	}

	// Token: 0x06001BC7 RID: 7111 RVA: 0x000D79E4 File Offset: 0x000D5BE4
	private IEnumerator PreloadMusic(SoundMgr.PreloadInfo info, int previousNum, int total)
	{
		GoogleTracker.IntoGameSceneEvent("大廳進入遊戲流程事件_3:開始載入音效資源", "開始載入音效資源");
		// The preload runs as a separate coroutine and reports through the shared info object,
		// which this loop polls.
		base.StartCoroutine(SoundMgr.Preload(info));
		int progress = 0;
		for (;;)
		{
			yield return null;
			if (BattleMatchUI.Instance != null)
			{
				// Example: previousNum 2, ProgressIndex 1, total 5 gives a main bar of 0.6 and the
				// label (3/5).
				progress = previousNum + info.ProgressIndex;
				BattleMatchUI.Instance.MainProgressBar.value = (float)progress / (float)total;
				// The sub bar follows the current sound item, but is pinned full once the overall
				// ratio reaches 1.
				BattleMatchUI.Instance.SubProgressBar.value = (((float)progress / (float)total != 1f) ? info.SubProgress : 1f);
				BattleMatchUI.Instance.PercentageLabel.text = string.Format("({0}/{1})", progress, total);
			}
			// The exit check comes after the UI update, so the last frame shows the finished
			// state.
			if (info.IsAllDone)
			{
				break;
			}
		}
		GoogleTracker.IntoGameSceneEvent("大廳進入遊戲流程事件_4:音效資源載入完畢", "大廳進入遊戲流程事件_4:音效資源載入完畢");
		if (this.mAutoJoinSend)
		{
			// The automatic join is sent only after every sound has loaded.
			Client.Instance.AutoJoinGame2();
		}
		yield break;
	}

	// Token: 0x06001BC8 RID: 7112 RVA: 0x000D7A20 File Offset: 0x000D5C20
	public IEnumerator LoadSceneAsset(string levelName)
	{
		float time = Time.realtimeSinceStartup;
		AssetLoader.csBundleUnit sceneBundle = AssetLoader.Instance.LoadSceneAsset(levelName, levelName);
		// The bundle is recorded before the wait, so UnloadLevel can release it even if loading
		// has not finished.
		GameAssetLoadMgr.mCurrentBundles.Add(sceneBundle);
		yield return base.StartCoroutine(sceneBundle.WaitForLoading());
		sceneBundle.Target.LoadAllAssets();
		GoogleTracker.AssetLoadTiming(Time.realtimeSinceStartup - time, "地圖資源下載", levelName);
		yield break;
	}

	// Token: 0x06001BCA RID: 7114 RVA: 0x000D7A60 File Offset: 0x000D5C60
	private IEnumerator CoAssetLoader(AssetLoader.csBundleUnit bundle)
	{
		// Frame-by-frame polling drives the sub bar; WaitForLoading then covers any remaining work
		// before the assets are used.
		while (!bundle.IsDone)
		{
			if (BattleMatchUI.Instance != null)
			{
				BattleMatchUI.Instance.SubProgressBar.value = bundle.Progress;
			}
			yield return 0;
		}
		yield return base.StartCoroutine(bundle.WaitForLoading());
		this.mSceneAssetsComplete++;
		bundle.Target.LoadAllAssets();
		if (BattleMatchUI.Instance != null)
		{
			BattleMatchUI.Instance.MainProgressBar.value = (float)this.mSceneAssetsComplete / (float)this.mSceneAssetsRequest;
			BattleMatchUI.Instance.PercentageLabel.text = string.Format("({0}/{1})", this.mSceneAssetsComplete, this.mSceneAssetsRequest);
		}
		yield break;
	}

	// Token: 0x06001BCB RID: 7115 RVA: 0x000D7A7C File Offset: 0x000D5C7C
	public IEnumerator CoLoadTankEffects()
	{
		// Once both effects are cached, later calls return at once without touching the bundle.
		if (GameAssetLoadMgr.TankSmokeData != null && GameAssetLoadMgr.TankTrackTrailData != null)
		{
			yield break;
		}
		AssetLoader.csBundleUnit new_effect = AssetLoader.Instance.Load(AssetLoader.AssetFolder.NewEffect, AssetLoader.AssetFolder.NewEffect.ToString());
		if (new_effect != null)
		{
			GoogleTracker.IntoGameSceneEvent("大廳進入遊戲流程事件_17:開始下載特效包", "開始下載特效包");
			yield return base.StartCoroutine(new_effect.WaitForLoading());
			if (new_effect.Target != null)
			{
				AssetBundle bundle = new_effect.Target;
				// The two assets are loaded one after the other by name; the as-casts leave a
				// field null if the asset has another type.
				AssetBundleRequest req = bundle.LoadAssetAsync<SmokePlumeData>("TankSmokeTrail");
				while (!req.isDone)
				{
					yield return req;
				}
				GameAssetLoadMgr.TankSmokeData = (req.asset as SmokePlumeData);
				req = bundle.LoadAssetAsync<TrailData>("TankTrackTrail");
				while (!req.isDone)
				{
					yield return req;
				}
				GameAssetLoadMgr.TankTrackTrailData = (req.asset as TrailData);
			}
		}
		// This event is raised even when the bundle or its target was missing.
		GoogleTracker.IntoGameSceneEvent("大廳進入遊戲流程事件_18:特效包下載完成", "特效包下載完成");
		yield break;
	}

	// Token: 0x06001BCC RID: 7116 RVA: 0x000D7A98 File Offset: 0x000D5C98
	public void UnloadLevel(bool unloadCurrnet, string mLastLevel)
	{
		if (!string.IsNullOrEmpty(mLastLevel))
		{
			// The previous level's minimap is released by name, built from its level name.
			AssetLibrary.UnLoad("MiniMap_" + mLastLevel, true);
		}
		if (GameAssetLoadMgr.mLastBundles != null)
		{
			foreach (AssetLoader.csBundleUnit unit in GameAssetLoadMgr.mLastBundles)
			{
				AssetLibrary.UnLoad(unit, true);
			}
		}
		if (unloadCurrnet)
		{
			if (GameAssetLoadMgr.mCurrentBundles != null)
			{
				foreach (AssetLoader.csBundleUnit unit2 in GameAssetLoadMgr.mCurrentBundles)
				{
					AssetLibrary.UnLoad(unit2, true);
				}
			}
			// When the current bundles are also released, the rotation below leaves the last list
			// empty.
			GameAssetLoadMgr.mCurrentBundles = new List<AssetLoader.csBundleUnit>();
		}
		// Current becomes last, so a level's bundles stay loaded until the following call; level A
		// loaded, then two calls with false, releases A on the second call.
		GameAssetLoadMgr.mLastBundles = GameAssetLoadMgr.mCurrentBundles;
		GameAssetLoadMgr.mCurrentBundles = new List<AssetLoader.csBundleUnit>();
	}

	// Token: 0x06001BCD RID: 7117 RVA: 0x000D7B70 File Offset: 0x000D5D70
	public static void UnLoadAssetBundle()
	{
		// Concat keeps references to the old lists, so UnloadList still walks them after the
		// fields point to new empty lists.
		IEnumerable<AssetLoader.csBundleUnit> list = Enumerable.Concat<AssetLoader.csBundleUnit>(GameAssetLoadMgr.mLastBundles, GameAssetLoadMgr.mCurrentBundles);
		GameAssetLoadMgr.mLastBundles = new List<AssetLoader.csBundleUnit>();
		GameAssetLoadMgr.mCurrentBundles = new List<AssetLoader.csBundleUnit>();
		AssetLibrary.UnloadList(list, false);
		// Frees any assets that nothing references any longer once the bundles are gone.
		Resources.UnloadUnusedAssets();
		DebugIssue.Instance.ClearRecord();
	}

	// Token: 0x04001E2A RID: 7722
	private int mSceneAssetsComplete = 1;

	// Token: 0x04001E2B RID: 7723
	private bool mAutoJoinSend;

	// Token: 0x04001E2C RID: 7724
	private static List<AssetLoader.csBundleUnit> mLastBundles;

	// Token: 0x04001E2D RID: 7725
	private static List<AssetLoader.csBundleUnit> mCurrentBundles;

	// Token: 0x04001E2E RID: 7726
	private int mSceneAssetsRequest;

	// Token: 0x04001E2F RID: 7727
	public static SmokePlumeData TankSmokeData;

	// Token: 0x04001E30 RID: 7728
	public static TrailData TankTrackTrailData;
}
