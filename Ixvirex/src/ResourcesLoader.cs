/*
 * Loads effects synchronously from Resources. GetProcessRef returns a handle that is already
 * marked done, with Target null when the id is missing or is not a GameObject.
 */
using UnityEngine;

public class ResourcesLoader : EffectLoader
{
    public ResourcesLoader() : base()
    {
    
    }

    public override ProcessRef GetProcessRef(string id)
    {
        return new ProcessRef(id) 
        { 
            IsDone = true, 
            Target = Resources.Load<Object>(id) as GameObject 
        };
    }

    public override bool IsExist(string assetId)
    {        
        // Any asset type counts here. For example, a texture at that path makes this true even
        // though GetProcessRef would give a null Target.
        return Resources.Load<Object>(assetId) != null;
    }
}
