namespace KangaObjects
{
	/// <summary>
	/// Runs a search for a specific item code in the Inventory balances dictionary.
	/// Returns zero if the code is not found.
	/// </summary>
	/// <param name="code">Item code as defined in Inventory.balances</param>
	/// <returns>Item quantity (an integer) or zero if the code is not found</returns>
	public static class InventoryExtensions
	{
		public static int GetInventoryItemBalance( this Inventory obj, string code )
		{
			var balance = 0;
			// Zero is also returned when balances itself is null.
			if ( obj.balances != null && obj.balances.ContainsKey( code ) )
			{
				balance = obj.balances[ code ];
			}
			return balance;
		}
	}
}
