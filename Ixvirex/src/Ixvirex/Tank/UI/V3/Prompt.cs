/*
 * Turns the server's prompt list into Prompt objects. Parse takes each dictionary entry, reads its
 * "key" string into a PromptType through GetPromptType, and turns its "value" list into strings.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex.Tank.UI.V3
{
	public class Prompt {
		public PromptType Type;
		public List<string> Data;

		public Prompt(string key, List<object> list) : this(GetPromptType(key), list) {}

		public Prompt(PromptType type, List<object> list) {
			Type = type;
			// Null elements stay null; if the list itself is null, Data is left null.
			if (list != null)
				Data = list.ConvertAll(obj => (obj == null) ? null : obj.ToString());
		}

		public static PromptType GetPromptType(string s) {
			switch (s) {
				case "coupon":
					return PromptType.coupon;
				case "group_rank":
					return PromptType.group_rank;
				case "level_unlock":
					return PromptType.level_unlock;
				case "daily_lose":
					return PromptType.daily_lose;
				case "tank_level":
					return PromptType.tank_level;
				case "mission_day_24":
					return PromptType.mission_day_24;
				case "mission_achievement":
					return PromptType.mission_achievement;
				case "first_store":
					return PromptType.first_store;
				case "mission_first_store":
					return PromptType.mission_first_store;
				case "mission_rob":
					return PromptType.mission_rob;
				case "legion":
					return PromptType.legion;
				case "weak_battle_group":
					return PromptType.weak_battle_group;
				case "gift_box":
					return PromptType.gift_box;
				case "recruitment":
					return PromptType.recruitment;
				case "legion_message":
					return PromptType.legion_message;
				default:
					// Unknown keys are logged and become PromptType.None, and Parse still adds
					// them.
					Debug.LogError("error prompt type:" + s);
					return PromptType.None;
			}
		}

		public static List<Prompt> Parse(object[] list) {
			var result = new List<Prompt>();
			foreach (object item in list) {
				var dict = item as Dictionary<string, object>;
				// Entries that are not dictionaries, or that have no key, are skipped without any
				// error.
				if (dict == null) continue;

				var key = dict.GetStringValue("key");
				if (string.IsNullOrEmpty(key)) continue;

				result.Add(new Prompt(key, dict.GetListValue("value")));
			}
			return result;
		}
	}
}
