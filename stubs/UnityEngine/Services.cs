// Stand-in of the Unity engine: crash reporting service (does nothing) and the analytics namespace (the game has its own Analytics).
namespace UnityEngine.CrashLog
{
    public static class CrashReporting
    {
        public static void Init(string cloudProjectId, string appVersion, string appName) { }
    }
}

// Namespaces of a referenced assembly exist only with a type in them; this one is empty otherwise.
namespace UnityEngine.Analytics { internal static class NamespaceMarker { } }
