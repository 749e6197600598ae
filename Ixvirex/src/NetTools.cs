using System;
using System.Net;

/// <summary>Host lookups for the issue reports: the host of a URL and its first IP address.</summary>
public static class NetTools
{
	public static string GetHost(string url)
	{
		return new Uri(url).Host;
	}

	/// <summary>The host's first address, or "unknow" when it cannot be resolved.</summary>
	public static string GetHostEntry(string host)
	{
		try
		{
			IPAddress[] addresses = Dns.GetHostAddresses(host);
			return addresses.Length > 0 ? addresses[0].ToString() : "unknow";
		}
		catch (Exception)
		{
			return "unknow";
		}
	}
}
