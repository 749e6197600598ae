/*
 * Sizes a horizontal clipping panel to the screen width, lines its grid up from the left clip
 * edge, and scrolls the panel to a given position.
 */
using UnityEngine;

public class GarageUIPanelHelper : MonoBehaviour {
	public UIRoot UIRoot;
	
	public UIPanel ClippingPanel;
	public float ClippingPadding = 20f;
	public UIGrid Grid;
	
	private float screenWidth;

	/// <summary>
	/// The clipping range must be set first, because the grid position reads clipRange.z.
	/// </summary>
	void Start() {
		screenWidth = Screen.width * UIRoot.pixelSizeAdjustment;
		
		UpdateClippingRange();
		UpdateGridPosition();
	}

	void UpdateClippingRange() {
		Vector4 clippingRange = ClippingPanel.clipRange;
		
		clippingRange.x = 0;
		clippingRange.z = screenWidth - ClippingPadding;
		clippingRange.w = Grid.cellHeight;
		
		ClippingPanel.clipRange = clippingRange;

	}

	/// <summary>
	/// Puts the first cell's left edge on the clip's left edge: clip width 1000 and cellWidth 200
	/// give x = -400.
	/// </summary>
	void UpdateGridPosition() {
		Grid.transform.localPosition = new Vector3((-(ClippingPanel.clipRange.z - Grid.cellWidth) / 2) ,0 ,0);	
	}

	public void GridReposition() {
		Grid.Reposition();
	}

	/// <summary>
	/// An x of 0 scrolls to the start. Otherwise x maps from half the clip width to the content
	/// width minus half the clip width onto 0..1: content 2000 and clip 1000 put x 1000 at 0.5.
	/// </summary>
	public void MovePanel(float x) {
		if(x == 0) {
			GetComponentInChildren<UIDraggablePanel>().SetDragAmount(0, 0, false);
		}else{
			Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(ClippingPanel.cachedTransform, ClippingPanel.cachedTransform);
		
			float max = bounds.extents.x * 2;
		
			float clipWidth =  ClippingPanel.clipRange.z;
		
			float inverse = Mathf.InverseLerp((clipWidth / 2), max -(clipWidth / 2), x);
		
			GetComponentInChildren<UIDraggablePanel>().SetDragAmount(inverse, 0, false);
		}
	}
}
