using System.Collections.Generic;
using Kanga;

namespace KangaObjects
{
	[System.Serializable]
	public class Inventory : ServerObjectDocument
	{
		public Dictionary<string, int> balances;

		protected override void AddMappings()
		{
			base.AddMappings();
			AddMapping("balances", () => this.balances, false);
		}
	}
}
