// Stand-in for the game's server: the shop's bills (Android; the iPhone's list and receipts). It answers as an unpaid store: a bill it opens stays unpaid
// until the payment channel's answer for it comes back (finish_bill for the web page, iapp_bill_consume for Google Play).
using System.Collections.Concurrent;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Lobby
	{
		// An Iap2Table row's PaymentSchemeId is its payment channel (begin_bill's first field): 999 the web page, 54 Google Play
		// (89 MEasy, the SIM's carrier billing, is not sold here). Both need only the payment bits' first bit, which every device reports.
		const int WebPayment = 999, GooglePlay = 54;
		static readonly (int scheme, int bit)[] SchemeBits = { (WebPayment, 1), (GooglePlay, 1) };

		class Bill
		{
			public Account Account;
			public JObject Offer;
		}

		// The offer ids each account was sent (begin_bill names an offer by its place in that list), and the open bills.
		readonly ConcurrentDictionary<Account, string[]> billOptions = new ConcurrentDictionary<Account, string[]>();
		readonly ConcurrentDictionary<string, Bill> bills = new ConcurrentDictionary<string, Bill>();

		// request_bill_options [bits]: set_bill_options [offer ids] of the offers whose channel the bits open (the shop lists the shown
		// ones; the beginner gift boxes are not shown there).
		void BillOptions(Connection c, JArray args)
		{
			int bits = IntArg(args, 0);
			SendOffers(c, "set_bill_options", scheme => SchemeBits.Any(s => s.scheme == scheme && (bits & s.bit) != 0));
		}

		// The ids of the offers sold through the channels given, kept for begin_bill.
		void SendOffers(Connection c, string reply, System.Func<int, bool> sold)
		{
			var ids = Table("Iap2Table").Values.Where(r => sold((int)r["PaymentSchemeId"])).Select(r => (string)r["Id"]).ToArray();
			billOptions[c.Account] = ids;
			c.Send(reply, ids);
		}

		// begin_bill [place(, "2.0")]: opens a bill and answers the channel's way to pay it: [999, page] or [54, product id, payload].
		void BeginBill(Connection c, JArray args)
		{
			int place = IntArg(args, 0);
			if (!billOptions.TryGetValue(c.Account, out var ids) || place < 0 || place >= ids.Length)
			{
				c.Send("begin_bill", new object[] { 0, "No such offer." });
				return;
			}
			var offer = Row("Iap2Table", ids[place]);
			string id = NextBid() + "-" + System.Guid.NewGuid().ToString("N");
			bills[id] = new Bill { Account = c.Account, Offer = offer };
			int scheme = (int)offer["PaymentSchemeId"];
			if (scheme == GooglePlay)
				c.Send("begin_bill", new object[] { GooglePlay, (string)offer["ProductId"], id });
			else
				c.Send("begin_bill", new object[] { WebPayment, "/tank/web_pay.php?bill=" + id });
		}

		// finish_bill [what the payment page sent back: the page it paid]: the web bill is paid.
		void FinishBill(Connection c, JArray args)
		{
			string page = Arg(args, 0);
			int at = page.IndexOf("bill=");
			if (at >= 0) PayBill(c, page.Substring(at + 5));
		}

		// iapp_bill_consume [[signed data], [signature]]: the Google Play purchase whose payload is an open bill is paid;
		// the answer lists the products to consume.
		void ConsumeBill(Connection c, JArray args)
		{
			JObject purchase;
			try { purchase = JObject.Parse((string)args[0][0]); }
			catch (System.Exception) { purchase = null; }
			bool paid = purchase != null && (int?)purchase["purchaseState"] == 0 && bills.TryGetValue((string)purchase["developerPayload"] ?? "", out var bill)
				&& (string)bill.Offer["ProductId"] == (string)purchase["productId"] && PayBill(c, (string)purchase["developerPayload"]);
			c.Send("iapp_bill_consume", paid ? new object[] { new[] { (string)purchase["productId"] } } : new object[0]);
		}

		// Closes the account's open bill and adds what its offer sells: the IapTable row of its icon (Type 1 cash, 2 gmoney), and its bonus
		// (LargessId, an InboxTable row) to the inbox.
		bool PayBill(Connection c, string id)
		{
			if (!bills.TryGetValue(id, out var bill) || bill.Account != c.Account || !bills.TryRemove(id, out _))
				return false;
			var offer = bill.Offer;
			var goods = Table("IapTable").Values.FirstOrDefault(r => (string)r["Icon"] == (string)offer["ProductIcon"] && (int)r["Type"] == (int)offer["Type"]);
			int coin = goods == null ? 0 : (int)goods["Coin"];
			c.Account.Paid = true;
			if ((int)offer["Type"] == 1) c.Account.Cash += coin;
			else c.Account.GMoney += coin;
			var largess = Row("InboxTable", (string)offer["LargessId"]);
			if (largess != null) c.Account.Inbox.Add(InboxGift(largess));
			Money(c);
			return true;
		}
	}
}
