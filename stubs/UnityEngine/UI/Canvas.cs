// Stand-in for Unity: Canvas and CanvasGroup (plain state; nothing is drawn).
namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
		public int sortingOrder { get; set; }
		public bool overrideSorting { get; set; }
		public float scaleFactor { get; set; } = 1f;

		/// <summary>Layout and geometry are not computed, so there is nothing to bring up to date.</summary>
		public static void ForceUpdateCanvases() {}
	}

	public sealed class CanvasGroup : Component
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
	}
}
