// Stands in for the OpenIAB plug-in's inventory, SKU details, purchase and JSON reader.
using System.Collections.Generic;
using System.Text.Json;

namespace OnePF
{
	public class Inventory
	{
		readonly Dictionary<string, SkuDetails> skuDetails = new Dictionary<string, SkuDetails>();

		internal void AddSkuDetails(SkuDetails details) { skuDetails[details.Sku] = details; }

		public SkuDetails GetSkuDetails(string sku)
		{
			return skuDetails.TryGetValue(sku, out var details) ? details : null;
		}

		// The stand-in's inventory never holds a purchase.
		public Purchase GetPurchase(string sku) { return null; }
	}

	public class SkuDetails
	{
		public string Sku { get; private set; }
		public string Title { get; private set; }
		public string PriceValue { get; private set; }
		public string Json { get; private set; }

		/// <summary>
		/// Unlike the plug-in's store-sent details, the title here is the SKU itself and the price
		/// a bare number; price_amount_micros is that times a million, so 120 gives 120000000.
		/// </summary>
		internal SkuDetails(string sku, long price)
		{
			Sku = sku;
			Title = sku;
			PriceValue = price.ToString();
			Json = JsonSerializer.Serialize(new Dictionary<string, object> {
				{ "productId", sku }, { "title", sku }, { "price_amount_micros", price * 1000000 } });
		}
	}

	public class Purchase
	{
		public string Sku { get; set; }
		public string OrderId { get; set; }
		public string Token { get; set; }

		internal Purchase() { }

		public Purchase(string json)
		{
			if (string.IsNullOrEmpty(json)) return;
			var saved = new JSON(json);
			Sku = saved.ToString("Sku");
			OrderId = saved.ToString("OrderId");
			Token = saved.ToString("Token");
		}

		public string Serialize() { return JsonSerializer.Serialize(this); }
	}

	public class JSON
	{
		readonly JsonElement root;

		public JSON(string json) { root = JsonDocument.Parse(json).RootElement; }

		public string ToString(string key)
		{
			if (!root.TryGetProperty(key, out var value)) return null;
			if (value.ValueKind == JsonValueKind.Null) return null;
			return value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
		}
	}
}
