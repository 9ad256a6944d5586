using UnityEngine;

namespace Core.Utils
{
    public static class SlowDeviceCheck
    {
        private const int MIN_MEMORY_MB = 1024;
        private const int MIN_PROCESSORS = 2;

        /// <summary>
        /// True below a floor of memory or cores.
        /// </summary>
        public static bool IsSlowDevice()
        {
            return SystemInfo.systemMemorySize < MIN_MEMORY_MB || SystemInfo.processorCount < MIN_PROCESSORS;
        }
    }
}
