/*
 * Loads "NewLobby" in the background and holds it until at least three seconds have passed. It
 * then releases asset bundles and library assets and collects garbage before activating the scene.
 */
using System;
using System.Collections;
using UnityEngine;

public class Transition : MonoBehaviour
{
    private float mLoadingTime;

    private void Start()
    {
        this.StartCoroutine(this.LoadLobbySceneAsync());
    }

    private void OnLevelWasLoaded(int level)
    {
        if (!Application.loadedLevelName.Equals("Transition"))
            return;
        GC.Collect();
    }

    private IEnumerator LoadLobbySceneAsync()
    {
        this.mLoadingTime = Time.realtimeSinceStartup;
        AsyncOperation op = Application.LoadLevelAsync("NewLobby");
        op.allowSceneActivation = false;
        // With activation held back, progress stops at 0.9 once loading completes.
        while (op.progress < 0.9f)
            yield return null;
        this.mLoadingTime = 3f - (Time.realtimeSinceStartup - this.mLoadingTime);
        if (this.mLoadingTime > 0f)
            yield return new WaitForSeconds(this.mLoadingTime);
        LevelLoader.UnLoadAssetBundle();
        AssetLibrary.RemoveAll();
        GC.Collect();
        op.allowSceneActivation = true;
        yield return op;
    }
}
