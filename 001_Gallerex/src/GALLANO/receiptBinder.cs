namespace Gallerex.GALLANO
{
	/// <summary>
	/// The receipt of the last store purchase on iOS, which the platform server checks in place of
	/// the Android token and order ID: the purchase record the bridge has just saved.
	/// </summary>
	public static class receiptBinder
	{
		public static string getReceiptID()
		{
			return DataStore.ReadPurchase();
		}
	}
}
