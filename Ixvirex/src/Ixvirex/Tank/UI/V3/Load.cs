/*
 * Runs a loading screen where a version check gates a table downloader, and the downloader's
 * progress reports drive a bar that eases toward the latest value each frame. A download error
 * shows a warning, and its button retries one second later. Once every element is done and the bar
 * has visibly reached full, the object is destroyed and the login scene loads.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Ixvirex.Tank.UI.V3
{
	public class Load : MonoBehaviour 
	{   
		[SerializeField]
		private Canvas m_Canvas;
		[SerializeField]
		private GraphicRaycaster m_Graphic;
		[SerializeField]
		private Warning m_Warning;
		[SerializeField]
		private Text m_LoadingProgressLabel;
		[SerializeField]
		private Text m_HintLabel;
		[SerializeField]
		private Slider m_LoadingProgressBar;
		
		private CsvDownloader mDownloader;
		private float mCurrProgress = 0f;
		private float mProgressSpeed = 0.7f;
		
		#region schedule methods
		private void Awake()
		{
			mDownloader = gameObject.AddComponent<CsvDownloader>();			
			// The tables download once the server has taken the app's version (VersionVerify).
			mDownloader.enabled = false;
			VersionVerify verify = gameObject.AddComponent<VersionVerify>();
			verify.OnVerifyResult += OnVerifyResult;
			verify.RequestValid();
			m_Canvas.enabled = true;
			m_Graphic.enabled = true;
			GoogleTracker.LogScreen("LOAD 畫面");
			StartCoroutine(UpdateHintLabel());
			mDownloader.OnDownloadError += OnDownloadError;
			mDownloader.OnProgress += OnProgress;
			mDownloader.OnAllElementComplete += OnAllElementCompleteHandler;
			m_Warning.OnButtonClicked += OnRetry;
			// This only resets the bar and label, and it starts no download itself.
			StartDownloadAllCsv();
		}
		
		private void OnDestroy()
		{
			mDownloader.OnDownloadError -= OnDownloadError;
			m_Warning.OnButtonClicked -= OnRetry;
		}
		
		private void Update()
		{
			UpdateProgress();
		}
		#endregion
		
		private void StartDownloadAllCsv()
		{
			m_LoadingProgressBar.minValue = 0f;
			m_LoadingProgressBar.maxValue = 1f;
			m_LoadingProgressBar.value = m_LoadingProgressBar.minValue;
			m_LoadingProgressLabel.text = string.Format("{0}...", dfGuiTools.GetLang("cnt001"));
		}
		
		// A version the server refuses gets the APK download screen, and no table is downloaded.
		private void OnVerifyResult(VersionVerify.VerifyInfo info)
		{
			if (info.IsValid)
				mDownloader.enabled = true;
			else
				LanucherUIManager.CreateApkDownloadUI().ShowApkDownloadUI(info);
		}
		
		private void OnDownloadError()
		{
			m_Warning.Show();
		}
		
		private void OnRetry()
		{
			StartCoroutine(DownloadRetry());
		}
		
		private IEnumerator DownloadRetry()
		{
			yield return new WaitForSeconds(1f);
			mDownloader.ExecuteLoad();
		}
		
		private IEnumerator UpdateHintLabel()
		{
			// The tip changes every five seconds, and a disabled component leaves the loop only at
			// its next check.
			while (enabled)
			{
				m_HintLabel.text = LocalizeTools.GetRandomGameTip();
				yield return new WaitForSeconds(5f);
			}
		}
		
		private void OnProgress(float progress)
		{
			mCurrProgress = progress;
		}
		
		private void UpdateProgress()
		{
			// The bar moves at most 0.7 per second toward the reported progress: at 60 fps each
			// frame adds about 0.0117, so going from 0 to 1 takes about 1.4 seconds.
			m_LoadingProgressBar.value = Mathf.MoveTowards(m_LoadingProgressBar.value, mCurrProgress, mProgressSpeed * Time.deltaTime);
		}
		
		private void OnAllElementCompleteHandler()
		{
			StartCoroutine(ToLoginScene());
		}
		
		private IEnumerator ToLoginScene()
		{
			// Waiting on the eased bar, not the download, keeps the screen up until the bar shows
			// full.
			while (m_LoadingProgressBar.value < 1)
				yield return null;
			yield return new WaitForSeconds(0.5f);
			// OnDestroy runs here and removes the error and retry handlers.
			Destroy(gameObject);
			SceneMgr.LoadLevel("NewLogin");
		}
	}
}
