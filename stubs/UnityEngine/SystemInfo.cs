// Stands in for UnityEngine.SystemInfo: the memory of the machine it runs on.
namespace UnityEngine
{
    public static class SystemInfo
    {
        // In megabytes.
        public static int systemMemorySize
        {
            get { return (int)(System.GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
        }
    }
}
