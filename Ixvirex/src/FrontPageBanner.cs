/*
 * Downloads a banner image from a URL onto this object's renderer and, when tapped, passes a
 * second full-size URL to FrontPageFullBanner. Setup has to run first: it stores both URLs from a
 * list and starts the download coroutine, and LoadFullSizeBanner later reads the stored full-size
 * URL.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Ixvirex;

public class FrontPageBanner : MonoBehaviour
{
	#region ---------------------------------------------------
	// PRIVATE
	// ---------------------------------------------------
	string mBannerUrl = null;
	string mFullSizeUrl = null;
	#endregion

	#region ---------------------------------------------------
	// PUBLIC
	// ---------------------------------------------------
	/// <summary>
	/// 값을 설정합니다.
	/// 0 : Banner, 1 : Full Size 순서로 리스트 구성되어있습니다.
	/// </summary>
	/// <param name="list"></param>
	public void Setup(List<object> list)
	{
		if (list != null)
		{
			mBannerUrl = Utility.GetStringValue<object>(list, 0, string.Empty);
			mFullSizeUrl = Utility.GetStringValue<object>(list, 1, string.Empty);

			StartCoroutine(LoadBannerFromWww());
		}
		else
		{
			// A null list clears both URLs, so no download starts and a later tap returns early.
			mBannerUrl = mFullSizeUrl = null;
		}
	}
	#endregion

	#region ---------------------------------------------------
	// PRIVATE
	// ---------------------------------------------------
	IEnumerator LoadBannerFromWww()
	{
		if (string.IsNullOrEmpty(mBannerUrl))
			yield break;

		using (WWW request = new WWW(mBannerUrl))
		{
			// Suspends until the download finishes; the texture is applied only when the error
			// text is empty.
			yield return request;

			if (string.IsNullOrEmpty(request.error) == false)
			{
			}
			else
			{
				if (request.texture != null)
					renderer.material.mainTexture = request.texture;
			}
		}
	}
	#endregion

	#region ---------------------------------------------------
	// COMPONENT EVENTS
	// ---------------------------------------------------
	public void LoadFullSizeBanner()
	{
		if (string.IsNullOrEmpty(mFullSizeUrl))
			return;

		SoundMgr.ClickSound();

		FrontPageCamera camera = MonoSingleton<FrontPageCamera>.Instance;

		// Touch 아이콘을 누른다면 Touch 아이콘을 안 보이게 처리
		if (camera != null && camera.TouchNotice != null)
		{
			camera.TouchNotice.GetComponent<Animator>().SetTrigger ("endTrigger");
		}
		// Touch 아이콘 누름 체크
		AccountPrefs.SetInt("TOUCH_NOTICE", 1);

		FrontPageFullBanner.LoadImage(mFullSizeUrl);
	}
	#endregion
}
