using System;
using Core.Utils;

namespace Kanga
{
    public class AuthDetails
    {
        /// <summary>
        /// Empty until a player signs in; sign-in is the backend's and is not rebuilt.
        /// </summary>
        public string authPlayerId;
    }

    public class Server : MonoSingleton<Server>
    {
        public AuthDetails AuthDetails { get; } = new AuthDetails();

        protected override void Init()
        {
        }

        /// <summary>
        /// Whole hours between local time and UTC.
        /// </summary>
        public long GetUTCOffset()
        {
            return (long)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalHours;
        }
    }
}
