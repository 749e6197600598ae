/*
 * Reports this device's UUID and a given IP to a CGI script through a UnityHttpRequest run on the
 * supplied MonoBehaviour, with success and failure handlers attached before Submit.
 */
using UnityEngine;

public class CgiTools {
	public const string CGI_URL = "http://www.tank-cgi.example/tank/";

	public static string AssetIpCgiUrl { get { return CGI_URL + "user_ip_and_machineid.php"; } }

	public static void RequestAssetIp(MonoBehaviour _mono, string _ip) {
		UnityHttpRequest hr = new UnityHttpRequest(_mono, AssetIpCgiUrl);
		hr.Event_RequestSuccess += OnRequestAssetSuccess;
		hr.Event_RequestFail += OnRequestAssetFaild;
		hr.SetParam("machineID", Platform.getUUID());
		hr.SetParam("ip", _ip);
		hr.Submit();
	}

	static void OnRequestAssetSuccess(WWW _www) { 
	}

	static void OnRequestAssetFaild(string _errorMsg) { 
	}
}
