namespace KangaObjects
{
	/// <summary>
	/// The player's items: a document of balances by code, read as a Bank's are.
	/// </summary>
	[System.Serializable]
	public class Inventory : Bank
	{
	}
}
