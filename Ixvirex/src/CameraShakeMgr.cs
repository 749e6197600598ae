/*
 * Holds camera shake presets and hands them to a Vibration component. StartShaking sends a fixed
 * position and rotation offset to StartShaking. The damage, death and caller-supplied presets go
 * through StartShakingRandom with min/max ranges. Each call reads the preset when it runs, so
 * Inspector edits apply to the next shake. m_Vibration must be assigned, as no method checks it.
 */
using System;
using UnityEngine;

public class CameraShakeMgr : MonoBehaviour
{
	[SerializeField]
	Vibration m_Vibration;

	public GUILayoutOption[] Option = {GUILayout.Width(700)};

	/// <summary>
	/// Fixed shake preset; the defaults give 8 shakes at speed 60 with diminish 0.6, passed
	/// unchanged to Vibration.StartShaking.
	/// </summary>
	[Serializable]
	public class ShakeSetting
	{
		public Vector3		ShakePos		= Vector3.zero;
		public Quaternion	ShakeRot		= Quaternion.identity;
		public float		Speed			= 60.0f;
		public float		Diminish		= 0.6f;
		public int			NumberOfShakes	= 8;
	}

	/// <summary>
	/// Preset for randomized shakes: position and rotation bounds are passed as min/max pairs, and
	/// both minimums default to zero.
	/// </summary>
	[Serializable]
	public class ShakeRandomSetting
	{
		public float RandomMin;
		public float RandomMax = 2.0f;
		public float RandomRotationMin;
		public float RandomRotationMax = 0.02f;
		public float Speed = 30.0f;
		public float Diminish = 0.6f;
		public int NumberOfShakes = 6;
	}

	[SerializeField]
	ShakeSetting m_ShotSetting = new ShakeSetting();

	[SerializeField]
	ShakeRandomSetting m_DamageSetting = new ShakeRandomSetting();

	[SerializeField]
	ShakeRandomSetting m_DeathSetting = new ShakeRandomSetting();

	public void StartShaking()
	{
		m_Vibration.StartShaking(m_ShotSetting.ShakePos, m_ShotSetting.ShakeRot, m_ShotSetting.Speed, m_ShotSetting.Diminish, m_ShotSetting.NumberOfShakes);
	}

	public void ShakingByDamage()
	{
		m_Vibration.StartShakingRandom(m_DamageSetting.RandomMin,
		                               m_DamageSetting.RandomMax,
		                               m_DamageSetting.RandomRotationMin,
		                               m_DamageSetting.RandomRotationMax,
		                               m_DamageSetting.Speed,
		                               m_DamageSetting.Diminish,
		                               m_DamageSetting.NumberOfShakes);
	}

	public void ShakingByDeath()
	{
		m_Vibration.StartShakingRandom(m_DeathSetting.RandomMin,
		                               m_DeathSetting.RandomMax,
		                               m_DeathSetting.RandomRotationMin,
		                               m_DeathSetting.RandomRotationMax,
		                               m_DeathSetting.Speed,
		                               m_DeathSetting.Diminish,
		                               m_DeathSetting.NumberOfShakes);
	}

	/// <summary>
	/// Lets callers supply their own preset instead of the serialized ones; a null setting throws
	/// before Vibration is called.
	/// </summary>
	public void ShakingByRandom(ShakeRandomSetting setting)
	{
		m_Vibration.StartShakingRandom(setting.RandomMin,
		                               setting.RandomMax,
		                               setting.RandomRotationMin,
		                               setting.RandomRotationMax,
		                               setting.Speed,
		                               setting.Diminish,
		                               setting.NumberOfShakes);
	}
}
