/*
 * Pairs a tracked Tank with a float time and converts lists of such pairs to and from JSON text
 * with JsonFx. A BeamConverter is registered on both the writer settings and the reader settings,
 * so the same converter handles Beam values in each direction. Radar uses Serialize to send its
 * tracked list and Deserialize to read one back.
 */
using System.Text;
using System.Collections.Generic;

using dfJSON = JsonFx.Json.JsonReader;
using dfJSONWriter = JsonFx.Json.JsonWriter;
using dfJSONReaderSettings = JsonFx.Json.JsonReaderSettings;
using dfJSONWriterSettings = JsonFx.Json.JsonWriterSettings;

public class Beam {

    #region Member Field
    public Tank BeamTank;
    public float BeamTime;
    #endregion

    #region Constructor
    public Beam(Tank tank)
        : this(tank, 0F) { }

    public Beam (Tank tank, float beamTime)
    {
        this.BeamTank = tank;
        this.BeamTime = beamTime;
    }
    #endregion

    #region Interface
    public void Refresh()
    {
        // Only the time is reset; the tank reference is kept.
        this.BeamTime = 0.0F;
    }
    #endregion

    #region Static Interface
    /// <summary>
    /// 將List序列化成JSON格式的字串
    /// </summary>
    public static string Serialize(List<Beam> beams)
    {
        StringBuilder sb = new StringBuilder();
        JsonFx.Json.JsonWriterSettings settings = new JsonFx.Json.JsonWriterSettings();
        settings.AddTypeConverter(new BeamConverter());
        JsonFx.Json.JsonWriter writer = new JsonFx.Json.JsonWriter(sb, settings);
        writer.Write(beams);
        return sb.ToString();
    }

    /// <summary>
    /// 將JSON格式的字串反序列化
    /// </summary>
	public static Beam[] Deserialize(string json)
	{
        JsonFx.Json.JsonReaderSettings settings = new JsonFx.Json.JsonReaderSettings();
        settings.AddTypeConverter(new BeamConverter());
        JsonFx.Json.JsonReader reader = new JsonFx.Json.JsonReader(json, settings);
        // The as cast gives null rather than throwing when the result isn't a Beam[], which is why
        // Radar falls back to an empty array.
        return reader.Deserialize(typeof(Beam[])) as Beam[];
	}
    #endregion
}
