// Stand-in for the analytics service's super properties (TBGrowTool.SuperProperties): values attached to
// every later analytics event. Records each pair with UnityEngine.EngineHost.Record.
using UnityEngine;

namespace TBGrowTool
{
    public static class SuperProperties
    {
        public static void Add(string key, string value)
        {
            EngineHost.Record("SuperProperties.Add(" + key + ", " + value + ")");
        }
    }
}
