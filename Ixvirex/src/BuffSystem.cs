/*
 * Keeps one tank's timed buffs and applies their stat changes. Buffs arrive over RPC or through
 * AddBuff. Each buff attaches up to two Offers to a TargetValue, found in mTargets by OfferType. A
 * target's value is its original passed through its offers, with additive offers before
 * multiplicative ones. Each frame, Update ticks every buff while the game is running and the tank
 * is alive. A buff whose next effect is due re-enables its offers and recomputes its targets. An
 * expired buff detaches its offers, loses its effect and icon, and is dropped. Awake must build
 * the targets before OnEnable sets their originals. The #define keeps the Conditional effect and
 * icon calls compiled in this file.
 */
#define SUPPORT_BUFF_EFFECT
using Ixvirex;
using System;
using System.Collections.Generic;
using System.IO;

public class BuffSystem : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Values match the integers in a BuffElement's Offer1/Offer2, which the Buff constructor
	/// casts; 0 means that slot has no offer.
	/// </summary>
	public enum OfferType
	{
		None = 0,
		ArmorFromConstant = 1,
		ArmorFromMaxArmor = 2,
		ArmorFromArmor = 3,
		MaxArmor = 4,
		Power = 5,
		Reload = 6,
		Speed = 7,
		TurretTurn = 8,
		HullTurn = 9,
		Gun2Power = 10,
		Gun2Reload = 11,
		Gun2Amount = 12,
		Hurt = 13,
		Control = 14,
		Vision = 15,
		AimDisappear = 16,
		AtkHurt = 17,
		VisionMap = 18,
		Gun2MaxAmount = 19,
		ItemTime = 20,
		GunHurted = 21,
		AtkRepairArmor = 22,
		StdRepairArmor = 23,
		EndExp = 24,
		EndCoin = 25,
		AtkGun2Amount = 26,
		AtkGun2Reload = 27,
		EatKillScore = 28,
		AtkCantEat = 29,
		EatKillMoney = 30,
		ControlTime = 31,
	}
	/// <summary>
	/// TypeFlag (4) is the bit set in Multiply (5) and Divide (6) but not in Plus or Minus.
	/// OfferSortor uses it to put additive offers first.
	/// </summary>
	public enum OfferOperator
	{
		None = 0,
		Plus = 1,
		Minus = 2,
		Multiply = 5,
		Divide = 6,
		TypeFlag = 4,
	}
	public class Buff
	{
		private BuffElement mElement;
		private double mEndTime;
		private double mNextEffectTime;
		private TargetValue mValue1;
		private TargetValue mValue2;
		private Offer mOffer1;
		private Offer mOffer2;
		public double RemainTime
		{
			get
			{
				return this.mEndTime - UnityEngine.Network.time;
			}
		}
		public double EndTime
		{
			get
			{
				return this.mEndTime;
			}
		}
		public double NextEffectRemainTime
		{
			get
			{
				return this.mNextEffectTime - UnityEngine.Network.time;
			}
		}
		public BuffElement Element
		{
			get
			{
				return this.mElement;
			}
		}
		public bool Removable
		{
			get
			{
				// RemoveAllBuff skips buffs whose element EffectTime is below -1.
				return this.mElement.EffectTime >= -1;
			}
		}
		/// <summary>
		/// Offers are attached to their targets here, but nothing is recomputed until Effect runs.
		/// The offer type must be one registered in mTargets by Awake, otherwise the dictionary
		/// indexer throws KeyNotFoundException.
		/// </summary>
		public Buff(BuffSystem sys, BuffElement element, double next_time, double end_time)
		{
			this.mElement = element;
			this.mNextEffectTime = next_time;
			this.mEndTime = end_time;
			if (this.mElement.Offer1 != 0)
			{
				this.mOffer1 = new Offer((OfferType)this.mElement.Offer1, (OfferOperator)this.mElement.OfferMath1, this.mElement.OfferValue1);
				this.mValue1 = sys.mTargets[this.mOffer1.Type];
				this.mValue1.AddOffer(this.mOffer1);
			}
			if (this.mElement.Offer2 != 0)
			{
				this.mOffer2 = new Offer((OfferType)this.mElement.Offer2, (OfferOperator)this.mElement.OfferMath2, this.mElement.OfferValue2);
				this.mValue2 = sys.mTargets[this.mOffer2.Type];
				this.mValue2.AddOffer(this.mOffer2);
			}
		}
		/// <summary>
		/// Recomputes both targets. When both offers share one target, such as armor, the second
		/// call finds the offers already disabled by ArmorValue, so nothing is added twice.
		/// </summary>
		public void Effect()
		{
			if (this.mValue1 != null)
			{
				this.mValue1.UpdateValue();
			}
			if (this.mValue2 != null)
			{
				this.mValue2.UpdateValue();
			}
		}
		/// <summary>
		/// Returns -1 once expired, after detaching the offers. Returns 1 when an effect is due,
		/// after re-enabling the offers and scheduling the next one. Returns 0 otherwise.
		/// </summary>
		public int Update()
		{
			double time = UnityEngine.Network.time;
			if (time >= this.mEndTime)
			{
				this.RemoveOffers();
				return -1;
			}
			if (time >= this.mNextEffectTime)
			{
				if (this.mOffer1 != null)
				{
					this.mOffer1.Enabled = true;
				}
				if (this.mOffer2 != null)
				{
					this.mOffer2.Enabled = true;
				}
				// With Interval 2 at time 10, the next effect is at 12. An Interval of 0 or less
				// makes the effect a one-shot.
				this.mNextEffectTime = ((this.mElement.Interval > 0) ? (time + (double)this.mElement.Interval) : double.MaxValue);
				return 1;
			}
			return 0;
		}
		/// <summary>
		/// Times are sent as seconds remaining rather than absolute time. AddBuff turns them back
		/// into absolute time on the receiver.
		/// </summary>
		public Dictionary<string, object> ToJson()
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary["id"] = this.mElement.Id;
			dictionary["next_time"] = this.NextEffectRemainTime;
			dictionary["end_time"] = this.RemainTime;
			return dictionary;
		}
		/// <summary>
		/// Only the base TargetValue and BoolValue recompute on removal. ArmorValue and HurtValue
		/// keep their last result.
		/// </summary>
		internal void RemoveOffers()
		{
			if (this.mValue1 != null && this.mOffer1 != null)
			{
				this.mValue1.RemoveOffer(this.mOffer1);
			}
			if (this.mValue2 != null && this.mOffer2 != null)
			{
				this.mValue2.RemoveOffer(this.mOffer2);
			}
		}
	}
	public class Offer
	{
		private OfferType mType;
		private OfferOperator mOperator;
		private float mValue;
		private int mPileCount;
		private bool mEnabled;
		public OfferType Type
		{
			get
			{
				return this.mType;
			}
		}
		public OfferOperator Operator
		{
			get
			{
				return this.mOperator;
			}
		}
		public bool Enabled
		{
			get
			{
				return this.mEnabled;
			}
			set
			{
				this.mEnabled = value;
			}
		}
		public Offer(OfferType type, OfferOperator op, float value)
		{
			this.mType = type;
			this.mOperator = op;
			this.mValue = value;
			this.mEnabled = true;
			this.mPileCount = 0;
		}
		/// <summary>
		/// A disabled offer, or an operator of None or TypeFlag, returns the input unchanged.
		/// </summary>
		public float GetValue(float input)
		{
			if (this.mEnabled)
			{
				int pile = this.mPileCount;
				// The do-while applies the operator mPileCount + 1 times. Only the constructor
				// sets mPileCount, to 0, so the operator is applied once.
				do
				{
					switch (this.mOperator)
					{
					case OfferOperator.Plus:
						input += this.mValue;
						break;
					case OfferOperator.Minus:
						input -= this.mValue;
						break;
					case OfferOperator.Multiply:
						input *= this.mValue;
						break;
					case OfferOperator.Divide:
						input /= this.mValue;
						break;
					}
				}
				while (pile-- > 0);
			}
			return input;
		}
	}
	/// <summary>
	/// Holds a base value and a sorted list of offers. Value is the cached result of the last
	/// UpdateValue.
	/// </summary>
	public class TargetValue
	{
		protected List<Offer> mOfferList;
		protected float mOriginal;
		protected float mCached;
		protected float mFinal;
		public float Value
		{
			get
			{
				return this.mFinal;
			}
		}
		public TargetValue()
		{
			this.mOriginal = 0f;
			this.mCached = 0f;
			this.mFinal = this.mOriginal;
			this.mOfferList = new List<Offer>();
		}
		public virtual void SetOriginal(float value)
		{
			this.mOriginal = value;
			this.UpdateValue();
		}
		/// <summary>
		/// Adding an offer does not recompute, so Value changes only on the next UpdateValue,
		/// normally from Buff.Effect.
		/// </summary>
		public virtual void AddOffer(Offer offer)
		{
			this.mOfferList.Add(offer);
			this.mOfferList.Sort(new Comparison<Offer>(TargetValue.OfferSortor));
		}
		public virtual void RemoveOffer(Offer offer)
		{
			this.mOfferList.Remove(offer);
			this.mOfferList.Sort(new Comparison<Offer>(TargetValue.OfferSortor));
			this.UpdateValue();
		}
		public virtual void RemoveAllOffer()
		{
			this.mOfferList.Clear();
			this.UpdateValue();
		}
		/// <summary>
		/// With original 100, offers Plus 20 and Multiply 1.5, the result is (100 + 20) * 1.5 =
		/// 180.
		/// </summary>
		public virtual void UpdateValue()
		{
			this.mCached = this.mOriginal;
			for (int i = 0; i < this.mOfferList.Count; i++)
			{
				this.mCached = this.mOfferList[i].GetValue(this.mCached);
			}
			this.mFinal = this.mCached;
			// mCached ends as the difference from the original, for example 80 in the case above.
			this.mCached = this.mFinal - this.mOriginal;
		}
		/// <summary>
		/// Compares only the TypeFlag bit. Plus or Minus sort before Multiply or Divide, and offers
		/// in the same group compare equal. List.Sort is not stable, so their order within a group
		/// may change.
		/// </summary>
		protected static int OfferSortor(Offer x, Offer y)
		{
			OfferOperator offerOperator = x.Operator & OfferOperator.TypeFlag;
			OfferOperator offerOperator2 = y.Operator & OfferOperator.TypeFlag;
			OfferOperator offerOperator3 = offerOperator ^ offerOperator2;
			if (offerOperator3 != OfferOperator.None)
			{
				if (offerOperator > offerOperator2)
				{
					return 1;
				}
				return -1;
			}
			else
			{
				return 0;
			}
		}
	}
	/// <summary>
	/// Treats offers as one-time HP changes to the tank, not as a lasting value. SetTank must run
	/// before UpdateValue.
	/// </summary>
	public class ArmorValue : TargetValue
	{
		private Tank mTank;
		public void SetTank(Tank tank)
		{
			this.mTank = tank;
		}
        /// <summary>
        /// Removing an armor offer does not recompute, so HP already granted stays.
        /// </summary>
        public override void RemoveOffer(Offer offer)
        {
            this.mOfferList.Remove(offer);
            this.mOfferList.Sort(new Comparison<Offer>(TargetValue.OfferSortor));
        }
		/// <summary>
		/// Each enabled offer adds its result to the tank's HP once. For example, ArmorFromMaxArmor
		/// with Multiply 0.1 and MaxHp 1000 adds 100.
		/// </summary>
		public override void UpdateValue()
		{
			this.mCached = 0f;
			for (int i =0; i < this.mOfferList.Count; i++)
			{
				Offer offer = this.mOfferList[i];
				if (offer.Enabled)
				{
					switch (offer.Type)
					{
					case BuffSystem.OfferType.ArmorFromMaxArmor:
						this.mCached += offer.GetValue((float)this.mTank.MaxHp);
						break;
					case BuffSystem.OfferType.ArmorFromConstant:
						this.mCached += offer.GetValue(0f);
						break;
					case BuffSystem.OfferType.ArmorFromArmor:
						this.mCached += offer.GetValue((float)this.mTank.HP);
						break;
					case BuffSystem.OfferType.StdRepairArmor:
						// StdRepairArmor only applies while the tank is standing still. Its offer
						// is still disabled below, so a moving tank misses that tick.
						if (!this.mTank.MoveBehaviour.Moving)
						{
							this.mCached += offer.GetValue(0f);
						}
						break;
					}
					// The offer is disabled after it is applied, so repeated UpdateValue calls add
					// nothing until Buff.Update re-enables it at the next effect time.
					offer.Enabled = false;
				}
			}
			int num = this.mTank.HP + (int)this.mCached;
			// HP never drops below 1 here, even if the offers add up to a negative total.
			this.mTank.HP = UnityEngine.Mathf.Max(1, num);
			if (MainGame.RefTank == this.mTank)
			{
				this.mTank.UpdateHpState();
			}
		}
	}
	/// <summary>
	/// IsEnabled is true while any offer is attached. Adding an offer does not update it until
	/// UpdateValue or RemoveOffer runs.
	/// </summary>
	public class BoolValue : TargetValue
	{
		public bool IsEnabled { get; private set; }
		public override void AddOffer(Offer offer)
		{
			this.mOfferList.Add(offer);
		}
		public override void RemoveOffer(Offer offer)
		{
			this.mOfferList.Remove(offer);
			this.UpdateValue();
		}
		public override void UpdateValue()
		{
			this.IsEnabled = (this.mOfferList.Count > 0);
		}
	}
	public class HurtValue : TargetValue
	{
		public HurtValue()
		{
		}
		public override void AddOffer(Offer offer)
		{
			this.mOfferList.Add(offer);
			this.mOfferList.Sort(new Comparison<Offer>(TargetValue.OfferSortor));
		}
		/// <summary>
		/// Unlike the base class, removing an offer does not recompute, so Value keeps its last
		/// result until UpdateValue runs again.
		/// </summary>
		public override void RemoveOffer(Offer offer)
		{
			this.mOfferList.Remove(offer);
			this.mOfferList.Sort(new Comparison<Offer>(TargetValue.OfferSortor));
		}
	}
	public class DrainValue : HurtValue
	{
		public DrainValue()
		{
		}
		public override void UpdateValue()
		{
			if (this.mOfferList.Count > 0)
			{
				base.UpdateValue();
				return;
			}
			// With no offers, Value becomes 0 rather than the original.
			this.mFinal = 0f;
		}
	}
	private const string SUPPORT_BUFF_EFFECT = "SUPPORT_BUFF_EFFECT";
	/// <summary>
	/// Active buffs keyed by element id. A second AddBuff with an id already present is ignored.
	/// </summary>
	private readonly Dictionary<string, Buff> mBuffs = new Dictionary<string, Buff>();
	private Tank mTank;
	private TankInfo3 mTankInfo;
	private UnityEngine.NetworkView mNetworkView;
	/// <summary>
	/// Several armor offer types share the single mArmor. mCantEat is not registered, so no buff
	/// can reach it through this map.
	/// </summary>
	private readonly Dictionary<OfferType, TargetValue> mTargets = new Dictionary<OfferType, TargetValue>();
	/// <summary>
	/// Keys of expired buffs collected during Update's loop, because removing entries while
	/// enumerating a Dictionary throws InvalidOperationException.
	/// </summary>
	private readonly List<string> mRemoveBuff = new List<string>();
	private BuffSystem.ArmorValue mArmor;
	private BuffSystem.TargetValue mMaxArmor;
	private BuffSystem.TargetValue mPower;
	private BuffSystem.TargetValue mReload;
	private BuffSystem.TargetValue mSpeed;
	private BuffSystem.TargetValue mTurretTurn;
	private BuffSystem.TargetValue mHullTurn;
	private BuffSystem.TargetValue mGun2Power;
	private BuffSystem.TargetValue mGun2Reload;
	private BuffSystem.DrainValue mDrainArmor;
	private BuffSystem.HurtValue mMainGunAtkHurt;
	private BuffSystem.HurtValue mAtkRepairArmor;
	private BuffSystem.HurtValue mMainGunHurt;
	private BuffSystem.HurtValue mHurt;
	private BuffSystem.HurtValue mMainAtkGun2Amount;
	private BuffSystem.HurtValue mItemTime;
	private BuffSystem.HurtValue mEatKillScore;
	private BuffSystem.HurtValue mEatKillMoney;
	private BuffSystem.TargetValue mMainAtkGun2Reload;
	private BuffSystem.TargetValue mAimDisappear;
	private BuffSystem.TargetValue mVision;
	private BuffSystem.TargetValue mControl;
	private BuffSystem.TargetValue mVisionMap;
	private BuffSystem.TargetValue mAtkCantEat;
	private BuffSystem.TargetValue mControlTime;
	private BuffSystem.TargetValue mCantEat;
	[UnityEngine.RPC]
	private void S2C_AddBuff(byte[] raw, UnityEngine.NetworkMessageInfo info)
	{
		// The age of the message in network time. For example, sent at 100.0 and received at 100.2
		// gives a delay of 0.2, so times are measured from 100.0.
		double delay = UnityEngine.Network.time - info.timestamp;
		List<object> list = Utility.ToList(new MemoryStream(raw));
		if (list != null)
		{
			for (int i = 0; i < list.Count; i++)
			{
				Dictionary<string, object> dictionaryValue;
				// The payload is a list of buff dictionaries. Elements that are not dictionaries
				// are skipped.
				if ((dictionaryValue = Utility.GetDictionaryValue<object>(list, i, null)) != null)
				{
					this.AddBuff(dictionaryValue, delay);
				}
			}
		}
	}
	[UnityEngine.RPC]
	private void S2C_RemoveBuff(byte[] raw, UnityEngine.NetworkMessageInfo info)
	{
		List<object> list = Utility.ToList(new MemoryStream(raw));
		if (list != null)
		{
			for (int i = 0; i < list.Count; i++)
			{
				Dictionary<string, object> dictionaryValue;
				if ((dictionaryValue = Utility.GetDictionaryValue<object>(list, i, null)) != null)
				{
					// Entries without an id are ignored.
					string stringValue = Utility.GetStringValue<string, object>(dictionaryValue, "id", string.Empty);
					if (!string.IsNullOrEmpty(stringValue))
					{
						this.RemoveBuff(stringValue);
					}
				}
			}
		}
	}
	public int Count
	{
		get
		{
			return this.mBuffs.Count;
		}
	}
	/// <summary>
	/// Reads the tank's HP directly; mArmor holds no value of its own.
	/// </summary>
	public int Armor
	{
		get
		{
			return this.mTank.HP;
		}
	}
	public int MaxArmor
	{
		get
		{
			return (int)this.mMaxArmor.Value;
		}
	}
	public float Power
	{
		get
		{
			return this.mPower.Value;
		}
	}
	public float Reload
	{
		get
		{
			return this.mReload.Value;
		}
	}
	public float Speed
	{
		get
		{
			return this.mSpeed.Value;
		}
	}
	public float TurretTurn
	{
		get
		{
			return this.mTurretTurn.Value;
		}
	}
	public float HullTurn
	{
		get
		{
			return this.mHullTurn.Value;
		}
	}
	public BuffSystem.TargetValue Gun2Power
	{
		get
		{
			return this.mGun2Power;
		}
	}
	public BuffSystem.TargetValue Gun2Reload
	{
		get
		{
			return this.mGun2Reload;
		}
	}
	public BuffSystem.TargetValue CantEat
	{
		get
		{
			return this.mCantEat;
		}
	}
	public BuffSystem.HurtValue DrainArmor
	{
		get
		{
			return this.mDrainArmor;
		}
	}
	public BuffSystem.HurtValue MainGunAtkHurt
	{
		get
		{
			return this.mMainGunAtkHurt;
		}
	}
	public BuffSystem.HurtValue AtkRepairArmor
	{
		get
		{
			return this.mAtkRepairArmor;
		}
	}
	public BuffSystem.HurtValue MainGunHurt
	{
		get
		{
			return this.mMainGunHurt;
		}
	}
	public BuffSystem.HurtValue Hurt
	{
		get
		{
			return this.mHurt;
		}
	}
	public BuffSystem.HurtValue MainAtkGun2Amount
	{
		get
		{
			return this.mMainAtkGun2Amount;
		}
	}
	public BuffSystem.HurtValue EatKillScore
	{
		get
		{
			return this.mEatKillScore;
		}
	}
	public BuffSystem.HurtValue EatKillMoney
	{
		get
		{
			return this.mEatKillMoney;
		}
	}
	public bool AimDisappear
	{
		get
		{
			// Targets with an original of 0 read as switches: any positive result, such as from a
			// Plus 1 offer, turns the flag on.
			return this.mAimDisappear.Value > 0f;
		}
	}
	public bool Vision
	{
		get
		{
			return this.mVision.Value > 0f;
		}
	}
	public bool Control
	{
		get
		{
			return this.mControl.Value > 0f;
		}
	}
	public bool VisionMap
	{
		get
		{
			return this.mVisionMap.Value > 0f;
		}
	}
	public bool AtkCantEat
	{
		get
		{
			return this.mAtkCantEat.Value > 0f;
		}
	}
	public bool MainAtkGun2Reload
	{
		get
		{
			return this.mMainAtkGun2Reload.Value > 0f;
		}
	}

	private TankEffectMgr mTankEffectMgr;
	/// <summary>
	/// Looks up the component on first use and caches it for later calls.
	/// </summary>
	private TankEffectMgr TankEffectMgr{
		get {
			if (this.mTankEffectMgr == null) {
				this.mTankEffectMgr = GetComponent<TankEffectMgr>();
			}
			return this.mTankEffectMgr;
		}
	}
	
	/// <summary>
	/// Creates every target before OnEnable, which needs them to set the originals.
	/// </summary>
	private void Awake()
	{
		this.mArmor = new ArmorValue();
		this.mMaxArmor = new TargetValue();
		this.mPower = new TargetValue();
		this.mReload = new TargetValue();
		this.mSpeed = new TargetValue();
		this.mTurretTurn = new TargetValue();
		this.mHullTurn = new TargetValue();
		this.mGun2Power = new TargetValue();
		this.mGun2Reload = new TargetValue();
		this.mAimDisappear = new TargetValue();
		this.mVision = new TargetValue();
		this.mControl = new TargetValue();
		this.mVisionMap = new TargetValue();
		this.mAtkCantEat = new TargetValue();
        this.mControlTime = new TargetValue();
		this.mCantEat = new TargetValue ();
		this.mDrainArmor = new DrainValue();
		this.mMainGunAtkHurt = new HurtValue();
		this.mHurt = new HurtValue();
		this.mMainGunHurt = new HurtValue();
		this.mAtkRepairArmor = new HurtValue();
		this.mMainAtkGun2Amount = new HurtValue();
		this.mItemTime = new HurtValue();
		this.mEatKillMoney = new HurtValue();
		this.mEatKillScore = new HurtValue();
		this.mMainAtkGun2Reload = new TargetValue();
		this.mTargets[OfferType.ArmorFromArmor] = this.mArmor;
		this.mTargets[OfferType.ArmorFromConstant] = this.mArmor;
		this.mTargets[OfferType.ArmorFromMaxArmor] = this.mArmor;
		this.mTargets[OfferType.MaxArmor] = this.mMaxArmor;
		this.mTargets[OfferType.Power] = this.mPower;
		this.mTargets[OfferType.Reload] = this.mReload;
		this.mTargets[OfferType.Speed] = this.mSpeed;
		this.mTargets[OfferType.TurretTurn] = this.mTurretTurn;
		this.mTargets[OfferType.HullTurn] = this.mHullTurn;
		this.mTargets[OfferType.Gun2Power] = this.mGun2Power;
		this.mTargets[OfferType.Gun2Reload] = this.mGun2Reload;
		this.mTargets[OfferType.StdRepairArmor] = this.mArmor;
		this.mTargets[OfferType.AimDisappear] = this.mAimDisappear;
		this.mTargets[OfferType.Vision] = this.mVision;
		this.mTargets[OfferType.VisionMap] = this.mVisionMap;
		this.mTargets[OfferType.Control] = this.mControl;
		this.mTargets[OfferType.ControlTime] = this.mControlTime;
		this.mTargets[OfferType.AtkCantEat] = this.mAtkCantEat;
		this.mTargets[OfferType.Hurt] = this.mHurt;
		this.mTargets[OfferType.AtkHurt] = this.mMainGunAtkHurt;
		this.mTargets[OfferType.GunHurted] = this.mMainGunHurt;
		this.mTargets[OfferType.AtkGun2Amount] = this.mMainAtkGun2Amount;
		this.mTargets[OfferType.AtkGun2Reload] = this.mMainAtkGun2Reload;
		this.mTargets[OfferType.AtkRepairArmor] = this.mAtkRepairArmor;
		this.mTargets[OfferType.ItemTime] = this.mItemTime;
		this.mTargets[OfferType.EatKillMoney] = this.mEatKillMoney;
		this.mTargets[OfferType.EatKillScore] = this.mEatKillScore;
	}
	private void OnEnable()
	{
		// Assigning enabled inside the condition disables this component when there is no Tank, so
		// Update never runs for it.
		if (this.enabled = ((this.mTank = base.GetComponent<Tank>()) != null))
		{
			this.mTankInfo = this.mTank.TankInfo;
			this.mNetworkView = base.networkView;
			this.mArmor.SetTank(this.mTank);
			this.mMaxArmor.SetOriginal((float)this.mTankInfo.Armor);
			this.mPower.SetOriginal(this.mTankInfo.Power);
			this.mReload.SetOriginal(this.mTankInfo.Reload);
			this.mSpeed.SetOriginal(this.mTankInfo.Speed);
			this.mTurretTurn.SetOriginal(this.mTankInfo.TurretTurn);
			this.mHullTurn.SetOriginal(this.mTankInfo.HullTurn);
			this.mDrainArmor.SetOriginal(0f);
			this.mMainGunAtkHurt.SetOriginal(0f);
			this.mAtkRepairArmor.SetOriginal(0f);
			// Starts at 1, unlike the other hurt values, which start at 0.
			this.mMainGunHurt.SetOriginal(1f);
			this.mHurt.SetOriginal(0f);
			this.mMainAtkGun2Amount.SetOriginal(0f);
			this.mAimDisappear.SetOriginal(0f);
			this.mVision.SetOriginal(0f);
			this.mVisionMap.SetOriginal(0f);
			this.mControl.SetOriginal(0f);
			this.mAtkCantEat.SetOriginal(0f);
			this.mItemTime.SetOriginal(0f);
			this.mEatKillMoney.SetOriginal(0f);
			this.mEatKillScore.SetOriginal(0f);
            this.mControlTime.SetOriginal(0f);
			this.mCantEat.SetOriginal(0f);
		}
	}
	private void Update()
	{
		// Nothing ticks while the game is not started or the tank is dead. Network time keeps
		// running, so a buff that ends meanwhile is removed on the next tick after that.
		if (MainGame.GameStarted && this.mTank.IsAlive && this.mBuffs.Count > 0)
		{
			foreach (KeyValuePair<string, Buff> current in this.mBuffs)
			{
				switch (current.Value.Update())
				{
				case 1:
					current.Value.Effect();
					break;
				// Buff.Update has already detached the offers; only the effect and dictionary
				// entry remain to clear.
				case -1:
					this.mRemoveBuff.Add(current.Key);
					break;
				}
			}
			if (this.mRemoveBuff.Count > 0)
			{
				foreach (string current2 in this.mRemoveBuff)
				{
					this.CancelEffect(current2);
					this.mBuffs.Remove(current2);
				}
				this.mRemoveBuff.Clear();
			}
		}
	}
	public void AddBuff(Dictionary<string, object> dict, double delay)
	{
		Buff buff;
		BuffElement buffElement;
		// Times are measured from when the message was sent, not when it arrived.
		double time = UnityEngine.Network.time - delay;
		string stringValue = Utility.GetStringValue<string, object>(dict, "id", string.Empty);
		// A missing next_time or end_time yields negative infinity. Such a buff counts as expired
		// at once, so the Update check below drops it.
		double nextTime = time + Utility.GetDoubleValue<string, object>(dict, "next_time", double.NegativeInfinity);
		double endTime = time + Utility.GetDoubleValue<string, object>(dict, "end_time", double.NegativeInfinity);
		// Unknown ids and ids already active are ignored, as is any ActionMoment other than 2.
		if (!this.mBuffs.TryGetValue(stringValue, out buff) && GameDataDownloader.BuffData.TryGetValue(stringValue, out buffElement))
		{
			switch (buffElement.ActionMoment)
			{
			case 2:
				if (MainGame.IsOwnTank(this.mTank))
				{
                    MonoSingleton<U_BattleMsgManager>.Instance.AddBuffMsg(stringValue);
				}
				buff = new Buff(this, buffElement, nextTime, endTime);
				this.ApplyEffect(buffElement, buff);
				// The effect runs once on arrival, whatever next_time says.
				buff.Effect();
				// Update then reschedules the next effect or, if the buff has already ended,
				// detaches its offers; only a buff still running is stored.
				if (buff.Update() >= 0)
				{
					this.mBuffs[buffElement.Id] = buff;
				}
				break;
			default:
				return;
			}
		}
	}
	/// <summary>
	/// Safe to call with an unknown id: only the dictionary removal runs.
	/// </summary>
	private void RemoveBuff(string id)
	{
		Buff buff;
		if (this.mBuffs.TryGetValue(id, out buff))
		{
			this.CancelEffect(id);
			buff.RemoveOffers();
		}
		this.mBuffs.Remove(id);
	}
	public void RemoveAllBuff()
	{
		// Collected into a separate list first, because mBuffs cannot be changed while it is
		// enumerated.
		List<Buff> list = new List<Buff>();
		foreach (Buff value in this.mBuffs.Values)
		{
			if (value.Removable)
			{
				list.Add(value);
			}
		}
		foreach (Buff current in list)
		{
			this.CancelEffect(current.Element.Id);
			this.mBuffs.Remove(current.Element.Id);
			current.RemoveOffers();
		}
		// Offers on mCantEat, added through the CantEat property, are all cleared regardless of
		// Removable.
		this.mCantEat.RemoveAllOffer();
	}
	/// <summary>
	/// Produces the list format S2C_AddBuff reads, with times relative to now.
	/// </summary>
	public byte[] ToJson()
	{
		List<object> list = new List<object>();
		foreach (Buff value in this.mBuffs.Values)
		{
			list.Add(value.ToJson());
		}
		return Utility.ToJson(list);
	}

    /// <summary>
    /// Calls to this and the other Conditional methods stay in this file only because of the
    /// #define at its top.
    /// </summary>
    [System.Diagnostics.Conditional("SUPPORT_BUFF_EFFECT")]
	private void ApplyEffect(BuffElement element, Buff buff)
	{
		this.ApplyBuffEffect(element.EffectID, element.Sound);
		// A buff whose end time is double.MaxValue shows the element's EffectTime on its icon
		// instead of a remaining time.
		double effectTime = (buff.EndTime == double.MaxValue) ? element.EffectTime : buff.RemainTime;
		this.ApplyBuffIcon(element.Id, buff.RemainTime, effectTime);
	}

    [System.Diagnostics.Conditional("SUPPORT_BUFF_EFFECT")]
	private void CancelEffect(string buffID)
	{
		BuffElement bufElement;
		// The effect is stopped only for a known element with an EffectID, but the icon is closed
		// in every case.
		if (GameDataDownloader.BuffData.TryGetValue(buffID, out bufElement) && !string.IsNullOrEmpty(bufElement.EffectID))
		{
			this.StopBuffEffect(bufElement.EffectID);
		}
		this.CloseBuffIcon(buffID);
	}

    [System.Diagnostics.Conditional("SUPPORT_BUFF_EFFECT")]
	private void ApplyBuffEffect(string effectID, string sound)
	{
		if (!string.IsNullOrEmpty(sound))
		{
			// Plays the sound named by the element with "_3d" appended, at the tank's position.
			SoundMgr.SimplePlaySfx3D(string.Format("{0}_3d", sound), this.mTank.Trans.position, 0f, 0f);
		}
		if (!string.IsNullOrEmpty(effectID)){
			TankEffectMgr.PlayEffect(effectID);
		}
	}

    [System.Diagnostics.Conditional("SUPPORT_BUFF_EFFECT")]
	private void StopBuffEffect(string effectID)
	{
		TankEffectMgr.StopEffect(effectID);
	}

    [System.Diagnostics.Conditional("SUPPORT_BUFF_EFFECT")]
	private void ApplyBuffIcon(string buffId, double remainTime, double effectTime)
	{
		// Icons are shown only for the player's own tank.
		if (MainGame.IsOwnTank(this.mTank))
		{
			UGUISingleton<U_BuffIconMgr>.Instance.AddBuff(buffId, (float)remainTime, (float)effectTime);
		}
	}

    [System.Diagnostics.Conditional("SUPPORT_BUFF_EFFECT")]
	private void CloseBuffIcon(string buffId)
	{
		if (MainGame.IsOwnTank(this.mTank))
		{
			UGUISingleton<U_BuffIconMgr>.Instance.CloseBuffID(buffId);
		}
	}
}
