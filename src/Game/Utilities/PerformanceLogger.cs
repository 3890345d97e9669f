using System.Collections.Generic;
using System.Diagnostics;

namespace Game.Utilities
{
    /// <summary>Times named operations and logs how long each took.</summary>
    public static class PerformanceLogger
    {
        private static readonly Dictionary<string, Stopwatch> watches = new Dictionary<string, Stopwatch>();

        public static void StartLogger(string category, string name)
        {
            watches[category + "/" + name] = Stopwatch.StartNew();
        }

        /// <summary>An end without a start logs nothing.</summary>
        public static void EndLogger(string category, string name)
        {
            if (!watches.Remove(category + "/" + name, out var watch)) return;
            UnityEngine.Debug.LogFormat("[{0}] {1}: {2} ms", category, name, watch.ElapsedMilliseconds);
        }
    }
}
