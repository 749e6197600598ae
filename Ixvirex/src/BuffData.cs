/*
 * Holds one buff's settings and fills them from a JSON string, from an already parsed dictionary
 * through Refresh, or from the two static factories for armor and power-up buffs. Refresh and
 * Serialize use the same thirteen keys, so a dictionary from Serialize can be passed back to
 * Refresh. Display text is not stored: Name, Info and StoreInfo look up localization keys built
 * from the id. Evaluate rolls Rate as a percent chance on every call.
 */
using System.Collections.Generic;
using JsonFx.Json;
using Ixvirex;

/// <summary>버프 데이터</summary>
public class BuffData
{
	private string mId;
	private int mType;
	private string mStaticIcon;
	private string mDynamicIcon;
	private float mValue1;
	private float mValue2;
	private int mInterval;
	private int mUnit;
	private int mRate;
	private int mEffectTime;
	private int mEffectRange;
	private int mPileTime;
	private int mPileEffect;
	
	/// <summary>기본 생성자</summary>
	public BuffData() 
	{
		Clear();
	}
	
	/// <summary>[생성자] Json 문자열</summary>
	public BuffData(string jsonString) 
	{
		// If the JSON does not parse into a dictionary, Refresh receives a non-dictionary value
		// and clears every field.
		var dict = JsonReader.Deserialize<Dictionary<string, object>>(jsonString);
		Refresh(dict);
	}
	
	/// <summary>[생성자] Object</summary>
	public BuffData(object obj) 
	{
		Refresh(obj);
	}
	
	/// <summary>ID</summary>
	public string Id
	{
		get {
			return mId;
		}
	}
	
	/// <summary>타입 0:레벨업, 1:아이템획득, 2:디버프</summary>
	public int Type
	{
		get {
			return mType;
		}
	}
	
	/// <summary>이름</summary>
	public string Name
	{
		get {
			return Localization2.instance.Get(mId);	
		}
	}
	
	/// <summary>인게임 아이콘</summary>
	public string Icon
	{
		get {
			return mStaticIcon;
		}
	}
	
	public string DynamicIcon
	{
		get {
			return mDynamicIcon;
		}
	}
	
	/// <summary>버프창 설명</summary>
	public string Info
	{
		get {
			// The key is the id with "1" appended, so id E0001 looks up "E00011"; StoreInfo
			// appends "2" instead.
			return Localization2.instance.Get(mId + "1");	
		}
	}
	
	/// <summary>상점 설명</summary>
	public string StoreInfo
	{
		get {
			return Localization2.instance.Get(mId + "2");	
		}
	}
	
	/// <summary>값</summary>
	public float Value1
	{
		get {
			return mValue1;
		}
	}
		
	/// <summary>값</summary>
	public float Value2
	{
		get {
			return mValue2;
		}
	}
	public int Interval
	{
		get {
			return mInterval;
		}
	}
	
	/// <summary>공유대상 0:본인, 1:주변, 2:전체</summary>
	public int Unit
	{
		get {
			return mUnit;
		}
	}
	
	/// <summary>중첩 시간</summary>
	public int PileTime
	{
		get {
			return mPileTime;
		}
	}
	
	/// <summary>중첩 ID</summary>
	public int PileEffect
	{
		get {
			return mPileEffect;
		}
	}
	
	/// <summary>지속 시간</summary>
	public int EffectTime
	{
		get {
			return mEffectTime;
		}
	}
	
	/// <summary>적용 범위</summary>
	public int EffectRange
	{
		get {
			return mEffectRange;
		}
	}
	
	/// <summary>발동확률</summary>
	public int Rate
	{
		get {
			return mRate;
		}
	}
	
	/// <summary>데이터를 초기화한다</summary>
	private void Clear()
	{
		mId = string.Empty;
		mType = 0;
		mStaticIcon = string.Empty;
		mDynamicIcon = string.Empty;
		mValue1 = 0f;
		mValue2 = 0f;
		mInterval = 0;
		mUnit = 0;
		mPileTime = 0;
		mPileEffect = 0;
		mEffectTime = 0;
		mEffectRange = 0;
		mRate = 0;
	}
	
	/// <summary>데이터를 업데이트 한다</summary>
	public void Refresh(object obj)
	{
		var dict = obj as Dictionary<string, object>;
		if (dict != null) {
			object value;
			// Each key is read on its own, and a missing key falls back to the empty string or
			// zero, so a partial dictionary still overwrites every field.
			mId = dict.TryGetValue("id", out value) ? value.ConvertToString(string.Empty) : string.Empty;
			mType = dict.TryGetValue("type", out value) ? value.ConvertToInt32(0) : 0;
			mStaticIcon = dict.TryGetValue("icon", out value) ? value.ConvertToString(string.Empty) : string.Empty;
			mDynamicIcon = dict.TryGetValue("dynamic", out value) ? value.ConvertToString(string.Empty) : string.Empty;
			mValue1 = dict.TryGetValue("value1", out value) ? value.ConvertToFloat(0) : 0;
			mValue2 = dict.TryGetValue("value2", out value) ? value.ConvertToFloat(0) : 0;
			mInterval = dict.TryGetValue("interval", out value) ? value.ConvertToInt32(0) : 0;
			mUnit = dict.TryGetValue("unit", out value) ? value.ConvertToInt32(0) : 0;
			mPileTime = dict.TryGetValue("pile_time", out value) ? value.ConvertToInt32(0) : 0;
			mPileEffect = dict.TryGetValue("pile_effect", out value) ? value.ConvertToInt32(0) : 0;
			mEffectTime = dict.TryGetValue("effect_time", out value) ? value.ConvertToInt32(0) : 0;
			mEffectRange = dict.TryGetValue("effect_range", out value) ? value.ConvertToInt32(0) : 0;
			mRate = dict.TryGetValue("rate", out value) ? value.ConvertToInt32(0) : 0;
			
		} else {
			// Any non-dictionary input, including null, resets every field to its default rather
			// than keeping the old values.
			Clear();
		}
	}
	
	/// <summary>인스턴스를 직렬화 한다</summary>
	public Dictionary<string, object> Serialize()
	{
		var dict = new Dictionary<string, object>();
		// An instance with no id serializes to null instead of a dictionary.
		if (string.IsNullOrEmpty(mId)) return null;	
		
		dict.Add("id", mId);
		dict.Add("type", mType);
		dict.Add("icon", mStaticIcon);
		dict.Add("dynamic", mDynamicIcon);
		dict.Add("value1", mValue1);
		dict.Add("value2", mValue2);
		dict.Add("interval", mInterval);
		dict.Add("unit", mUnit);
		dict.Add("pile_time", mPileTime);
		dict.Add("pile_effect", mPileEffect);
		dict.Add("effect_time", mEffectTime);
		dict.Add("effect_range", mEffectRange);
		dict.Add("rate", mRate);
		
		return dict;
	}
	
	public bool Evaluate()
	{			
		// Random.Range with int bounds returns 0 to 99, so a rate of 30 succeeds on rolls 0 to 29
		// (30 in 100). A rate of 0 never succeeds, and a rate of 100 or more always does.
		return mRate > UnityEngine.Random.Range(0, 100);
	}
	
	public static BuffData GenerateBuffForArmor(string buffID, int rate)
	{		
		BuffData data = new BuffData();
		// The id passed in is kept as given, even when the else branch below applies the E0003
		// icons and values.
		data.mId = buffID;
		// Type 2 is the debuff kind and Unit 1 the nearby-sharing kind listed on those properties.
		data.mType = 2;
		data.mInterval = 0;
		data.mUnit = 1;
		data.mRate = rate;
		data.mEffectRange = 0;
		data.mPileTime = 0;
		data.mPileEffect = 0;

		if (buffID == "E0001")
		{
			data.mStaticIcon = "E0001";
			data.mDynamicIcon = "move01";
			data.mValue1 = 0;
			data.mValue2 = 0;
			data.mEffectTime = 7;
		}
		else if (buffID == "E0002")
		{
			data.mStaticIcon = "E0002";
			data.mDynamicIcon = "move02";
			data.mValue1 = 0;
			data.mValue2 = 0;
			data.mEffectTime = 5;
		}
		else
		{
			// Any id other than E0001 and E0002 ends up here, so an unknown id gets the E0003
			// icons, a 0.1 Value1 and a 7 second effect time.
			data.mStaticIcon = "E0003";
			data.mDynamicIcon = "move03";
			data.mValue1 = 0.1f;
			data.mValue2 = 0;
			data.mEffectTime = 7;
		}
		
		return data;
	}
	
	/// <summary>
	/// The buff a picked-up power-up item gives: Heal repairs at once (E0015, Value1 HP, the repair
	/// amount the fake data gives E0015), Regeneration repairs Value2 percent of MaxHp each second
	/// for its effect time (E0016). Both are RepairBuff ids; type 1 marks an item buff. Values
	/// assumed.
	/// </summary>
	public static BuffData GenerateBuffForPowerUpItem(PowerUpEffect effect)
	{
		BuffData data = new BuffData();
		data.mType = 1;
		// With a rate of 100, Evaluate always returns true for these buffs.
		data.mRate = 100;
		// Any effect other than Regeneration yields the E0015 buff.
		if (effect == PowerUpEffect.Regeneration)
		{
			data.mId = "E0016";
			data.mValue2 = 5;
			data.mInterval = 1;
			data.mEffectTime = 10;
		}
		else
		{
			data.mId = "E0015";
			data.mValue1 = 100;
			data.mEffectTime = 1;
		}
		// The icon reuses the id, while the dynamic icon and Unit keep the defaults set by the
		// constructor's Clear.
		data.mStaticIcon = data.mId;
		return data;
	}

	/// <summary>버프를 데이터를 직렬화 한다</summary>
	public static string GetJson(BuffData b)
	{
		// A null buff gives an empty string. A buff with no id reaches JsonWriter with the null
		// that Serialize returns.
		if (b == null) return string.Empty;	
		return JsonWriter.Serialize(b.Serialize());
	}
}
