// Stand-in of the Unity engine: screen, cursor, quality and render settings (nothing is drawn).
namespace UnityEngine
{
    public enum CursorMode { Auto, ForceSoftware }

    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static float dpi { get; set; } = 96f;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;

        /// <summary>
        /// Ignores its arguments; Unity changes the cursor.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    public static class QualitySettings
    {
        static int level;

        public static int antiAliasing { get; set; }
        public static int vSyncCount { get; set; } = 1;

        public static int GetQualityLevel() => level;
        /// <summary>
        /// Only stores the index; Unity also applies that level's settings.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
    }

    public static class RenderSettings
    {
        public static Color fogColor { get; set; }
        public static float fogDensity { get; set; }
        public static float fogStartDistance { get; set; }
        public static Material skybox { get; set; }
    }
}
