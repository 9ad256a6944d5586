/*
 * Server document whose string-keyed integer balances are filled from the "balances" key on top of
 * the base mappings.
 */
using System.Collections.Generic;
using Kanga;

namespace KangaObjects
{
	[System.Serializable]
	public class Bank : ServerObjectDocument
	{
        public Dictionary<string, int> balances;

        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping("balances", () => this.balances, false);
        }
    }
}
