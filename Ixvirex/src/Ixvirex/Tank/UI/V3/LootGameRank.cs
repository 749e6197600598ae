/*
 * Turns server ranking lists into LootGameRankItemData rows, one per dictionary entry, in input
 * order. A row can also be built for the player, taking the standing fields from a parsed
 * LootGameData and the flag, tag, name and level from the client's current session.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Ixvirex.Tank.UI.V3
{
	/// <summary>
	/// Parses ranking rows; non-dictionary entries are skipped.
	/// </summary>
	public class LootGameRank
	{
		public LootGameRank()
		{
		}

		/// <summary>
		/// Passing a null list throws at the foreach.
		/// </summary>
		public static List<LootGameRankItemData> Parse(List<object> list)
		{
			List<LootGameRankItemData> outList		= new List<LootGameRankItemData>();
			foreach (object o in list)
			{
				Dictionary<string, object> d		= o as Dictionary<string, object>;
				if ( d != null)
					outList.Add(new LootGameRankItemData(d) );
			}
			return outList;
		}

	}

	

	/// <summary>
	/// One ranking row, built either from server data or from the player's own event status.
	/// </summary>
	public class LootGameRankItemData
	{
		public LootGameRankItemData(Dictionary<string, object> dic)
		{
			// Missing rank, frank and percent become -1, and missing lv and score become 0.
			Rank						= Utility.GetIntValue( dic, "rank", -1);
			FRank						= Utility.GetIntValue( dic, "frank", -1);
			Flag						= Utility.GetStringValue( dic, "flag", string.Empty);
			Lv							= Utility.GetIntValue( dic, "lv", 0);
			// The name arrives as a list holding the tag at index 0 and the name at index 1.
			List<object> tagName		= Utility.GetListValue( dic, "name", null);
			Tag							= Utility.GetStringValue( tagName, 0, null);
			Name						= Utility.GetStringValue( tagName, 1, string.Empty);
			Range						= Utility.GetStringValue( dic, "range", string.Empty);
			Percent						= Utility.GetIntValue( dic, "percent", -1);
			Score						= Utility.GetIntValue( dic, "score", 0);
		}

		public LootGameRankItemData(LootGameData data)
		{
			// The player's own row uses Rank for FRank too.
			Rank						= FRank = data.Rank;
			Range						= data.Range;
			Percent						= data.Percent;
			Score						= data.Score;
			
			// These four values come from Client.Instance.SessionInfo, not from data, so this
			// constructor depends on that session being set.
			Flag						= Client.Instance.SessionInfo.Country;
			// Brackets are stripped because NameWithTag adds them back.
			Tag							= Client.Instance.SessionInfo.LegionTag.Replace("[", string.Empty).Replace("]", string.Empty);
			Name						= Client.Instance.SessionInfo.Nickname;
			Lv							= Client.Instance.SessionInfo.Level;
		}

		public string NameWithTag
		{
			get
			{
				// A null or empty Tag gives just Name; e.g. Tag "AB" with Name "Tank" gives
				// "[AB]Tank".
				if (string.IsNullOrEmpty(Tag))
					return Name;
				return string.Format("[{0}]{1}", Tag, Name);
			}
		}
		
		public int Rank { get; private set; }
		
		public string	Flag { get; private set; }
		public int		Lv { get; private set; }
		public string	Tag { get; private set; }
		public string	Name { get; private set; }

		public string	Range { get; private set; }
		public int		Percent { get; private set; }
		public int		Score { get; private set; }
		
		public int		FRank { get; private set; }
	}
}
