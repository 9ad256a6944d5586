/*
 * Tells subscribers of ProductsFetched that products were fetched; with none, nothing happens.
 */
using System;

namespace Core.Events
{
    public static class MarketEvents
    {
        public static Action ProductsFetched;

        public static void SendProductsFetchedEvent()
        {
            if (ProductsFetched != null)
            {
                ProductsFetched();
            }
        }
    }
}
