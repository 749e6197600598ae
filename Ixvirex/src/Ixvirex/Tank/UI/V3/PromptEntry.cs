/*
 * Reads a headerless CSV of prompt definitions into a lookup by PromptType. Each row has six
 * columns: type number, key, icon, upper text, lower text and link number.
 */
using System.Collections.Generic;
using System.IO;
using CsvHelper;
using UnityEngine;

namespace Ixvirex.Tank.UI.V3
{
	public class PromptEntry {
		public PromptEntry(int type, string key, string icon, string up, string low, int link) {
			Type = (PromptType)type;
			Key = key;
			Icon = icon;
			UpperText = up;
			LowerText = low;
			Link = link;
		}

		public PromptType Type { get; private set; }
		public string Key { get; private set; }
		public string Icon { get; private set; }
		public string UpperText { get; private set; }
		public string LowerText { get; private set; }
		public int Link { get; private set; }

		public static Dictionary<PromptType, PromptEntry> ParseCsv(byte[] bytes) {
			var dict = new Dictionary<PromptType, PromptEntry>();
			using (var csv = new CsvReader(new StreamReader(new MemoryStream(bytes)))) {
				csv.Configuration.HasHeaderRecord = false;
				while (csv.Read()) {
					int type = csv.GetField<int>(0);
					string key = csv.GetField<string>(1);
					string icon = csv.GetField<string>(2);
					string up = csv.GetField<string>(3);
					string low = csv.GetField<string>(4);
					int link = csv.GetField<int>(5);
					var entry = new PromptEntry(type, key, icon, up, low, link);
					// If two rows share a type, the later row replaces the earlier one.
					dict[entry.Type] = entry;
				}
			}
			return dict;
		}
	}
}
