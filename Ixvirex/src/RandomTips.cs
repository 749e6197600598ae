/*
 * Shows a new random game tip on the label every five seconds while the object stays active.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixvirex;
using System.Collections;


public class RandomTips : MonoBehaviour
{
	[SerializeField]
	private UILabel m_tipLabel;
	void Start()
	{
		StartCoroutine(CoRandomTips());
	}

	private IEnumerator CoRandomTips()
	{
		while (true)
		{
			LocalizeTools.SetRandomGameTip(m_tipLabel);
			yield return new WaitForSeconds(5);
		}
	}
}
