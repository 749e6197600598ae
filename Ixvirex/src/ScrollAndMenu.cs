/*
 * Page buttons scroll a draggable panel: each menu checkbox becomes a radio button under its
 * parent, and selecting one springs the panel to that page.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScrollAndMenu : MonoBehaviour
{
	public UIDraggablePanel m_BaseDragPanel;
	public UICenterOnChild m_BaseGrid;
	public List<UIPanel> m_ChildPanelPool;
	public List<UICheckbox> m_Menu;

	private bool mAddFlag = false;

	public void SelectMenu(int value)
	{
	}

	// Use this for initialization
	void Start ()
	{
		foreach (UICheckbox pageBtn in m_Menu)
		{
			pageBtn.radioButtonRoot = pageBtn.transform.parent;
		}
		// Listeners are registered after the first frame, so state changes during that frame do
		// not scroll the panel.
		StartCoroutine(WaitNextFrameToRegisterListne());
	}

	//不曉得為啥第一次進來滑動會抓不到 NextPageThreshold 是多少
	IEnumerator WaitNextFrameToRegisterListne()
	{
		yield return new WaitForEndOfFrame();
		vRegisterListen();
	}
	
	void vRegisterListen()
	{
		foreach (UICheckbox pageBtn in m_Menu)
		{
			pageBtn.onStateChange = OnPageBtnActivate;
		}
		
	}

	void vOnDragFinished()
	{
	}

	void vMoveFinish()
	{
	}

	void OnPageBtnActivate(bool state)
	{
		if (state)
		{
			SoundEffectManager.ClickSound();
			string s = UICheckbox.current.name;
			// The page index is the first character of the button's name, e.g. "2Page" gives 2 and
			// a target x of -2 × cellWidth. A name that does not start with a digit makes
			// int.Parse throw.
			int index = int.Parse(s[0].ToString());
			
			float dis = m_BaseGrid.GetComponent<UIGrid>().cellWidth;
			
			SpringPanel SP = SpringPanel.Begin(m_BaseDragPanel.gameObject, new Vector3(index * -dis, 0, 0), 8f);
			SP.onFinished = vMoveFinish;
		}
	}
}
