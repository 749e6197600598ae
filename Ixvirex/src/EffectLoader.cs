/*
 * Base class for effect sources, and the handle they return. ProcessRef carries the requested id,
 * the loaded object and a done flag, and Wait yields once per frame until IsDone is set.
 */
using UnityEngine;
using System.Collections;

public abstract class EffectLoader
{
    public abstract ProcessRef GetProcessRef(string id);
    public abstract bool IsExist(string id);
}

public class ProcessRef
{
    public Object Target;
    public bool IsDone;

    public ProcessRef(string assetId)
    {
        AssetId = assetId;
    }

    public string AssetId { get; private set; }

    public IEnumerator Wait()
    {
        while (IsDone == false)
        {
            yield return null;
        }
    }
}
