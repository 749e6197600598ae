/*
 * Keeps the lobby header labels for garage tanks, cash and game money in step with the client
 * session. Awake subscribes to the client's money and garage events and to the buy button, and
 * OnDestroy removes the same handlers. Start fills every label once. Each update reads its value
 * from the client's session info rather than from event arguments.
 */
using UnityEngine;

public class CommonUI : MonoSingleton<CommonUI>
{
	public UILabel				GarageText;
	public UILabel				GameMoneyText;
	public UILabel				CashText;
	public UIButton				m_BuyButton;

	/// <summary>
	/// Initialised from the session when the component is created; Start and every garage update
	/// reload it.
	/// </summary>
	private uint				GarageCompleteTankCount = Client.Instance.SessionInfo.GarageCompleteTankCount;

	override protected void Awake()
	{
		base.Awake();
		Client.Instance.OnUpdateMoney += Socket_UpdateMoney;
		Client.Instance.OnUpdateGarageNum += UpdateGarageTxt;	

		UIEventListener.Get(m_BuyButton.gameObject).onClick += BuyGoldEvent;	
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Client.Instance.OnUpdateMoney -= Socket_UpdateMoney;
		Client.Instance.OnUpdateGarageNum -= UpdateGarageTxt;				

		// The button or its object may already be gone during teardown, so the listener is removed
		// only if both still exist.
		if(m_BuyButton != null && m_BuyButton.gameObject != null)		
			UIEventListener.Get(m_BuyButton.gameObject).onClick -= BuyGoldEvent;			
	}

	void Start()
	{
	   GarageCompleteTankCount = Client.Instance.SessionInfo.GarageCompleteTankCount;
	   SetupText();
	}

	// CommonUI - BuyGold
	void BuyGoldEvent(GameObject go)
	{
		if(MonoSingleton<LobbyRoot>.Instance == null)
			return;	

		MonoSingleton<LobbyRoot>.Instance.OpenIAP(string.Empty, 0);
		SoundEffectManager.ClickSound();
	}
	// CommonUI - Socket_UpdateMoney
	public void Socket_UpdateMoney(int currency, uint money)
	{				
		// Currency 1 refreshes cash and 2 refreshes game money; any other value changes nothing.
		switch (currency)
		{
			case 1:
				UpdateCash();
				break;
			case 2:			
				UpdateGMoney();
				break;
		}
	}
	
	// CommonUI - AddCompleteTank
	public void AddCompleteTank()
	{
		GarageCompleteTankCount += 1;
		UpdateGarageTxt();
	}
		

	// Help to set basic value
	private void SetupText()
	{
        UpdateGMoney();
        UpdateCash();
		UpdateGarageTxt();
	}

	// CommonUI - UpdateGarage
	private void UpdateGarageTxt()
	{	
		GarageCompleteTankCount = Client.Instance.SessionInfo.GarageCompleteTankCount;
		GarageText.text = GarageCompleteTankCount + "/" + Client.Instance.SessionInfo.GarageCount;
	}
		
	// CommonUI - UpdateCash
	public void UpdateCash()
	{
		CashText.text = Client.Instance.SessionInfo.Cash.ToString();
	}
	// CommonUI - UpdateGMoney
	public void UpdateGMoney()
	{
		GameMoneyText.text = Client.Instance.SessionInfo.GMoney.ToString();
	}
}
