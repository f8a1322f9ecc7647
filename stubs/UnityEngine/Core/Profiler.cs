// Stand-in for the Unity engine: Profiler's memory counters, read from the .NET runtime.
namespace UnityEngine
{
    public static class Profiler
    {
        public static uint GetTotalAllocatedMemory()
        {
            return (uint)System.Math.Min(System.GC.GetTotalMemory(false), uint.MaxValue);
        }

        public static uint GetTotalReservedMemory()
        {
            return (uint)System.Math.Min(System.GC.GetGCMemoryInfo().HeapSizeBytes, uint.MaxValue);
        }
    }
}
