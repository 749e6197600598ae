/*
 * Loads effect prefabs from a single asset bundle for the effect system. GetProcessRef returns an
 * unfinished ProcessRef at once and fills it from a coroutine run on EffectMaker: AssetLoader
 * loads the bundle, the coroutine waits for it, and then the requested GameObject loads
 * asynchronously. IsExist instead checks synchronously against the bundle that AssetLibrary
 * already holds under the key built in the constructor.
 */
using UnityEngine;
using System.Collections;

public class AssetBundleLoader : EffectLoader
{
     #region Variable 

    private AssetLoader.AssetFolder mFolder = AssetLoader.AssetFolder.NewEffect;
    private string mAssetKey = string.Empty;

    #endregion Variable 

    #region Method 

    public AssetBundleLoader()
        : base()
    {
        // Field initializers run before this body, so mFolder already has its value when the key
        // is built, and IsExist uses this stored key.
        mAssetKey = AssetLibrary.GetKey(Type, Name);
    }       

    private string Type
    {
        get
        {            
            return mFolder.ToString();
        }
    }

    private string Name
    {
        get
        {
            return Type;
        }
    }

    private string AssetKey
    {
        get
        {            
            return AssetLibrary.GetKey(Type, Name);
        }
    }

    public override bool IsExist(string assetId)
    {
        AssetBundle bundle = AssetLibrary.GetAsset(mAssetKey);
        // A bundle that is not held counts as a missing asset. No load is started here.
        if (bundle == null)
        {
            return false;
        }
        Object obj = bundle.Load(assetId, typeof(GameObject));
        if (obj == null)
        {
            return false;
        }

        return true;
    }

    public override ProcessRef GetProcessRef(string id)
    {
        ProcessRef processRef = new ProcessRef(id);
        // Callers poll IsDone, for example through ProcessRef.Wait, instead of getting a callback.
        processRef.IsDone = false;
        EffectMaker.Instance.StartCoroutine(CoProcess(processRef));
        return processRef;
    }

    private IEnumerator CoProcess(ProcessRef processRef)
    {
        AssetLoader.csBundleUnit unit = AssetLoader.Instance.Load(mFolder, Name);
        yield return EffectMaker.Instance.StartCoroutine(unit.WaitForLoading());
        // Each failure path still sets IsDone with Target left null, so waiters always finish and
        // must check Target themselves.
        if (unit.Target == null)
        {
            processRef.IsDone = true;
            yield break;
        }
        AssetBundleRequest request = unit.Target.LoadAsync(processRef.AssetId, typeof(GameObject));
        yield return request;
        if (request.asset == null)
        {
            processRef.IsDone = true;
            yield break;
        }
        else
        {
            // Target is assigned before IsDone, so a poller that sees IsDone on success finds the
            // loaded object already in place.
            processRef.Target = request.asset;
            processRef.IsDone = true;
        }
    }

    #endregion Method 
}
