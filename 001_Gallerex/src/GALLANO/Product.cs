using System;
using System.Collections.Generic;

namespace Gallerex.GALLANO
{
	public enum GROUP_TYPE
	{
		NORMAL,
		REGULAR,
		REGULAR_SERIAL,
		VARIABLE_DAILY,
		TIMER_LIMITED_TIME,
		TIMER_LIMITED_TIME_LIMIT,
		CURRENCY_FREE,
		CURRENCY_FREE_SALE,
		AVAILABLE_SALES,
	}

	/// <summary>
	/// A paid-currency product. ProductID is the store's SKU; Serial is the platform's number for it.
	/// Group is linked once the product's group has been read, and stays null for a product in no
	/// group (GroupID 0).
	/// </summary>
	public class Product
	{
		public long Serial;
		public string ProductID;
		public string Name;
		public long Price;
		public long Amount;
		public long Free;
		public long GroupID;
		public ProductGroup Group;
	}

	/// <summary>
	/// A sale group of products: its kind, the local times it runs between and how many times one
	/// user may buy each of its products (0: no limit).
	/// </summary>
	public class ProductGroup
	{
		public long GroupID;
		public GROUP_TYPE TypeCode;
		public DateTime StartTime;
		public DateTime EndTime;
		public long PaymentCount;
		public List<Product> Products;
	}

	/// <summary>
	/// A user's paid currency: free is what was given, charge what was bought.
	/// </summary>
	public class Balance
	{
		public long free;
		public long charge;
	}
}
