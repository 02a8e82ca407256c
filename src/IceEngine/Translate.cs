/*
 * Looks up display text for "#KEY" strings in the table of the current language. Load picks that
 * table by language code and falls back to English when the code has no entry. String maps a key
 * through the table and hands back the key itself when it is null or missing, so text without a
 * translation still shows as it is. Languages lists only English, so every Load lands on the
 * English table.
 */
using System.Collections.Generic;

namespace IceEngine
{
    /// <summary>
    /// Translations of the "#KEY" strings. English is the language that ships; an unknown key
    /// comes back unchanged.
    /// </summary>
    public static class Translate
    {
        /// <summary>
        /// Entries holding {0} are format patterns. String returns them with the placeholder
        /// unfilled, so the caller must format them. For example, "#STARTING_IN" formatted with 5
        /// gives "Starting in 5".
        /// </summary>
        static readonly Dictionary<string, string> English = new Dictionary<string, string>
        {
            { "#ON", "On" },
            { "#OFF", "Off" },
            { "#ON_PROPER", "On" },
            { "#OFF_PROPER", "Off" },
            { "#READY", "Ready" },
            { "#START", "Start" },
            { "#SAVE", "Save" },
            { "#CREATE_GAME", "Create game" },
            { "#FISH_FIGHTS", "Fish fights" },
            { "#MINUTE", "minute" },
            { "#MINUTES", "minutes" },
            { "#STARTING_IN", "Starting in {0}" },
            { "#STARTING_IN_MINUTES", "Starting in {0} minutes" },
            { "#POPUP_TITLE_LEAVE_LOBBY", "Leave lobby" },
            { "#POPUP_LEAVE_LOBBY", "Do you want to leave the lobby?" },
            { "#STORM_STAGE_PRESHRINK", "The storm is coming" },
            { "#STORM_STAGE_SHRINKING", "The storm is closing in" },
            { "#STORM_WARNING_ABOUT_TO_SHRINK", "The storm is about to close in!" },
            { "#STORM_WARNING_MOVE_OUT", "Get out of the storm!" },
            { "#CONTROLLER_RAISE_JIG", "Raise jig" },
            { "#CONTROLLER_LOWER_JIG", "Lower jig" },
            { "#RELEASE_FISH", "Release fish" },
            { "#AUTUMN", "Autumn" },
            { "#WINTER", "Winter" },
            { "#SPRING", "Spring" },
            { "#MORNING", "Morning" },
            { "#NOON", "Noon" },
            { "#EVENING", "Evening" },
            { "#NIGHT", "Night" },
            { "#COMPETITION_TOTAL_WEIGHT", "Total weight" },
            { "#COMPETITION_FREE", "Free fishing" },
            { "#COMPETITION_TOTAL_AMOUNT", "Total amount" },
            { "#COMPETITION_ONLY_PERCH_QUANTITY", "Perch amount" },
            { "#COMPETITION_ONLY_RUFFE_QUANTITY", "Ruffe amount" },
            { "#COMPETITION_ONLY_PIKE_QUANTITY", "Pike amount" },
            { "#COMPETITION_BIGGEST_FISH", "Biggest fish" },
            { "#COMPETITION_THREE_BIGGEST", "Three biggest" },
            { "#COMPETITION_MOST_SPECIES", "Most species" },
            { "#COMPETITION_ONLY_PERCH", "Perch weight" },
            { "#COMPETITION_ONLY_TROUT", "Trout weight" },
            { "#COMPETITION_ONLY_PIKE", "Pike weight" },
            { "#COMPETITION_ONLY_MORMUSHKA", "Mormushka only" },
            { "#COMPETITION_ONLY_BALANCED", "Balanced jigs only" },
            { "#COMPETITION_ONLY_SMELT", "Smelt weight" },
            { "#COMPETITION_TOTAL_AMOUNT_SMELT", "Smelt amount" },
            { "#COMPETITION_ONLY_PERCH_BASS", "Perch and bass weight" },
            { "#COMPETITION_INFO_TOTAL_WEIGHT", "The heaviest total catch wins." },
            { "#COMPETITION_INFO_FREE", "Fish freely with no time limit." },
            { "#COMPETITION_INFO_TOTAL_AMOUNT", "The most fish wins." },
            { "#COMPETITION_INFO_ONLY_PERCH_QUANTITY", "The most perch wins." },
            { "#COMPETITION_INFO_ONLY_RUFFE_QUANTITY", "The most ruffe wins." },
            { "#COMPETITION_INFO_ONLY_PIKE_QUANTITY", "The most pike wins." },
            { "#COMPETITION_INFO_BIGGEST_FISH", "The heaviest single fish wins." },
            { "#COMPETITION_INFO_THREE_BIGGEST", "The heaviest three fish win." },
            { "#COMPETITION_INFO_MOST_SPECIES", "The most different species wins." },
            { "#COMPETITION_INFO_ONLY_PERCH", "Only perch count, by weight." },
            { "#COMPETITION_INFO_ONLY_TROUT", "Only trout and salmon count, by weight." },
            { "#COMPETITION_INFO_ONLY_PIKE", "Only pike count, by weight." },
            { "#COMPETITION_INFO_ONLY_MORMUSHKA", "Fish with mormushka jigs only." },
            { "#COMPETITION_INFO_ONLY_BALANCED", "Fish with balanced jigs only." },
            { "#COMPETITION_INFO_ONLY_SMELT", "Only smelt count, by weight." },
            { "#COMPETITION_INFO_TOTAL_AMOUNT_SMELT", "The most smelt wins." },
            { "#COMPETITION_INFO_ONLY_PERCH_BASS", "Only perch and bass count, by weight." },
        };

        /// <summary>
        /// Maps a language code to its table. Lookups use the default case-sensitive string
        /// comparer, so "EN" is not "en" and falls back to English.
        /// </summary>
        static readonly Dictionary<string, Dictionary<string, string>> Languages = new Dictionary<string, Dictionary<string, string>>
        {
            { "en", English },
        };

        /// <summary>
        /// The table that String reads. It starts as English so lookups work before any Load call.
        /// Being static, it is shared by the whole game.
        /// </summary>
        static Dictionary<string, string> table = English;

        /// <summary>
        /// Loads the table of a language code; a language without a table falls back to English.
        /// </summary>
        public static void Load(string language)
        {
            // On a miss, TryGetValue writes null into table, so the reset below is needed or
            // String would throw on its next lookup. A null language throws here instead of
            // falling back.
            if (!Languages.TryGetValue(language, out table))
            {
                table = English;
            }
        }

        public static string String(string key)
        {
            string text;
            // The null check must come first because TryGetValue throws on a null key.
            // String("#WINTER") gives "Winter", String("Hello") gives "Hello", and String(null)
            // gives null.
            return key != null && table.TryGetValue(key, out text) ? text : key;
        }
    }
}
