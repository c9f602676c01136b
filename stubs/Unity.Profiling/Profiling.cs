// Stand-in for Unity's Unity.Profiling namespace: it is imported by the program and nothing from it is used.
namespace Unity.Profiling
{
    internal static class ProfilingNamespace { }
}
