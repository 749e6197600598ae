/*
 * Shows one driver slot in the driver-selection list. SetDriverInfo stores a driver and fills its
 * labels and rank stars, and RemoveDriverData clears the stored driver and unloads its figure.
 * Gesture handlers are added in Start and removed in OnDestroy. A hold opens SelectTankDriversUI's
 * detail view, but only while a driver is stored, and a tap calls its change-all action.
 */
using Ixvirex.Tank.UI.Driver;
using UnityEngine;

[NullCheckable]
public class DriverItem : MonoBehaviour
{
	[SerializeField]
	private dfPanel m_SelfPanel;

	[SerializeField]
	private dfPanel m_AddPanel;

	[SerializeField]
	private dfPanel m_DriverPanel;

	[SerializeField]
	private dfLabel m_TitleLabel;

	[SerializeField]
	private dfLabel m_NameLabel;

	[SerializeField]
	private dfLabel m_LevelLabel;

	[SerializeField]
	private dfLabel m_ArmorLabel;

	[SerializeField]
	private dfLabel m_ArmorValue;

	[SerializeField]
	private dfLabel m_DamageLabel;

	[SerializeField]
	private dfLabel m_DamageValue;

	[SerializeField]
	private dfSprite[] m_Star;

	[SerializeField]
	private dfPanel m_Avator;

	[SerializeField]
	private dfHoldGesture m_Gesture;

	[SerializeField]
	private dfTapGesture m_TapGesture;

	[SerializeField]
	private LoadDriverFigure m_LoadDriverFigure;

	[SerializeField]
	private dfLabel m_IndexLabel;

	private Driver mDriverData;

	public dfPanel Panel => m_SelfPanel;

	public dfPanel AddPanel => m_AddPanel;

	public dfPanel DriverPanel => m_DriverPanel;

	public dfLabel Index => m_IndexLabel;

	public Driver DriverData => mDriverData;

	private void Start()
	{
		m_Gesture.HoldGestureStart += OnShowDriverDetail;
		m_TapGesture.TapGesture += OnSelectDriver;
	}

	private void OnDestroy()
	{
		m_Gesture.HoldGestureStart -= OnShowDriverDetail;
		m_TapGesture.TapGesture -= OnSelectDriver;
	}

	private void OnShowDriverDetail(dfHoldGesture gesture)
	{
		if (DriverData != null)
		{
			SelectTankDriversUI.Instance.ShowDriverDetail(DriverData);
		}
	}

	private void OnSelectDriver(dfTapGesture gesture)
	{
		SelectTankDriversUI.Instance.OnClickAllChange();
	}

	public void SetDriverInfo(Driver driver)
	{
		// Nothing changes when the driver is null or the driver table is not loaded, so the
		// previous driver's text stays on screen.
		if (driver != null && !(GameDataDownloader.DriverData == null))
		{
			mDriverData = driver;
			DriverElement element = DriverData.Element;
			if (element != null)
			{
				SetDriverAvator(element.Id);
				m_TitleLabel.Text = dfGuiTools.GetLang(element.Title);
				m_NameLabel.Text = dfGuiTools.GetLang(element.Id);
				// Level is stored zero-based, so level 0 shows as "Lv.1".
				m_LevelLabel.Text = "Lv." + (driver.Level + 1);
				m_ArmorLabel.Text = dfGuiTools.GetLang("tnk001") + " / ";
				m_DamageLabel.Text = dfGuiTools.GetLang("tnk002") + " / ";
				// Armor shown is the element's base Armor plus the GrowArmor growth accumulated up
				// to the current level. Damage uses Power and GrowPower the same way. The bool
				// result of TryGetGrowAccumulate is ignored.
				GrowElementExtension.TryGetGrowAccumulate(GameDataDownloader.GrowDriverData, element.GrowArmor, driver.Level, out int accumulate);
				accumulate += element.Armor;
				GrowElementExtension.TryGetGrowAccumulate(GameDataDownloader.GrowDriverData, element.GrowPower, driver.Level, out int accumulate2);
				accumulate2 += element.Power;
				m_ArmorValue.Text = accumulate.ToString();
				m_DamageValue.Text = accumulate2.ToString();
				for (int num = 0; num < m_Star.Length; num++)
				{
					// Stars below Rank are filled: Rank 3 with five sprites fills the first three
					// and empties the last two.
					m_Star[num].FillAmount = ((num < element.Rank) ? 1 : 0);
				}
			}
		}
	}

	public void RemoveDriverData()
	{
		mDriverData = null;
		m_LoadDriverFigure.UnloadFigure();
	}

	private void SetDriverAvator(string id)
	{
		m_LoadDriverFigure.LoadFigure(id, m_Avator.Size);
	}
}
