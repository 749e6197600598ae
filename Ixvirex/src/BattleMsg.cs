/*
 * Plays battle feedback: a kill-combo banner with its sound, and a flag-raised effect whose sprite
 * jumps to random spots. Awake stores the component in the static Instance for other code to call.
 */
using System.Collections;
using UnityEngine;

public class BattleMsg : MonoBehaviour
{
	public GameObject[] BattleShow;
	public GameObject OccupiedGO;
	public dfTweenVector2 OccupiedTWScale;
	public dfSprite OccupiedLabel;
	public static BattleMsg Instance;

	public float waitCloseTime = 1.5f;

	private void Awake ()
	{
		Instance = this;
	}

	/// <summary>
	/// 國旗升起
	/// </summary>
	public void Occupied ()
	{
		StartCoroutine(OccupiedShow ());
	}

	/// <summary>
	/// 殺敵數
	/// </summary>
	/// <param name="no">1-4</param>
	public void killMsg (int no)
	{
		// Out-of-range counts are clamped, so 7 plays kill_4 and shows BattleShow[3].
		no = Mathf.Clamp (no, 1, 4);

		//教學則不啟動
		if (TutorialBase.Instance != null)
		{
			return;
		}

		string deadSoundFilePath = string.Format ("Sound/Combo/kill_{0}", no);
		SoundEffectManager.Play (deadSoundFilePath, Vector3.zero);

		// Hides every banner so only the latest combo stays visible.
		for (int i = 0; i < BattleShow.Length; i++)
		{
			BattleShow [i].SetActive (false);
		}
		// If the array has fewer than no entries, nothing is shown, but the sound has already
		// played.
		if (BattleShow.Length > no - 1)
		{

			BattleShow [no - 1].SetActive (true);

			dfTweenFloat tempTween = BattleShow [no - 1].GetComponent<dfTweenFloat> ();
			// The tween runs from 1 to 0 after a one-second delay.
			tempTween.StartValue = 1f;
			tempTween.EndValue = 0f;

			tempTween.StartDelay = 1f;

			tempTween.Play();
		}
	}

	IEnumerator WaitClose (GameObject closeObj)
	{
		yield return new WaitForSeconds (waitCloseTime);
		closeObj.SetActive (false);
	}

	IEnumerator OccupiedShow ()
	{
		OccupiedGO.SetActive (true);
		OccupiedTWScale.Reset ();
		OccupiedTWScale.Play ();

		// Fifteen steps, each waiting five times the last frame's duration and then moving the
		// label within 0–250 by 0–50.
		for (int i = 0; i < 15; i++)
		{
			yield return new WaitForSeconds (Time.deltaTime * 5f);
			OccupiedLabel.RelativePosition = new Vector3 (Random.Range (0, 250), Random.Range(0, 50),0);
		}

		OccupiedGO.SetActive (false);
	}
}
