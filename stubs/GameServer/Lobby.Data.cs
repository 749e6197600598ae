// Stand-in for the game's server: the game data it reads (data/bundles/t/<Table>.json) and the compressed replies.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.BZip2;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Lobby
	{
		readonly Dictionary<string, Dictionary<string, JObject>> tables = new Dictionary<string, Dictionary<string, JObject>>();

		// A table's rows by Id, read once from its bundle file; a missing file is an empty table.
		Dictionary<string, JObject> Table(string name)
		{
			if (!tables.TryGetValue(name, out var rows))
			{
				var file = Path.Combine(dataPath, "bundles", "t", name + ".json");
				rows = File.Exists(file)
					? JObject.Parse(File.ReadAllText(file))[name]["Content"].Children<JObject>().ToDictionary(r => (string)r["Id"])
					: new Dictionary<string, JObject>();
				tables[name] = rows;
			}
			return rows;
		}

		JObject Row(string table, string id) => id != null && Table(table).TryGetValue(id, out var row) ? row : null;

		// A Grow*/GrowCost row's Values (GrowTable, GrowCostTable); the value for a level past the end is the last one.
		double Grow(string table, string id, int index)
		{
			var values = Row(table, id)?["Values"] as JArray;
			return values == null || values.Count == 0 ? 0 : (double)values[Math.Min(index, values.Count - 1)];
		}

		// get_activity_info, get_garage_gun2_number and get_driver_all_info carry their JSON bzip2-compressed, in base64.
		static void SendCompressed(Connection c, string key, object value)
		{
			var json = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));
			var output = new MemoryStream();
			using (var bzip = new BZip2OutputStream(output)) bzip.Write(json, 0, json.Length);
			c.SendRaw(key + " " + Convert.ToBase64String(output.ToArray()));
		}
	}
}
