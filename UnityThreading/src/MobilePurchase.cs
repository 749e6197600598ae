/// <summary>
/// Static pass-through purchase API. Initialize hands the listener proxy to AndroidFunction's store
/// helper, and each buy or consume call forwards to the matching AndroidFunction method.
/// BuyProductByProductID reorders its arguments and supplies defaults: an empty session, drt 0 and
/// type 1. The constructor and GetLocalPriceByJsonString do nothing.
/// </summary>
public class MobilePurchase
{
    public MobilePurchase()
    {

    }

    public static void GetLocalPriceByJsonString(string jsonString)
    {
    }

    public static void Initialize(UnityEngine.AndroidJavaProxy iab_listener)
    {
		AndroidFunction.initGoogleIabHelper(iab_listener);
	}

    public static void BuyProductByProductID(string productId, string session = "", int drt = 0, int type = 1)
    {
		AndroidFunction.buyByProductId(session, drt, productId, type);
	}
	
	public static void ConsumeProductByProductID(string token)
	{
		AndroidFunction.consumeProductByProductID(token);
	}

	public static void buyGooglePlayItem(string product, string payload)
	{
		AndroidFunction.buyGooglePlayItem(product, payload);
	}

	public static void buyWebItem(string url)
	{
		AndroidFunction.buyWebItem(url);
	}

	public static void buyMeasyItem(string param)
	{
		AndroidFunction.buyMeasyItem(param);
	}
}
