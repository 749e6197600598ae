// Replacement for the GoogleAnalyticsV3 plug-in: the tracker and its hit builders; hits are recorded (and traced), nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public class HitBuilder<T> where T : HitBuilder<T>
{
	public readonly Dictionary<string, string> Fields = new Dictionary<string, string>();

	protected T Set(string key, object value)
	{
		Fields[key] = System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
		return (T)this;
	}

	public T SetCustomDimension(int index, string value) { return Set("cd" + index, value); }
}

public class AppViewHitBuilder : HitBuilder<AppViewHitBuilder>
{
	public AppViewHitBuilder SetScreenName(string name) { return Set("screenName", name); }
}

public class EventHitBuilder : HitBuilder<EventHitBuilder>
{
	public EventHitBuilder SetEventCategory(string category) { return Set("category", category); }
	public EventHitBuilder SetEventAction(string action) { return Set("action", action); }
	public EventHitBuilder SetEventLabel(string label) { return Set("label", label); }
}

public class TimingHitBuilder : HitBuilder<TimingHitBuilder>
{
	public TimingHitBuilder SetTimingCategory(string category) { return Set("category", category); }
	public TimingHitBuilder SetTimingInterval(long interval) { return Set("interval", interval); }
	public TimingHitBuilder SetTimingName(string name) { return Set("name", name); }
	public TimingHitBuilder SetTimingLabel(string label) { return Set("label", label); }
}

public class TransactionHitBuilder : HitBuilder<TransactionHitBuilder>
{
	public TransactionHitBuilder SetTransactionID(string id) { return Set("transactionID", id); }
	public TransactionHitBuilder SetAffiliation(string affiliation) { return Set("affiliation", affiliation); }
	public TransactionHitBuilder SetRevenue(double revenue) { return Set("revenue", revenue); }
	public TransactionHitBuilder SetTax(double tax) { return Set("tax", tax); }
	public TransactionHitBuilder SetShipping(double shipping) { return Set("shipping", shipping); }
}

public class ItemHitBuilder : HitBuilder<ItemHitBuilder>
{
	public ItemHitBuilder SetTransactionID(string id) { return Set("transactionID", id); }
	public ItemHitBuilder SetName(string name) { return Set("name", name); }
	public ItemHitBuilder SetSKU(string sku) { return Set("sku", sku); }
	public ItemHitBuilder SetCategory(string category) { return Set("category", category); }
	public ItemHitBuilder SetPrice(double price) { return Set("price", price); }
	public ItemHitBuilder SetQuantity(long quantity) { return Set("quantity", quantity); }
}

public class GoogleAnalyticsV3 : MonoBehaviour
{
	public enum DebugMode { ERROR, WARNING, INFO, VERBOSE }

	public string androidTrackingCode;
	public string IOSTrackingCode;
	public string otherTrackingCode;
	public string productName;
	public string bundleIdentifier;
	public string bundleVersion;
	public int dispatchPeriod;
	public float sampleFrequency;
	public DebugMode logLevel;
	public bool anonymizeIP;
	public bool dryRun;
	public int sessionTimeout;

	/// <summary>Every hit logged, as its kind and fields; none leaves the machine.</summary>
	public readonly List<KeyValuePair<string, Dictionary<string, string>>> Hits = new List<KeyValuePair<string, Dictionary<string, string>>>();

	public void LogScreen(AppViewHitBuilder builder) { Record("screen", builder.Fields); }
	public void LogEvent(EventHitBuilder builder) { Record("event", builder.Fields); }
	public void LogTiming(TimingHitBuilder builder) { Record("timing", builder.Fields); }
	public void LogTransaction(TransactionHitBuilder builder) { Record("transaction", builder.Fields); }
	public void LogItem(ItemHitBuilder builder) { Record("item", builder.Fields); }

	/// <summary>
	/// Every hit is kept and traced as given. No field is checked, and the tracking codes, dryRun,
	/// sampleFrequency and the other settings are never read. The real plug-in drops a hit that
	/// lacks its required fields, such as an event without a category or action, and sends nothing
	/// when dryRun is set.
	/// </summary>
	private void Record(string kind, Dictionary<string, string> fields)
	{
		Hits.Add(new KeyValuePair<string, Dictionary<string, string>>(kind, fields));
		var text = new System.Text.StringBuilder("analytics " + kind);
		foreach (var field in fields)
			text.Append(' ').Append(field.Key).Append('=').Append(field.Value);
		Engine.Trace(text.ToString());
	}
}
