/*
 * Switches the lobby scene between its animated states and installs the baked lighting that goes
 * with each one. Initial attaches the component to the object at "/SceneRoot" and gives it two
 * lightmap sets. Awake, which runs during that AddComponent call, caches the Animator and the
 * hashes of the six trigger names. Each public scene method installs the lobby or garage lightmap,
 * enables the Animator, clears every trigger and then sets one, so only the requested transition
 * is pending.
 */
using System;
using UnityEngine;
namespace Ixvirex.Tank.UI.V3
{
    public class LobbySceneAnimator : MonoSingleton<LobbySceneAnimator>
    {
        private SceneLightMapData mLobbyLightmap;
        private SceneLightMapData mGarageLightmap;

        private int mRootHash;
        private int mEmptyHash;
        private int mGarageHash;
        private int mLootWithFriendHash;
        private int mLootNoFriendHash;
        private int mLootFinishHash;
        Animator mSceneAnimator;
        protected override void Awake()
        {
            base.Awake();
            mSceneAnimator = GetComponent<Animator>();
            mRootHash = Animator.StringToHash("Lobby_1");
            mEmptyHash = Animator.StringToHash("Lobby_2");
            mGarageHash = Animator.StringToHash("Garage");
            mLootWithFriendHash = Animator.StringToHash("LootGame_Friend");
            mLootNoFriendHash = Animator.StringToHash("LootGame_NoFriend");
            mLootFinishHash = Animator.StringToHash("LootGame_Finish");
        }

        /// <summary>
        /// Replaces the scene's whole lightmap array with a single entry and swaps the light probes
        /// at the same time. mGarageLightmap must already have been assigned by Initial.
        /// </summary>
        private void GarageLightmap()
        {
            LightmapSettings.lightmaps = new LightmapData[1]
                {
                    new LightmapData()
                        {
                            lightmapFar = mGarageLightmap.LightmapFar,
                            lightmapNear = mGarageLightmap.LightmapNear
                        }
                };
            LightmapSettings.lightProbes = mGarageLightmap.LightProbes;
        }

        private void LobbyLightmap()
        {
            LightmapSettings.lightmaps = new LightmapData[1]
                {
                    new LightmapData()
                        {
                            lightmapFar = mLobbyLightmap.LightmapFar,
                            lightmapNear = mLobbyLightmap.LightmapNear
                        }
                };
            LightmapSettings.lightProbes = mLobbyLightmap.LightProbes;
        }

        /// <summary>
        /// The lightmap fields are assigned after AddComponent returns, so Awake has already run
        /// and must not read them; they are first read when a scene method runs. If there is no
        /// "/SceneRoot" object, nothing is added and only an error is logged.
        /// </summary>
        public static LobbySceneAnimator Initial(SceneLightMapData lobbyLightmapData, SceneLightMapData garageLightmapData)
        {
            var sceneRoot = GameObject.Find("/SceneRoot");
            if (sceneRoot)
            {
                var sceneAnimator = sceneRoot.AddComponent<LobbySceneAnimator>();
                sceneAnimator.mLobbyLightmap = lobbyLightmapData;
                sceneAnimator.mGarageLightmap = garageLightmapData;
            }
            else
            {
                Debug.LogError("cant find scene root");
            }
            return null;
        }

        public void RootScene()
        {
            LobbyLightmap();
            // Enabled on every switch so the trigger set below is evaluated even if the Animator
            // had been turned off.
            mSceneAnimator.enabled = true;
            ResetAllTrigger();
            mSceneAnimator.SetTrigger(mRootHash);
        }

        public void EmptyScene()
        {
            LobbyLightmap();
            mSceneAnimator.enabled = true;
            ResetAllTrigger();
            mSceneAnimator.SetTrigger(mEmptyHash);
        }

        public void GarageScene()
        {
            GarageLightmap();
            mSceneAnimator.enabled = true;
            ResetAllTrigger();
            mSceneAnimator.SetTrigger(mGarageHash);
        }

        /// <summary>
        /// The loot game's lobby scenes: a friend tank guarding the base, no guard, and the season
        /// over.
        /// </summary>
        public void LootGameWithFriend() { LootGameScene(mLootWithFriendHash); }
        public void LootGameNoFriend() { LootGameScene(mLootNoFriendHash); }
        public void LootGameFinishScene() { LootGameScene(mLootFinishHash); }

        /// <summary>
        /// Shared by the three loot-game entry points, which all keep the lobby lighting and differ
        /// only in the trigger they set.
        /// </summary>
        private void LootGameScene(int hash)
        {
            LobbyLightmap();
            mSceneAnimator.enabled = true;
            ResetAllTrigger();
            mSceneAnimator.SetTrigger(hash);
        }

        private void DisableAnimator()
        {
            mSceneAnimator.enabled = false;
        }

        /// <summary>
        /// A trigger stays set until a transition consumes it. Without this reset, a trigger from
        /// an earlier call could fire later: calling GarageScene and then RootScene in the same
        /// frame would leave both Garage and Lobby_1 set, and the garage transition could win.
        /// Resetting all six first leaves only the newly requested trigger.
        /// </summary>
        void ResetAllTrigger()
        {
            mSceneAnimator.ResetTrigger(mRootHash);
            mSceneAnimator.ResetTrigger(mEmptyHash);
            mSceneAnimator.ResetTrigger(mGarageHash);
            mSceneAnimator.ResetTrigger(mLootWithFriendHash);
            mSceneAnimator.ResetTrigger(mLootNoFriendHash);
            mSceneAnimator.ResetTrigger(mLootFinishHash);
        }
    }

    /// <summary>
    /// Holds one baked lighting set (two lightmap textures and the probes). [Serializable] lets
    /// Unity serialize it as part of other serialized objects.
    /// </summary>
    [Serializable]
    public class SceneLightMapData
    {
        public Texture2D LightmapFar;
        public Texture2D LightmapNear;
        public LightProbes LightProbes;
    }
}
