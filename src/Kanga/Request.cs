using System;
using System.Collections;
using System.Collections.Generic;
using Core.Utils;
using UnityEngine;

namespace Kanga
{
	public class CacheSearchCriteria
	{
		public Type type;
		public Dictionary<string, string> fieldData = new Dictionary<string, string>();
		public bool includeInServerResponse;
	}

    /// <summary>
    /// Only fields without NonSerialized are serialized. The rest hold per-run cache and queue
    /// options.
    /// </summary>
    [System.Serializable]
    public class Request
    {
        public string endpoint;
        public string uriObject;
        public string action;
        public string requestHash;  // determine UID of this request - based on endpoint, uriObject, args and time
        public string method = "GET";
        public long utcOffset;   //hours between local time and UTC. used to help calculations for day dependents (daily reward, life system)

        public RequestData requestData = new RequestData();
        
        [NonSerialized] public Hashtable unAuthPayload; // hashtable that gets converted into a URI gatewayArgs field
        [NonSerialized] public string[] cacheObjectIDs; // used for requesting specific objects when collections from the cache on response. requires at least one object cached
        [NonSerialized] public CacheSearchCriteria hitCacheSearch;
        [NonSerialized] public CacheSearchCriteria[] helperCacheSearch;  // optionally can be used to make parse additional response.args supported tables into the backend cache for future use.
        [NonSerialized] public bool requireCacheDependencies = true;
        [NonSerialized] public bool cacheToDisk; // this request response will be cached to the local disk
        [NonSerialized] public bool doHeadRequest; // set this flag to only get the headers in the response, works with combination with cacheToDisk to update cache metadata
        [NonSerialized] public long cachedTimestamp; // set to > 0 if this request was satisfied by a cached request            
        [NonSerialized] public bool retryRequestFromDisk; // if the request fails due to no connectivity, attempt to pull the response from the local cache
        [NonSerialized] public bool onlyUseCache; // pulls a response from the local cache without doing a http hit
        [NonSerialized] public bool ignoreFrozenRequestsFlag; // if flag is on, the frozen flag doesnt get checked for queue preparations

        /// <summary>
        /// Needs Server.Instance to exist. Without an authenticated player ID, the request is
        /// limited to the cache.
        /// </summary>
        public Request()
        {
            utcOffset = Server.Instance.GetUTCOffset();
            onlyUseCache = string.IsNullOrEmpty(Server.Instance.AuthDetails.authPlayerId);
        }
    }


    [System.Serializable]
    public class RequestData
    {
        public string uri;
        public Hashtable args = new Hashtable();
        /// <summary>
        /// Set to epoch milliseconds when the object is created.
        /// </summary>
        public long time = Date.GetEpochTimeMills();

        /// <summary>
        /// Uses the keys "args", "time" and "uri". FromHashtable reads the same keys back, so they
        /// must stay in step.
        /// </summary>
        public Hashtable GenerateHashTable()
        {
            var table = new Hashtable();
            table.Add("args", args);
            table.Add("time", time);
            table.Add("uri", uri);

            return table;
        }

        public void FromHashtable(Hashtable table)
        {
            // Becomes null if "args" is not a Hashtable.
            args = table["args"] as Hashtable;
            // Unboxing requires "time" to hold a boxed long. A missing or otherwise typed value
            // throws.
            time = (long)table["time"];
            uri = (string)table["uri"];
        }

        public string GetJson()
        {
            return JSON.JsonEncode(GenerateHashTable());
        }
    }

    public class AuthPayload
    {
        public string install_id;
        public string game_id;
        public string game_edition_id;
        public string game_edition_version;
        public string request_data;
    }
}
