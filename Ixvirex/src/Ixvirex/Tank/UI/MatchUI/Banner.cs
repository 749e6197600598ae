/*
 * Drives the match banner from client events. Auto-join and a successful room leave reset the fade
 * targets and clear Ready. A judge-ready event fills the mode title and description, then starts
 * CoLoadBanner. CoLoadBanner loads the map image, plays both fades, waits, and sets Ready through
 * DownloadCompleteHandler. A failed download reaches the same handler. Event subscriptions made in
 * Start are removed in OnDestroy.
 */
using UnityEngine;
using System.Collections;

namespace Ixvirex.Tank.UI.MatchUI
{
    /// <summary> Hien thi banner cho cac match </summary>
    public class Banner : MonoBehaviour
    {
        /// <summary>
        /// Seconds the map banner stays after its fade-in before Ready is set; with a 0.5 s FadeIn
        /// the coroutine waits 1.5 s.
        /// </summary>
        private const int MAP_DISPLAY_TIME = 1;

        public dfTweenFloat	FadeIn;
        public dfTweenFloat	FadeOut;

        public dfLabel GameModeLabel;
        public dfLabel GameModeDescriptionLabel;
        public dfLabel FindingMatchLabel;

        public dfTextureSprite		MapTexture;
        /// <summary>
        /// Set true when the banner has finished showing or its download failed; set false again by
        /// auto-join and a successful leave.
        /// </summary>
        public bool Ready;

        private MatchUITween mTween;

        void Start()
        {
            mTween					= GetComponent<MatchUITween>();

            Client.Instance.OnAutoJoin					+= Instance_OnAutoJoin;
            Client.Instance.OnLeaveRoom					+= Instance_OnLeaveRoom;
            Client.Instance.OnJudgeReady				+= Instance_OnJudgeReady;
            Client.Instance.OnJoinGameInfoError			+= Instance_OnJoinGameInfoError;
            FindingMatchLabel.Text						= dfGuiTools.GetLang("inf044");
        }

        void OnDestroy()
        {
            Client.Instance.OnAutoJoin					-= Instance_OnAutoJoin;
            Client.Instance.OnLeaveRoom					-= Instance_OnLeaveRoom;
            Client.Instance.OnJudgeReady				-= Instance_OnJudgeReady;
            Client.Instance.OnJoinGameInfoError			-= Instance_OnJoinGameInfoError;
        }

        void Instance_OnAutoJoin(int result, params string[] messages)
        {
            // Puts both fade targets back to their starting opacities so the next CoLoadBanner
            // plays its fades from a known state.
            FadeOut.Target.Component.Opacity			= 1;
            FadeIn.Target.Component.Opacity				= 0;
            Ready										= false;
            FindingMatchLabel.Text						= dfGuiTools.GetLang("inf044");
        }

        void Instance_OnLeaveRoom(int result, params string[] messages)
        {
            // Only result code 1 resets the banner; any other result leaves opacities and Ready
            // unchanged.
            if (result == 1)
            {
                FadeOut.Target.Component.Opacity		= 1;
                FadeIn.Target.Component.Opacity			= 0;
                Ready									= false;
            }
        }

        void Instance_OnJudgeReady()
        {
            FindingMatchLabel.Text						= dfGuiTools.GetLang("inf044");

            var modeData			= ModeManager.GetModeData();

            GameModeLabel.Text					= dfGuiTools.GetLang(modeData.TitleLangKey);

            // The description text is used as a format string with the session's level limit as
            // its only argument.
            if (Client.Instance.InGameMode == GameMode.BloodyBattle)
                GameModeDescriptionLabel.Text	= string.Format(dfGuiTools.GetLang(modeData.DescriptionLangKey), Client.Instance.SessionInfo.BloodyBattleLevelLimit);
            else
                GameModeDescriptionLabel.Text	= dfGuiTools.GetLang(modeData.DescriptionLangKey);

            // Started after the labels are filled, so the text is already set when the fades play.
            StartCoroutine(CoLoadBanner());
        }

        void Instance_OnJoinGameInfoError()
        {
            FindingMatchLabel.Text					= dfGuiTools.GetLang("inf105");
        }

        IEnumerator CoLoadBanner()
        {
            // Load map banner
            var mapBannerId				= "Map_" + Client.Instance.SceneName;
            // The asset key comes from the scene name; for example, a scene "Desert" gives
            // "Map_Desert".
            var unit					= AssetLoader.Instance.Load(AssetLoader.AssetFolder.Icon, mapBannerId);
            // A failed download goes to the same handler, so Ready still becomes true and the
            // listener is removed.
            unit.Event_OnDownloadFailed	+= DownloadCompleteHandler;

            yield return StartCoroutine(unit.WaitForLoading());

            // With no loaded target, no texture is set and no fade plays; Ready is then set only
            // if the failure event fired.
            if (unit.Target != null)
            {
                MapTexture.Texture			= unit.Target.Load(mapBannerId, typeof(Texture)) as Texture;

                FadeOut.Play();
                FadeIn.Play();

                yield return new WaitForSeconds(FadeIn.Length + MAP_DISPLAY_TIME);

                // Called directly on success to set Ready and detach the failure listener.
                DownloadCompleteHandler(unit);
            }
        }

        void DownloadCompleteHandler(AssetLoader.csBundleUnit unit)
        {
            Ready										= true;
            unit.Event_OnDownloadFailed					-= DownloadCompleteHandler;
        }
    }
}
