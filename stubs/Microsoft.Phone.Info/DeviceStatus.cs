// Stands in for Microsoft.Phone.Info.DeviceStatus: the memory figures, in bytes, read from the running process.
using System;
using System.Diagnostics;

namespace Microsoft.Phone.Info
{
    public static class DeviceStatus
    {
        public static long ApplicationCurrentMemoryUsage
        {
            get { return Environment.WorkingSet; }
        }

        public static long ApplicationPeakMemoryUsage
        {
            get { using (Process p = Process.GetCurrentProcess()) return p.PeakWorkingSet64; }
        }

        // The most memory the runtime lets this process use (physical memory or its container's limit).
        public static long ApplicationMemoryUsageLimit
        {
            get { return GC.GetGCMemoryInfo().TotalAvailableMemoryBytes; }
        }
    }
}
