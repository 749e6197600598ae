using System.Collections;
using Ixvirex.Tank.UI.Driver;
using UnityEngine;

/// <summary>
/// The level-up part of the DFGUI driver info (DriverInfo.LevelUIInfo, optional there). On the
/// GetExp page UpgradeDriver runs the experience bar of the DriverInfo it belongs to from the old
/// driver's experience to the new one's, level by level; IsSkip jumps to the end. IsShowEnd tells
/// DriverDetail that the next click closes the page.
/// </summary>
public class DriverLevelUpInfo : MonoBehaviour
{
	// Frames the bar takes to fill one level.
	private const float FRAMES_PER_LEVEL = 24f;

	/// <summary>
	/// Shown while the experience gained carries a bonus (ExpBonus above 1).
	/// </summary>
	[SkipNullCheck]
	public dfControl ExpBonusIcon;

	/// <summary>
	/// The experience multiplier of this gain; 1 is no bonus.
	/// </summary>
	public float ExpBonus = 1;

	public bool IsShowEnd { get; private set; }
	public bool IsSkip { get; set; }

	private DriverInfo mInfo;
	private Coroutine mProgress;

	private DriverInfo Info {
		get {
			if (mInfo == null) mInfo = GetComponentInParent<DriverInfo>();
			return mInfo;
		}
	}

	/// <summary>
	/// Starts the animation from oldDriver (already shown by DriverInfo.Refresh) to newDriver.
	/// </summary>
	public void UpgradeDriver(global::Driver oldDriver, global::Driver newDriver)
	{
		CloseThisPanel();
		if (ExpBonusIcon != null) ExpBonusIcon.IsVisible = ExpBonus > 1;
		mProgress = StartCoroutine(ExpProgress(oldDriver, newDriver));
	}

	/// <summary>
	/// Ends the level-up state: stops the animation and clears the flags, ready for the next gain.
	/// </summary>
	public void CloseThisPanel()
	{
		if (mProgress != null) StopCoroutine(mProgress);
		mProgress = null;
		IsShowEnd = false;
		IsSkip = false;
		if (ExpBonusIcon != null) ExpBonusIcon.IsVisible = false;
	}

	/// <summary>
	/// Marks each effect that has reached its cap with MAX after its number.
	/// </summary>
	public void CheckEffectIsMax(global::Driver driver)
	{
		MarkMax(driver.Element.Effect1Id, driver.Eff1IsMax, Info.Effect1Num);
		MarkMax(driver.Element.Effect2Id, driver.Eff2IsMax, Info.Effect2Num);
		MarkMax(driver.Element.Effect3Id, driver.Eff3IsMax, Info.Effect3Num);
	}

	private static void MarkMax(string effectId, bool isMax, dfLabel numberLabel)
	{
		if (!string.IsNullOrEmpty(effectId) && isMax) {
			numberLabel.Text += DriverInfo.MAX_LABEL;
		}
	}

	private IEnumerator ExpProgress(global::Driver oldDriver, global::Driver newDriver)
	{
		int level = oldDriver.Level;
		int current, max;
		int sector = DriverInfo.GetExpSector(oldDriver.Element, GameDataDownloader.GrowDriverExpData, oldDriver.Exp, out current, out max);
		// Each frame adds a 24th of the current level's cost, so every level takes about the same time.
		float exp = oldDriver.Exp;
		// Without experience data (no level cost) there is nothing to animate.
		while (exp < newDriver.Exp && !IsSkip && max > 0) {
			exp = Mathf.Min(newDriver.Exp, exp + Mathf.Ceil(max / FRAMES_PER_LEVEL));
			int newSector = DriverInfo.GetExpSector(oldDriver.Element, GameDataDownloader.GrowDriverExpData, (int)exp, out current, out max);
			// Passing into the next sector is a level gained.
			if (newSector > sector && level < newDriver.Level) {
				level++;
				Info.Level.Text = "Lv." + (level + 1);
				SoundMgr.PlaySfx2D("DriverLVup");
			}
			sector = newSector;
			if (Info.Exp != null) Info.Exp.Text = string.Format("{0}/{1}", current, max);
			if (Info.ExpBar != null) {
				Info.ExpBar.MaxValue = max;
				Info.ExpBar.Value = current;
			}
			yield return null;
		}

		// Finished or skipped: show the new driver's values in full.
		Info.Refresh(newDriver);
		CheckEffectIsMax(newDriver);
		IsShowEnd = true;
		mProgress = null;
	}
}
