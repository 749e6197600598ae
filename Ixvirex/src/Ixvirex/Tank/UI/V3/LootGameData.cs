/*
 * Holds one snapshot of the loot game state read from a server dictionary. Every time value
 * arrives as seconds from now and is turned into an absolute DateTime when the object is built.
 * Timestamp records that moment and is the base from which APNow and APFullTime work out
 * action-point recovery. SetSupport, SetDefFriend and RefillAPNow overwrite parts of the snapshot
 * locally, and RefillAPNow also moves the recovery base.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Ixvirex.Tank.UI.V3
{
	public class LootGameData
	{
		public LootGameData(Dictionary<string, object> dic)
		{
			GameID							= Utility.GetStringValue( dic, "game_id", string.Empty);
			// For example, start_time 120 gives two minutes after construction. A missing key
			// gives 0, which means now.
			StartTime						= DateTime.Now.AddSeconds( Utility.GetIntValue( dic, "start_time", 0) );
			EndTime							= DateTime.Now.AddSeconds( Utility.GetIntValue( dic, "end_time", 0) );
			FinalTime						= DateTime.Now.AddSeconds( Utility.GetIntValue( dic, "final_time", 0) );
			NextTime						= DateTime.Now.AddSeconds( Utility.GetIntValue( dic, "next_time", 0) );
			Top10Time						= DateTime.Now.AddSeconds( Utility.GetIntValue( dic, "top10_time", 0) );

			Score							= Utility.GetIntValue( dic, "score", 0);
			// Rank and Percent default to -1 when absent, while Score defaults to 0.
			Rank							= Utility.GetIntValue( dic, "rank", -1);
			Percent							= Utility.GetIntValue( dic, "percent", -1);
			Range							= Utility.GetStringValue( dic, "range", string.Empty);

			// GameAP defaults to 3 when the key is missing.
			GameAP							= Utility.GetIntValue( dic, "game_ap", 3);
			AP								= Utility.GetIntValue( dic, "ap", 0);
			APMax							= Utility.GetIntValue( dic, "ap_max", 0);
			GoldPerAP						= Utility.GetIntValue( dic, "gold_per_ap", 0);
			APRecoverSecondsPerPoint		= Utility.GetIntValue( dic, "aps", 0);
			// Seconds offset that the AP maths subtracts from elapsed time, or adds to the full
			// time.
			APLastUpdate					= Utility.GetIntValue( dic, "ap_last", 0);

			Support							= Utility.GetStringValue( dic, "sup", string.Empty);
			SupportImg						= Utility.GetStringValue( dic, "sup_id", string.Empty);

			List<object> def_list			= Utility.GetListValue( dic, "def_friend_name", null);
			// Without a "def_friend_name" list, both tag and name are empty. With a list, a
			// missing tag entry gives null, which DefenceFriendNameWithTag treats like empty.
			DefenceFriendTag				= (def_list == null) ? string.Empty : Utility.GetStringValue(def_list, 0, null);
			DefenceFriendName				= (def_list == null) ? string.Empty : Utility.GetStringValue(def_list, 1, string.Empty);
			DefenceFriendDriver				= Utility.GetStringValue(dic, "def_friend_driver", string.Empty);
			DefenceFriendTank				= Utility.GetStringValue(dic, "def_friend_tank", string.Empty);
			DefenceFriendTime				= DateTime.Now.AddSeconds( Utility.GetIntValue( dic, "def_friend_time", 0) );
			// Reference moment for APNow and APFullTime.
			Timestamp						= DateTime.Now;
		}

		public string	GameID { get; private set; }

		public DateTime	StartTime { get; private set; }
		public DateTime	EndTime { get; private set; }
		public DateTime	FinalTime { get; private set; }
		public DateTime	NextTime { get; private set; }
		public DateTime	Top10Time { get; private set; }
		
		public int		Score { get; private set; }
		public int		Rank { get; private set; }
		public int		Percent { get; private set; }
		public string	Range { get; private set; }
		
		public int		GameAP { get; private set; }
		public int		AP { get; private set; }
		public int		APMax { get; private set; }
		public int		GoldPerAP { get; private set; }
		public int		APRecoverSecondsPerPoint { get; private set; }
		public int		APLastUpdate { get; private set; }
		public DateTime	APFullTime
		{
			get
			{
				// Adds the time needed for the missing points, plus the offset, to Timestamp. For
				// example, APMax 10, AP 7, 600 seconds per point and offset 120 give 3*600+120 =
				// 1920 seconds after Timestamp.
				return (Timestamp.AddSeconds((APMax - AP) * APRecoverSecondsPerPoint + APLastUpdate));
			}
		}
		public int		APNow
		{
			get
			{
				// Takes the seconds elapsed since Timestamp, minus APLastUpdate, integer-divided
				// by the recovery rate, adds stored AP and caps the sum at APMax. For example,
				// 1500 elapsed, offset 120 and rate 600 give 1380/600 = 2 points, so AP 7 becomes
				// 9.
				double diff	= (DateTime.Now - Timestamp).TotalSeconds;
				double speed = diff - APLastUpdate;
				// 還需要計算幾體力
				int nowUpdate	= (int)speed / APRecoverSecondsPerPoint;
				// 目前原有的體力加上可回復的體力
				int sum			= nowUpdate + AP;
				
				return Mathf.Min(APMax, sum);
			}
		}

		public string	Support { get; private set; }
		public string	SupportImg { get; private set; }
		
		public string			DefenceFriendTag { get; private set; }
		public string			DefenceFriendName { get; private set; }	// "0"-> none
		public string			DefenceFriendDriver { get; private set; }
		public string			DefenceFriendTank { get; private set; }
		public DateTime			DefenceFriendTime { get; private set; }

		public string			DefenceFriendNameWithTag
		{
			get
			{
				if (string.IsNullOrEmpty(DefenceFriendTag))
					return DefenceFriendName;
				// For example, tag "X1" and name "Pilot" give "[X1]Pilot".
				return string.Format("[{0}]{1}", DefenceFriendTag, DefenceFriendName);
			}
		}

		public bool				HaveDefenceFriendNow
		{
			get
			{
				// True only while the name is set, is not "0", and the defense period has not yet
				// ended.
				return !string.IsNullOrEmpty(DefenceFriendName) && DefenceFriendName != "0" && DefenceFriendTime > DateTime.Now;
			}
		}

		public DateTime							Timestamp { get; private set; }		// for re-compute AP immediately

		public void SetSupport(string supportId, string supportImg)
		{
			Support								= supportId;
			SupportImg							= supportImg;
		}

		public void SetDefFriend( string tag, string name, string friendTank, string friendDriver, int duration)
		{
			DefenceFriendTag						= tag;
			DefenceFriendName						= name;
			DefenceFriendTank					= friendTank;
			DefenceFriendDriver					= friendDriver;

			// The duration is in seconds from now.
			DefenceFriendTime					= DateTime.Now.AddSeconds(duration);
		}

		/// <summary>
		/// Stores the new AP, zeroes the offset and restarts the base at now. APNow then returns
		/// currentAP until one full recovery interval passes.
		/// </summary>
		public void RefillAPNow( int currentAP)
		{
			AP									= currentAP;
			APLastUpdate						= 0;
			Timestamp							= DateTime.Now;
		}
	}
}
