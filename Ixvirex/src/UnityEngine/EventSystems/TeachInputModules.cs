using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// The objects the tutorial lets the player press, kept by the tutorial input modules, which let a press through only to them.
    /// </summary>
    public class TeachAllowList
    {
        private readonly List<GameObject> mAllowList = new List<GameObject>();

        public void Add(GameObject go)
        {
            if (go != null && !mAllowList.Contains(go))
            {
                mAllowList.Add(go);
            }
        }

        public void Remove(GameObject go)
        {
            mAllowList.Remove(go);
        }

        public void Clear()
        {
            mAllowList.Clear();
        }

        /// <summary>Whether the object pressed is on the list or inside an object on it.</summary>
        public bool Allows(GameObject pressed)
        {
            for (Transform t = pressed != null ? pressed.transform : null; t != null; t = t.parent)
            {
                if (mAllowList.Contains(t.gameObject))
                {
                    return true;
                }
            }
            return false;
        }

        public void Log()
        {
            Debug.Log("Teach allow list: " + string.Join(", ", mAllowList.ConvertAll(go => go != null ? go.name : "null").ToArray()));
        }
    }

    /// <summary>The standalone (mouse and keyboard) input module the tutorial uses.</summary>
    public class StandaloneInputModuleEx : StandaloneInputModule, ITeachInputModule
    {
        public readonly TeachAllowList AllowList = new TeachAllowList();

        public void AddAllowList(GameObject go) { AllowList.Add(go); }

        public void RemoveAllowList(GameObject go) { AllowList.Remove(go); }

        public void ClearAllowList() { AllowList.Clear(); }

        public void DebugAllowList() { AllowList.Log(); }

        /// <summary>While the tutorial uses this module, a press reaches only the objects on its list.</summary>
        public override bool LetsPressThrough(GameObject pressed) { return AllowList.Allows(pressed); }
    }

    /// <summary>The touch input module the tutorial uses.</summary>
    public class TouchInputModuleEx : TouchInputModule, ITeachInputModule
    {
        public readonly TeachAllowList AllowList = new TeachAllowList();

        public void AddAllowList(GameObject go) { AllowList.Add(go); }

        public void RemoveAllowList(GameObject go) { AllowList.Remove(go); }

        public void ClearAllowList() { AllowList.Clear(); }

        public void DebugAllowList() { AllowList.Log(); }

        /// <summary>While the tutorial uses this module, a press reaches only the objects on its list.</summary>
        public override bool LetsPressThrough(GameObject pressed) { return AllowList.Allows(pressed); }
    }
}
