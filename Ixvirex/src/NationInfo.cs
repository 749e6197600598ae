using System.Collections.Generic;
using System.IO;
using CsvHelper;

/// <summary>One country of the nation table: its region, flag code (also the flag sprite name) and name.</summary>
public class NationInfo
{
	/// <summary>The generic flag, for codes that have no flag sprite.</summary>
	public const string FLAG_OTHERS = "others";

	public string Region;
	public string Flag;
	public string Name;
}

/// <summary>
/// Reads the nation table: CSV with a header row, then one row per country with the columns
/// region, flag, name (e.g. "ASIA,TW,Taiwan").
/// </summary>
public static class NationCsvParser
{
	public static List<NationInfo> Parse(byte[] bytes)
	{
		List<NationInfo> nations = new List<NationInfo>();
		using (CsvParser parser = new CsvParser(new StreamReader(new MemoryStream(bytes))))
		{
			parser.Read();
			string[] row;
			while ((row = parser.Read()) != null)
			{
				if (row.Length >= 3)
					nations.Add(new NationInfo { Region = row[0], Flag = row[1], Name = row[2] });
			}
		}
		return nations;
	}
}
