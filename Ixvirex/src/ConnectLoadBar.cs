/*
 * Animates a loading slider from 0 toward 0.85 over one second: Lerp takes elapsed seconds, so 0.5
 * s gives 0.425.
 */
using System.Collections;
using UnityEngine;

public class ConnectLoadBar : MonoBehaviour 
{
	public UIPanel	m_LoadPanel;
	public UISlider	m_LoadingBar;

	void Awake()
	{
		StartCoroutine(RunLoadBar());
	}
	
	// Run Load Bar
	IEnumerator RunLoadBar()
	{
		float t = Time.time;

		do 
		{
			if(m_LoadingBar != null)
				m_LoadingBar.sliderValue = Mathf.Lerp(0f, 0.85f, Time.time - t);
			else
				break;
			yield return new WaitForEndOfFrame();
		}while(m_LoadingBar.sliderValue < 0.85f);
	}
}
