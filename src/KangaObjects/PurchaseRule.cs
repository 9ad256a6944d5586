/*
 * Declares a server document that adds no mappings, so FromHashtable fills only its id.
 */
namespace KangaObjects
{
	[System.Serializable]
	public class PurchaseRule : Kanga.ServerObjectDocument
	{
	}
}
