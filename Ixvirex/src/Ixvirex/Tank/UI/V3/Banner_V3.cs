/*
 * Shows the match-loading banner. While a match is being found, the fade-out group is visible with
 * a "finding match" label. When the client reports judge-ready, the mode title and description are
 * filled in and the map banner is loaded through AssetLoader. Once it loads, the fade tweens play,
 * and Ready is set one display period later. Auto-join and a successful room leave put both groups
 * and Ready back to the waiting state. Client events are subscribed in Start and removed in
 * OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using DaikonForge.Tween.Components;

namespace Ixvirex.Tank.UI.V3
{
    public class Banner_V3 : MonoBehaviour
    {
        /// <summary>
        /// Seconds the map banner stays on screen after the fades start and before Ready becomes
        /// true.
        /// </summary>
        private const int MAP_DISPLAY_TIME = 1;
        public TweenFloatProperty FadeIn;
        public TweenFloatProperty FadeOut;
        public CanvasGroup FadeInGroup;
        public CanvasGroup FadeOutGroup;
        public Text GameModeLabel;
        public Text GameModeDescriptionLabel;
        public Text FindingMatchLabel;
        public RawImage MapTexture;
        /// <summary>
        /// Becomes true after the banner has been shown for MAP_DISPLAY_TIME, or when the bundle
        /// download fails. Auto-join and a successful leave reset it to false.
        /// </summary>
        public bool Ready = false;

        private void Awake()
        {
            // Starting state: the waiting group is fully visible and the map group is hidden until
            // CoLoadBanner plays the fades.
            FadeOutGroup.alpha = 1.0f;
            FadeInGroup.alpha = 0.0f;
        }

        private void Start()
        {
            Client.Instance.OnAutoJoin += Instance_OnAutoJoin;
            Client.Instance.OnLeaveRoom += Instance_OnLeaveRoom;
            Client.Instance.OnJudgeReady += Instance_OnJudgeReady;
            Client.Instance.OnJoinGameInfoError += Instance_OnJoinGameInfoError;
            FindingMatchLabel.text = Localization2.Localize("inf044");
        }

        private void OnDestroy()
        {
            StopAllCoroutines();
            Client.Instance.OnAutoJoin -= Instance_OnAutoJoin;
            Client.Instance.OnLeaveRoom -= Instance_OnLeaveRoom;
            Client.Instance.OnJudgeReady -= Instance_OnJudgeReady;
            Client.Instance.OnJoinGameInfoError -= Instance_OnJoinGameInfoError;
        }

        private void Instance_OnAutoJoin(int result, params string[] messages)
        {
            FadeOutGroup.alpha = 1.0f;
            FadeInGroup.alpha = 0.0f;
            Ready = false;
            FindingMatchLabel.text = Localization2.Localize("inf044");
        }

        private void Instance_OnLeaveRoom(int result, params string[] messages)
        {
            // Only result 1 resets the banner; any other leave result keeps the current alpha
            // values and Ready.
            if (result == 1)
            {
                FadeOutGroup.alpha = 1.0f;
                FadeInGroup.alpha = 0.0f;
                Ready = false;
            }
        }

        private void Instance_OnJudgeReady()
        {
            FindingMatchLabel.text = Localization2.Localize("inf044");
            ModeManager.ModeData modeData = ModeManager.GetModeData();
            GameModeLabel.text = Localization2.Localize(modeData.TitleLangKey);

            // For BloodyBattle the localized description is used as a format string, and the
            // session's level limit fills its first placeholder.
            if (Client.Instance.InGameMode == GameMode.BloodyBattle)
            {
                GameModeDescriptionLabel.text = string.Format(Localization2.Localize(modeData.DescriptionLangKey), Client.Instance.SessionInfo.BloodyBattleLevelLimit);
            }
            else
            {
                GameModeDescriptionLabel.text = Localization2.Localize(modeData.DescriptionLangKey);
            }
            StartCoroutine(CoLoadBanner());
        }

        private void Instance_OnJoinGameInfoError()
        {
            FindingMatchLabel.text = Localization2.Localize("inf105");
        }

        private System.Collections.IEnumerator CoLoadBanner()
        {
            // Built from the scene name, so a scene named "Desert" gives "Map_Desert". The same id
            // is used both to load the bundle and as the asset name inside it.
            string mapBannerId = "Map_" + Client.Instance.SceneName;

            AssetLoader.csBundleUnit unit = AssetLoader.Instance.Load(AssetLoader.AssetFolder.Icon, mapBannerId);
            // The failure handler sets Ready, so a failed download still lets the flow continue
            // without showing a map.
            unit.Event_OnDownloadFailed += DownloadCompleteHandler;
            yield return StartCoroutine(unit.WaitForLoading());

            // With no loaded bundle no texture is set, no fade plays, and this path does not set
            // Ready.
            if (unit.Target != null)
            {
                MapTexture.texture = unit.Target.Load(mapBannerId, typeof(Texture)) as Texture;
                FadeOut.Play();
                FadeIn.Play();
                yield return new WaitForSeconds(MAP_DISPLAY_TIME);

                // Called directly on success as well, so that Ready is set and the failure
                // subscription is removed in one place.
                DownloadCompleteHandler(unit);
            }
        }

        /// <summary>
        /// Shared by the download-failure event and the success path of CoLoadBanner; either way it
        /// marks the banner Ready and detaches itself from the unit.
        /// </summary>
        private void DownloadCompleteHandler(AssetLoader.csBundleUnit unit)
        {
            Ready = true;
            unit.Event_OnDownloadFailed -= DownloadCompleteHandler;
        }
    }
}
