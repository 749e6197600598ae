/*
 * Declares an input module with an enabled switch and a GameObject allow list that can be added
 * to, removed from, cleared and logged.
 */
namespace UnityEngine.EventSystems
{
    public interface ITeachInputModule
    {
        bool enabled { get; set; }

        void AddAllowList(GameObject go);

        void RemoveAllowList(GameObject go);

        void ClearAllowList();

        void DebugAllowList();
    }
}
