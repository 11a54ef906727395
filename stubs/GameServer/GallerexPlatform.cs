// Stands in for the Gallerex platform server's paths whose answers follow from earlier requests:
// purchase transactions, the balances and monthly spend they change, and each user's invite URL.
// Its other paths (versions, products, groups, invite location) are reply files under replies/gallerex.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.Json;

namespace GameServer
{
	public static class GallerexPlatform
	{
		/// <summary>
		/// The folder holding gallerex/bank/products.json, read to price a purchase.
		/// </summary>
		public static string RepliesPath = Path.Combine(AppContext.BaseDirectory, "replies");

		const long ORDER_ID_ERROR = 10120102;
		const long DOUBLE_ORDER_ERROR = 10120103;
		const long NO_PRODUCT_ERROR = 10120106;

		class Transaction
		{
			public string User;
			public bool Finished;
		}

		class Account
		{
			public long Free;
			public long Charge;
			public Dictionary<string, long> Monthly = new Dictionary<string, long>();
		}

		static readonly Dictionary<string, Transaction> transactions = new Dictionary<string, Transaction>();
		static readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();

		/// <summary>
		/// The reply to a request, or null for a path answered by a reply file. The path may start with
		/// /gallerex.
		/// </summary>
		public static string Reply(StubRequest request)
		{
			string path = request.Path;
			if (path.StartsWith("/gallerex/")) {
				path = path.Substring("/gallerex".Length);
			}
			Dictionary<string, string> fields = Fields(request.Query);
			foreach (KeyValuePair<string, string> field in Fields(request.Body)) {
				fields[field.Key] = field.Value;
			}

			lock (transactions) {
				switch (path) {
				case "/bank/transaction":
					return OpenTransaction(Field(fields, "appuid"));
				case "/bank/purchase":
					return Purchase(Field(fields, "appuid"), Field(fields, "transaction_id"), Field(fields, "serial"));
				case "/bank/balances":
					Account account = AccountOf(Field(fields, "appuid"));
					return Ok(new Dictionary<string, object> {
						{ "balances", new[] { new Dictionary<string, object> { { "free", account.Free }, { "charge", account.Charge } } } } });
				case "/bank/monthly_purchase":
					long amount;
					AccountOf(Field(fields, "appuid")).Monthly.TryGetValue(Month(), out amount);
					return Ok(new Dictionary<string, object> { { "amount", amount } });
				}
			}

			if (path.StartsWith("/invite/apps/") && path.EndsWith("/invite_url")) {
				return Ok(new Dictionary<string, object> {
					{ "invite_url", "http://localhost/invite/" + Uri.EscapeDataString(Field(fields, "invite_code")) + "?space_id=" + Uri.EscapeDataString(Field(fields, "space_id")) } });
			}
			return null;
		}

		static string OpenTransaction(string user)
		{
			string id = Guid.NewGuid().ToString("N");
			transactions[id] = new Transaction { User = user };
			return Ok(new Dictionary<string, object> { { "transaction_id", id } });
		}

		/// <summary>
		/// Credits the product's amount and bonus to the user who opened the transaction, once.
		/// </summary>
		static string Purchase(string user, string transactionID, string serial)
		{
			Transaction transaction;
			if (!transactions.TryGetValue(transactionID, out transaction) || transaction.User != user) {
				return Error(ORDER_ID_ERROR);
			}
			if (transaction.Finished) {
				return Error(DOUBLE_ORDER_ERROR);
			}

			JsonElement product = default(JsonElement);
			bool found = false;
			using (JsonDocument products = JsonDocument.Parse(File.ReadAllText(Path.Combine(RepliesPath, "gallerex", "bank", "products.json")))) {
				foreach (JsonElement element in products.RootElement.GetProperty("products").EnumerateArray()) {
					if (element.GetProperty("serial").GetRawText() == serial) {
						product = element.Clone();
						found = true;
					}
				}
			}
			if (!found) {
				return Error(NO_PRODUCT_ERROR);
			}

			Account account = AccountOf(user);
			account.Charge += product.GetProperty("amount").GetInt64();
			account.Free += product.GetProperty("free").GetInt64();
			long spent;
			account.Monthly.TryGetValue(Month(), out spent);
			account.Monthly[Month()] = spent + product.GetProperty("price").GetInt64();
			transaction.Finished = true;
			return Ok(new Dictionary<string, object> { { "transaction_id", transactionID } });
		}

		static Account AccountOf(string user)
		{
			Account account;
			if (!accounts.TryGetValue(user, out account)) {
				account = new Account();
				accounts[user] = account;
			}
			return account;
		}

		/// <summary>
		/// The fields of a query string or form body: "?a=1&b=x+y" gives a=1 and b="x y".
		/// </summary>
		static Dictionary<string, string> Fields(string encoded)
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			foreach (string pair in (encoded ?? string.Empty).TrimStart('?').Split('&')) {
				int equals = pair.IndexOf('=');
				if (equals > 0) {
					fields[WebUtility.UrlDecode(pair.Substring(0, equals))] = WebUtility.UrlDecode(pair.Substring(equals + 1));
				}
			}
			return fields;
		}

		static string Field(Dictionary<string, string> fields, string name)
		{
			string value;
			return fields.TryGetValue(name, out value) ? value : string.Empty;
		}

		static string Month()
		{
			return DateTime.Now.ToString("yyyyMM");
		}

		static string Ok(Dictionary<string, object> reply)
		{
			reply["status"] = "ok";
			reply["rid"] = Guid.NewGuid().ToString("N");
			reply["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			return JsonSerializer.Serialize(reply);
		}

		static string Error(long code)
		{
			return JsonSerializer.Serialize(new Dictionary<string, object> {
				{ "status", "ng" },
				{ "error", new Dictionary<string, object> { { "code", code } } } });
		}
	}
}
