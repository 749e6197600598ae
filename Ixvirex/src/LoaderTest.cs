/*
 * Test harness: Update polls an inspector flag and function keys, starting coroutines that load a
 * bundle or icon through AssetLoader, download a streamed scene bundle, or lazily load a level.
 * tryAsset keeps the last bundle so the next load unloads it first.
 */
using UnityEngine;
using System.Collections;


public class LoaderTest : MonoBehaviour {

    public AssetBundle tryAsset;
    public AssetLoader.AssetFolder assetFolder;
    public bool execute = false;
    public string AssetSerials = string.Empty;
        
    void Update()
    {
        if (execute)
        {
            // Cleared before starting so one tick of the flag launches exactly one coroutine
            // instead of one per frame.
            execute = false;
            StartCoroutine(ExampleLoad());
        }

        if (Input.GetKeyUp(KeyCode.F8))
        {
            StartCoroutine(ExampleLoadIcon());
        }

        if (Input.GetKeyUp(KeyCode.F9))
        {
            var tt = Resources.Load("Sound/Effect/2pop") as AudioClip;                       
        }

        if (Input.GetKeyUp(KeyCode.F10))
        {
            StartCoroutine(ExampleAssetBundle());
        }
        
        if (Input.GetKeyUp(KeyCode.F6))
        {
            LevelLoader.LazyLoad(string.Empty, 12345, "S001");
        }
    }

    IEnumerator ExampleLoad()
    {
        if (tryAsset != null)
        {
            // Unload(true) also destroys objects loaded from the bundle.
            tryAsset.Unload(true);
        }        

        var tt = AssetLoader.Instance.Load(assetFolder, AssetSerials);
        // Target is read only after the loader's WaitForLoading coroutine completes.
        yield return StartCoroutine(tt.WaitForLoading());
                        
        tryAsset = tt.Target;        
        UnityEngine.Object check = tt.Target.Load(AssetSerials, typeof(GameObject));
    }

    IEnumerator ExampleLoadIcon()
    {
        if (tryAsset != null)
        {
            tryAsset.Unload(true);
        }

        string key = AssetSerials;

        var tt = AssetLoader.Instance.LoadIcon(key);
        yield return StartCoroutine(tt.WaitForLoading());
        
        tryAsset = tt.Target;
    }

    IEnumerator ExampleAssetBundle()
    {
        WWW www = new WWW("http://assets.example/public/bundles/Streamed-S001.unity3d");
        yield return www;

        // The scene loads only when the download ended without an error.
        if (www.isDone && www.error == null)
        {
            www.assetBundle.LoadAll();
            Application.LoadLevel("S001");
        }
    }
}
