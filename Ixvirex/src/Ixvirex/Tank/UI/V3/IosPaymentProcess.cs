using System;
using System.Collections.Generic;
using Ixvirex.Networking;
using JsonFx.Json;
using UnityEngine;

namespace Ixvirex.Tank.UI.V3
{
	// Token: 0x02000831 RID: 2097
	public class IosPaymentProcess : MonoBehaviour
	{
		// Token: 0x06002E87 RID: 11911 RVA: 0x0015F280 File Offset: 0x0015D480
		private void Awake()
		{
			// Only the first instance is kept, and later duplicates destroy their own GameObject.
			if (IosPaymentProcess.mInstance != null)
			{
				Debug.LogError("偵測到重複建置 IosPaymentProcess !!");
				UnityEngine.Object.Destroy(base.gameObject);
				return;
			}
			IosPaymentProcess.mInstance = this;
			UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		}

		// Token: 0x06002E88 RID: 11912 RVA: 0x0015F2BA File Offset: 0x0015D4BA
		private void OnDestroy()
		{
			// The reference is cleared so a later Awake can register a new instance.
			IosPaymentProcess.mInstance = null;
		}

		// Token: 0x1700076F RID: 1903
		// (get) Token: 0x06002E89 RID: 11913 RVA: 0x0015F2C2 File Offset: 0x0015D4C2
		public static IosPaymentProcess Instance
		{
			get
			{
				// CreateInstance has an empty body, so Instance can still return null.
				if (IosPaymentProcess.mInstance == null)
				{
					IosPaymentProcess.CreateInstance();
				}
				return IosPaymentProcess.mInstance;
			}
			private set
			{
				IosPaymentProcess.mInstance = value;
			}
		}

		// Token: 0x06002E8A RID: 11914 RVA: 0x0015F2CA File Offset: 0x0015D4CA
		public static void CreateInstance()
		{
		}

		// Token: 0x17000770 RID: 1904
		// (get) Token: 0x06002E8B RID: 11915 RVA: 0x0015F2CC File Offset: 0x0015D4CC
		private bool IsConnected
		{
			get
			{
				return NetworkManager.Instance != null && NetworkManager.Instance.ConnectionStatus == ConnectionState.Connected;
			}
		}

		// Token: 0x06002E8C RID: 11916 RVA: 0x0015F2EB File Offset: 0x0015D4EB
		[System.Diagnostics.Conditional("UNITY_IPHONE")]
		public static void GetPayItems()
		{
			// Because of the Conditional attribute, calls to this method are removed unless
			// UNITY_IPHONE is defined.
			global::Socket.WriteSocket("iapp_bill_plan");
		}

		// Token: 0x06002E8D RID: 11917 RVA: 0x0015F2F8 File Offset: 0x0015D4F8
		public void UpdateAppleProduct(string jsonString)
		{
			JsonReader jsonReader = new JsonReader(jsonString);
			Dictionary<string, string> dict = jsonReader.Deserialize(typeof(Dictionary<string, string>)) as Dictionary<string, string>;
			IapDatabase.UpdateAppleProduct(dict);
		}

		/// <summary>
		/// The iapp_bill_plan reply: the ids of the offers on sale. The offers are kept by store
		/// product id and handed to the shop's tables, as the Android list is.
		/// </summary>
		public void ReceiveStoreList(object[] objs)
		{
			this.DataDict.Clear();
			foreach (object id in objs)
			{
				global::Iap2Element element;
				if (GameDataDownloader.Iap2Data.TryGetValue(Utility.ConvertToString(id, string.Empty), out element) && !string.IsNullOrEmpty(element.ProductId))
				{
					this.DataDict[element.ProductId] = element;
				}
			}
			IapDatabase.SetData(objs);
		}

		// Token: 0x06002E8E RID: 11918 RVA: 0x0015F324 File Offset: 0x0015D524
		public static void IosBillPre(string value)
		{
			List<object> val = new List<object>((object[])new JsonReader(value).Deserialize());
			// A first element equal to 1 means success. The second element is then the product enc
			// on success, or the failure message otherwise.
			bool flag = Utility.ConvertToInt32(val[0], 0) == 1;
			Debug.Log("IosBillPre:" + flag);
			if (flag)
			{
				IosPaymentProcess.SetProductEnc(Utility.ConvertToString(val[1], string.Empty));
			}
			else
			{
				IapManagerUGUI.ShowFailNotify(Utility.ConvertToString(val[1], string.Empty));
			}
		}

		// Token: 0x06002E8F RID: 11919 RVA: 0x0015F39B File Offset: 0x0015D59B
		public static void SetProductEnc(string enc)
		{
			if (IosPaymentProcess.Instance == null)
			{
				global::DebugHelper.LogError("IosBillPre 無法取得 IosPaymentProcess");
				return;
			}
			Debug.Log("SetProductEnc:" + enc);
			// The enc is stored here and later embedded in the command built by
			// CompleteTransaction.
			IosPaymentProcess.Instance.mProductEnc = enc;
		}

		// Token: 0x06002E90 RID: 11920 RVA: 0x0015F3CB File Offset: 0x0015D5CB
		private static void ClearProductEnc()
		{
			if (IosPaymentProcess.mInstance == null)
			{
				return;
			}
			IosPaymentProcess.Instance.mProductEnc = string.Empty;
		}

		// Token: 0x06002E91 RID: 11921 RVA: 0x0015F3F0 File Offset: 0x0015D5F0
		public void CompleteTransaction(string jsonString)
		{
			JsonReader jsonReader = new JsonReader(jsonString);
			Dictionary<string, string> dictionary = jsonReader.Deserialize(typeof(Dictionary<string, string>)) as Dictionary<string, string>;
			// The indexer throws if the "ProductID" or "Receipt" key is missing.
			string text = dictionary["ProductID"];
			string text2 = dictionary["Receipt"];
			Debug.Log("productIDString:" + text);
			Debug.Log("receiptString length:" + ((text2 != null) ? text2.Length : 0));
			// The command is only stored here; SendTransactionToSocket writes it once connected.
			this.mTransactionCmd = string.Format("ios_bill_done64 [\"{0}\", \"{1}\", \"{2}\"]", this.mProductEnc, text2, text);
		}

		// Token: 0x06002E92 RID: 11922 RVA: 0x0015F48F File Offset: 0x0015D68F
		[System.Diagnostics.Conditional("UNITY_IPHONE")]
		public static void CheckTransactionIsComplete()
		{
			Debug.Log("CheckTransactionIsComplete");
		}

		// Token: 0x06002E93 RID: 11923 RVA: 0x0015F49B File Offset: 0x0015D69B
		[System.Diagnostics.Conditional("UNITY_IPHONE")]
		private static void SendTransactionToSocket()
		{
			// Nothing is sent without an instance, a connection and a pending command. The command
			// is cleared after sending so it goes out only once.
			if (IosPaymentProcess.Instance == null || !IosPaymentProcess.Instance.IsConnected || string.IsNullOrEmpty(IosPaymentProcess.Instance.mTransactionCmd))
			{
				return;
			}
			global::Socket.WriteSocket(IosPaymentProcess.Instance.mTransactionCmd);
			IosPaymentProcess.Instance.mTransactionCmd = string.Empty;
		}

		// Token: 0x06002E94 RID: 11924 RVA: 0x0015F4D7 File Offset: 0x0015D6D7
		public void FailedTransaction(string errorString)
		{
			Debug.Log("FailedTransaction:" + errorString);
			IapManagerUGUI.ShowFailNotify(string.Empty);
		}

		// Token: 0x06002E95 RID: 11925 RVA: 0x0015F4F0 File Offset: 0x0015D6F0
		public static void IosBillDone(string value)
		{
			List<object> val = new List<object>((object[])new JsonReader(value).Deserialize());
			bool flag = Utility.ConvertToInt32(val[0], 0) == 1;
			if (flag)
			{
				string stringValue = Utility.GetStringValue(val, 1, string.Empty);
				// The product is consumed by its id before success is reported.
				global::MobilePurchase.ConsumeProductByProductID(stringValue);
				IapManagerUGUI.ShowSuccessNotify();
			}
			else
			{
				IapManagerUGUI.ShowFailNotify(string.Empty);
			}
			// The enc is cleared on both success and failure.
			IosPaymentProcess.ClearProductEnc();
		}

		// Token: 0x040034B8 RID: 13496
		private const string OBJECT_NAME = "_IosPaymentProcess";

		// Token: 0x040034B9 RID: 13497
		private static IosPaymentProcess mInstance = null;

		// Token: 0x040034BA RID: 13498
		private Dictionary<string, global::Iap2Element> DataDict = new Dictionary<string, global::Iap2Element>();

		// Token: 0x040034BB RID: 13499
		private string mTransactionCmd = string.Empty;

		// Token: 0x040034BC RID: 13500
		private string mProductEnc = string.Empty;
	}
}
