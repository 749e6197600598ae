/*
 * Turns CSV bytes into AssetBundleData rows, reading type, name and CRC from columns 0 to 2 and
 * version and Unity CRC from columns 5 and 6, and drops maps that are built in.
 */
using System;
using System.IO;
using System.Collections.Generic;
using CsvHelper;
using Ixvirex;

public class CsvAssetBundleDataParser : IAssetBundleDataParser {

	public List<AssetBundleData> Parse(byte[] bytes) {
        List<AssetBundleData> result = new List<AssetBundleData>();
        using (CsvReader reader = new CsvReader(new StreamReader(new MemoryStream(bytes)))) {
            while (reader.Read()) {
                string type = reader.GetField(0);
                string name = reader.GetField(1);
                string crc32 = reader.GetField(2);
                int version = Utility.ConvertToInt32(reader.GetField(5), 0);
                uint uCrc32 = Utility.ConvertToUInt32(reader.GetField(6), 0);
                // 不使用現有的靜態地圖
                if (type.StartsWith("Map/") && MapDownloader.IsBuiltInMap(type.Replace("Map/", string.Empty))) {
                    continue;
                }
                result.Add(new AssetBundleData(type, name, crc32, uCrc32, version));
            }
        }
        return result;
	}
}
