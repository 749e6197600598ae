/*
 * Displays one announcement in a popup, with a web view for its body, and acts on its type when
 * Continue is pressed. Refresh must run before any button click, because it stores the
 * announcement that the Continue handler switches on. It also records the announcement as read.
 * Both buttons end in Close, which closes the popup layer, hides the web view and destroys this
 * object.
 */
using System;
using UnityEngine;

public class AnnounceUI : MonoBehaviour 
{	
	public const string	PREFAB_PATH = "Prefab/Lobby/PopMsg/AnnounceUI";

	public UILabel m_ButtonLabel;
	public UIButton m_ContinueBtn;
	public UIButton m_CloseBtn;
	public UILabel	m_TitleLabel;
	private WebView	mWebView;
	private AnnounceVO mAnnounce;

	void Awake()
	{
		mWebView = GetComponent<WebView>();
		RegisterListen();
	}

	void RegisterListen()
	{
		UIEventListener.Get(m_ContinueBtn.gameObject).onClick	+= OnContinueBtnClicked;
		UIEventListener.Get(m_CloseBtn.gameObject).onClick		+= OnCloseBtnClicked;
	}

	public void Refresh(AnnounceVO data)
	{
		Announce.AddReadRecord(data);
		data.IsNew = false;

		m_TitleLabel.text = data.Title;
		m_ButtonLabel.text = data.ButtonLabel;
		
		// Normal announcements have no action, so only the close button stays visible, moved to x
		// = 0.
		if( data.Type == AnnounceType.Normal )
		{
			m_ContinueBtn.gameObject.SetActive(false);
			Vector3 temp = m_CloseBtn.transform.localPosition;
			temp.x = 0;
			m_CloseBtn.transform.localPosition = temp;
		}
		mWebView.LoadContent(data.Content);
		mWebView.SetVisibility(true);
		mAnnounce = data;		
	}
	
	void OnContinueBtnClicked(GameObject obj)
	{
		SoundEffectManager.ClickSound();
		// Unlisted types, including Normal, take no action but still close the popup.
		switch( mAnnounce.Type )
		{
			case AnnounceType.Income:
			
				MonoSingleton<LobbyRoot>.Instance.OpenIAP(string.Empty, 0);
				break;

			case AnnounceType.Store:
				MonoSingleton<LobbyRoot>.Instance.CloseLobbyUI();
				MonoSingleton<LobbyRoot>.Instance.OpenShopUI();
				break;

			case AnnounceType.Setting:
				MonoSingleton<LobbyRoot>.Instance.CloseLobbyUI();
				MonoSingleton<LobbyRoot>.Instance.OpenOptionUI();
				break;

			case AnnounceType.Vip:
				MonoSingleton<LobbyRoot>.Instance.OpenIAP(string.Empty, 1);
				break;
				
			case AnnounceType.OutLint:
				Application.OpenURL(mAnnounce.LinkURL);
				break;

			case AnnounceType.PlayNow:
				Platform.logEvent("game_enter", false);	
				Client.Instance.AutoJoinGame();
				break;

			default:
				break;
		}

		Close();
	}
	
	void OnCloseBtnClicked(GameObject go)
	{
		SoundEffectManager.ClickSound();
		Close();
	}
	
	void Close()
	{
		// The popup manager is only asked to close when its singleton exists; the web view is
		// hidden either way before the object is destroyed.
		if( MonoSingleton<PopManager>.Instance != null )					
			PopManager.ClosePopUI();

		mWebView.SetVisibility(false);
		Destroy(gameObject);					
	}
}
