/*
 * Server document for a currency: purchase rules, singular and plural names, code, amount gifted
 * at registration and image URL, each filled from a snake_case server key after the base mappings.
 */
namespace KangaObjects
{
	[System.Serializable]
	public class Currency : Kanga.ServerObjectDocument
	{
		public PurchaseRule[] purchaseRules;
		public string name;
		public string plural;
		public string code;
		public int giftedAtRegistration;
		public string imageUrl;

		protected override void AddMappings()
		{
			base.AddMappings();
			AddMapping( "purchase_rules", () => this.purchaseRules, false );
			AddMapping( "name", () => this.name, false );
			AddMapping( "plural", () => this.plural, false );
			AddMapping( "code", () => this.code, false );
			AddMapping( "gifted_at_registration", () => this.giftedAtRegistration, false );
			AddMapping( "image_url", () => this.imageUrl, false );
		}
	}
}
