/*
 * Tells subscribers of InventoryFetched that the inventory was fetched and whether it came from
 * cache.
 */
using System;

namespace Core.Events
{
    public static class InventoryEvents
    {
        public static Action<bool> InventoryFetched;

        public static void SendInventoryFetchedEvent(bool fromCache)
        {
            if (InventoryFetched != null)
            {
                InventoryFetched(fromCache);
            }
        }
    }
}
