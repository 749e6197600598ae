/*
 * Shows the match-finding banner with the mode title, description and map image. Auto-join and a
 * successful leave-room reset the fade targets and clear Ready. OnJudgeReady fills the labels from
 * ModeManager's mode data and starts CoLoadBanner. CoLoadBanner loads the scene's map icon bundle,
 * plays both fades and sets Ready after the fade-in plus MAP_DISPLAY_TIME. Ready is a public flag
 * that other components can poll.
 */
namespace Lobby.MatchUI
{
	using UnityEngine;

	public class Banner : MonoBehaviour
	{
		/// <summary>
		/// Seconds the map stays on screen after the fade-in before Ready turns true.
		/// </summary>
		const int MAP_DISPLAY_TIME = 1;


		public dfTweenFloat FadeIn;
		public dfTweenFloat FadeOut;

		public dfLabel GameModeLabel;
		public dfLabel GameModeDescriptionLabel;
		public dfLabel FindingMatchLabel;

		public dfTextureSprite MapTexture;

		public bool Ready;

		MatchUITween mTween;


		void Start()
		{
			mTween = GetComponent<MatchUITween>();
			Client.Instance.OnAutoJoin += Instance_OnAutoJoin;
			Client.Instance.OnLeaveRoom += Instance_OnLeaveRoom;
			Client.Instance.OnJudgeReady += Instance_OnJudgeReady;
			Client.Instance.OnJoinGameInfoError += Instance_OnJoinGameInfoError;

			FindingMatchLabel.Text = dfGuiTools.GetLang("inf044");
		}

		void OnDestroy()
		{
			Client.Instance.OnAutoJoin -= Instance_OnAutoJoin;
			Client.Instance.OnLeaveRoom -= Instance_OnLeaveRoom;
			Client.Instance.OnJudgeReady -= Instance_OnJudgeReady;
			Client.Instance.OnJoinGameInfoError -= Instance_OnJoinGameInfoError;
		}

		#region Callback.
		/// <summary>
		/// Puts the fade-out target at full opacity and the fade-in target at zero so the next
		/// banner plays from its start.
		/// </summary>
		void Instance_OnAutoJoin(int result, params string[] messages)
		{
			((dfControl)FadeOut.Target.Component).Opacity = 1;
			((dfControl)FadeIn.Target.Component).Opacity = 0;
			
			Ready = false;
			FindingMatchLabel.Text = dfGuiTools.GetLang("inf044");
		}

		void Instance_OnLeaveRoom(int result, params string[] messages)
		{
			// Only a result of 1 resets the banner.
			if (result == 1)
			{
				((dfControl)FadeOut.Target.Component).Opacity = 1;
				((dfControl)FadeIn.Target.Component).Opacity = 0;

				Ready = false;
			}
		}

		#region OnJudgeReady
		void Instance_OnJudgeReady()
		{
			FindingMatchLabel.Text = dfGuiTools.GetLang("inf044");

			var mode = ModeManager.GetModeData();
			GameModeLabel.Text = dfGuiTools.GetLang(mode.TitleLangKey);
			GameModeDescriptionLabel.Text = dfGuiTools.GetLang(mode.DescriptionLangKey);

			StartCoroutine(CoLoadBanner());
		}

		private void Instance_OnJoinGameInfoError()
		{
			FindingMatchLabel.Text = dfGuiTools.GetLang("inf105");
		}

		System.Collections.IEnumerator CoLoadBanner()
		{
			// The bundle name is Map_ followed by the scene name, e.g. Map_Desert for scene
			// Desert.
			var mapBannerId = "Map_" + Client.Instance.SceneName;

			var unit = AssetLoader.Instance.Load(
				AssetLoader.AssetFolder.Icon, mapBannerId);
			// A failed download also reaches DownloadCompleteHandler, so Ready still becomes true
			// without a map.
			unit.Event_OnDownloadFailed += DownloadCompleteHandler;

			yield return StartCoroutine(unit.WaitForLoading());

			// When loading leaves no bundle, nothing is shown and Ready depends on the failure
			// handler.
			if (unit.Target != null) //防止換網版斷掉的狀況
			{
				MapTexture.Texture = unit.Target.Load(mapBannerId, typeof(Texture)) as Texture;
				FadeOut.Play();
				FadeIn.Play();

				// e.g. a 0.5 s fade-in gives Ready after 1.5 s.
				yield return
					new WaitForSeconds(FadeIn.Length + MAP_DISPLAY_TIME);

				DownloadCompleteHandler(unit);
			}
		}

		void DownloadCompleteHandler(AssetLoader.csBundleUnit unit)
		{
			Ready = true;
			// Unsubscribes so the handler runs only once per unit.
			unit.Event_OnDownloadFailed -= DownloadCompleteHandler;
		}
		#endregion
		#endregion
	}
}
