// Stand-in for the Android host: billing (GoogleIabHelper, MeasyBillingHelper, the MEasy and web payments). Nothing can be paid here, so every purchase ends unpaid; only a test's own call pays one.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// A purchase ends through the game's own failure path: Google Play answers its listener with
/// BILLING_UNAVAILABLE, the other payments answer ClientObserver.OnPurchaseFinishBill with success 0.
/// </summary>
public static class AndroidBilling
{
	internal const string GoogleIab = "com/ixvirex/purchase/v3/GoogleIabHelper";
	internal const string Measy = "com/ixvirex/purchase/v3/MeasyBillingHelper";
	const int BillingUnavailable = 3;

	static readonly Dictionary<string, AndroidJavaObject> instances = new Dictionary<string, AndroidJavaObject>();
	static readonly Dictionary<string, AndroidJavaProxy> listeners = new Dictionary<string, AndroidJavaProxy>();
	static readonly HashSet<string> paidProducts = new HashSet<string>();
	static int paymentsForTest;

	/// <summary>For tests only (the game never calls it): the next purchase is paid.</summary>
	public static void PayNextPurchaseForTest()
	{
		lock (listeners)
			paymentsForTest++;
	}

	static bool TakePayment()
	{
		lock (listeners)
		{
			if (paymentsForTest == 0)
				return false;
			paymentsForTest--;
			return true;
		}
	}

	internal static AndroidJavaObject SharedInstance(string className)
	{
		lock (listeners)
		{
			AndroidJavaObject instance;
			if (!instances.TryGetValue(className, out instance))
				instances[className] = instance = new AndroidJavaObject(className);
			return instance;
		}
	}

	internal static void Initialize(string className, AndroidJavaProxy listener)
	{
		lock (listeners)
			listeners[className] = listener;
	}

	internal static void StartGooglePurchase(string productId, string payload)
	{
		Console.WriteLine("android: Google Play purchase " + productId);
		AndroidJavaProxy listener;
		lock (listeners)
			listeners.TryGetValue(GoogleIab, out listener);
		if (listener == null)
			return;
		object[] answer = { BillingUnavailable, "", "" };
		if (TakePayment())
		{
			lock (listeners)
				paidProducts.Add(productId);
			string signedData = JsonConvert.SerializeObject(new Dictionary<string, object> {
				{ "orderId", "test-" + Guid.NewGuid() }, { "packageName", AndroidHost.PackageName }, { "productId", productId },
				{ "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() }, { "purchaseState", 0 }, { "developerPayload", payload } });
			answer = new object[] { 0, signedData, "" };
		}
		UnityThreadHelper.Dispatcher.Dispatch(() => listener.Invoke("onPurchaseFinished", answer));
	}

	internal static void ConsumeGooglePurchase(string productId)
	{
		AndroidJavaProxy listener;
		bool paid;
		lock (listeners)
		{
			listeners.TryGetValue(GoogleIab, out listener);
			paid = paidProducts.Remove(productId);
		}
		// Only a paid product can be consumed; the listener hears of nothing else.
		if (paid && listener != null)
			UnityThreadHelper.Dispatcher.Dispatch(() => listener.Invoke("onItemConsumed", new object[] { productId }));
	}

	/// <summary>The payment page's answer: unpaid, with no reason, unless a test paid it; a paid page sends back what it was opened with (its bill).</summary>
	internal static void FinishBill(string page)
	{
		string answer = TakePayment()
			? JsonConvert.SerializeObject(new Dictionary<string, object> { { "success", 1 }, { "send_back", page } })
			: JsonConvert.SerializeObject(new Dictionary<string, object> { { "success", 0 }, { "reason", "" } });
		AndroidHost.SendToSocket("OnPurchaseFinishBill", answer);
	}
}
