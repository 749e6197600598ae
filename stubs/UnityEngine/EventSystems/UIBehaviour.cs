// Stand-in for Unity: UIBehaviour, the MonoBehaviour base of the UI components.
namespace UnityEngine.EventSystems
{
	/// <summary>
	/// The messages are virtual, as in Unity; the engine finds them by name on the runtime type, so
	/// a subclass's override is the one called.
	/// </summary>
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() {}
		protected virtual void OnEnable() {}
		protected virtual void Start() {}
		protected virtual void OnDisable() {}
		protected virtual void OnDestroy() {}
		protected virtual void OnRectTransformDimensionsChange() {}

		public virtual bool IsActive() { return isActiveAndEnabled; }

		public bool IsDestroyed() { return this == null; }
	}
}
