/*
 * Describes one friend entry from a server dictionary: identity, score, gold income, per-key
 * effect values and a cooldown end time. The static comparers order friends for the attack list or
 * the defense list. SetCountDown resets the cooldown after a later server reply.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Ixvirex.Tank.UI.V3
{
	public class LootGameFriend
	{
		public LootGameFriend(Dictionary<string, object> dic)
		{
			MUID							= Utility.GetStringValue( dic, "muid", string.Empty);
			List<object> tagName			= Utility.GetListValue( dic, "name", null);
			Tag								= Utility.GetStringValue( tagName, 0, null);
			Name							= Utility.GetStringValue( tagName, 1, string.Empty);
			DriverImageId					= Utility.GetStringValue( dic, "driver_id", string.Empty);
			Score							= Utility.GetIntValue( dic, "score", 0);
			// Without a "cd" key the cooldown is default(DateTime), DateTime.MinValue, so
			// InCoolDown is false.
			CoolDown						= dic.ContainsKey("cd") ? DateTime.Now.AddSeconds( Utility.GetIntValue( dic, "cd", 0) ) : default(DateTime);
			Gold							= Utility.GetIntValue( dic, "gold", 0);

			Effect							= new Dictionary<string, int>();
			Dictionary<string, object> effectDic= Utility.GetDictionaryValue( dic, "effect", null);
			if( effectDic != null)
			{
				foreach( KeyValuePair<string, object> kv in effectDic)
				{
					// Zero values are dropped, so Effect holds only non-zero entries.
					int num					= Utility.ConvertToInt32(kv.Value, 0);
					if( num != 0)
						Effect.Add( kv.Key, num);
				}
			}
		}

		public string		MUID { get; private set; }
		public string		Tag { get; private set; }
		public string		Name { get; private set; }
		public string		NameWithTag
		{
			get
			{
				if (string.IsNullOrEmpty(Tag))
					return Name;
				return string.Format("[{0}]{1}", Tag, Name);
			}
		}
		public string		DriverImageId { get; private set; }
		public int			Score { get; private set; }

		// CD
		public bool			InCoolDown
		{
			get
			{
				return CoolDown > DateTime.Now;
			}
		}
		public DateTime		CoolDown { get; private set; }

		// income
		public int			Gold { get; private set; }
		public Dictionary<string, int> Effect{ get; private set; }

		public static List<LootGameFriend> Parse(List<object> list)
		{
			List<LootGameFriend> outList		= new List<LootGameFriend>();
			
			foreach ( object o in list )
			{
				Dictionary<string, object> d	= o as Dictionary<string,object>;
				if ( d != null)
				{
					outList.Add(new LootGameFriend(d) );
				}
			}
			return outList;
		}
		
		/// <summary>
		/// Zero clears the cooldown; any other value is seconds from now.
		/// </summary>
		public void SetCountDown( int defDuration)
		{
			if(defDuration == 0)
				CoolDown = default(DateTime);
			else
				CoolDown = DateTime.Now.AddSeconds(defDuration);
		}
		
		/// <summary>
		/// Cooldowns more than 3 seconds apart put the earlier one first. Otherwise the higher
		/// score comes first. For example, cooldowns ending in 10 and 2 seconds differ by 8, so the
		/// 2-second friend comes first. The (long) cast truncates, so a gap of 3.9 seconds counts
		/// as 3 and falls through to score.
		/// </summary>
		public static int SortForAttact(LootGameFriend lhs, LootGameFriend rhs)
		{
			long diff			= (long)(lhs.CoolDown - rhs.CoolDown).TotalSeconds;
			if( Math.Abs( diff) > 3)
				return diff < 0 ? -1 : 1;
			return rhs.Score.CompareTo( lhs.Score);
		}		
		
		/// <summary>
		/// Higher score first.
		/// </summary>
		public static int SortForDefence(LootGameFriend lhs, LootGameFriend rhs)
		{
			return rhs.Score.CompareTo( lhs.Score);
		}
	}
}
