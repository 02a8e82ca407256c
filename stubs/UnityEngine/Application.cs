// Stand-in of the Unity engine: the application, its data folder and its language.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public enum StackTraceLogType { None, ScriptOnly, Full }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        static string dataPath = Path.Combine(Path.GetTempPath(), "unity-standin");

        // Settable by the host; the folder is created when it is asked for.
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(dataPath); return dataPath; }
            set { dataPath = value; }
        }

        public static string version { get; set; } = "1.0";
        public static int targetFrameRate { get; set; } = -1;

        // The language of CultureInfo.CurrentUICulture, English when Unity has no name for it.
        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentUICulture;
                while (!culture.IsNeutralCulture && !culture.Parent.Equals(CultureInfo.InvariantCulture))
                    culture = culture.Parent;
                string name = culture.EnglishName.Replace(" ", "").Replace("(", "").Replace(")", "");
                return Enum.TryParse(name, out SystemLanguage language) && Enum.IsDefined(language) ? language : SystemLanguage.English;
            }
        }

        public static void SetStackTraceLogType(LogType logType, StackTraceLogType stackTraceType) { }
    }
}
