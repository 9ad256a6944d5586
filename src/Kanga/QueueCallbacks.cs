/*
 * Groups a group name with callbacks for progress, finished and cached responses, and errors.
 */
using System;

namespace Kanga
{
    public class QueueCallbacks
    {
        public string group;
        public Action<ProgressDetail> progress;
        public Action<ResponseObjectHandler> finished;
        public Action<System.Collections.Hashtable> error;
        public Action<ResponseObjectHandler> cache;
    }
}
