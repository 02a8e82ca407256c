/*
 * Holds the setup choices in one instance made on first use and turns enum names into display
 * text. Each translation property builds a new array on every read, keying each name in upper case
 * after a prefix, so Season.Winter with "#" looks up "#WINTER". The arrays follow enum value
 * order, the same order DaytimeLightController relies on when it lights group i for TimeOfDay
 * value i.
 */
using System;

/// <summary>
/// The competition settings chosen in the setup screens, the map table and the translated names
/// of competition types, seasons and times of day.
/// </summary>
public class CompetitionSetup
{
    public enum TimeOfDay { Morning, Noon, Evening, Night }

    public enum Season { Autumn, Winter, Spring }

    public const int COMPETITION_TYPES_AMOUNT = 17;

    public readonly int[] BOUT_TIMES = { 1, 3, 5, 10, 15, 20, 30, 60 };

    /// <summary>
    /// Competition length in seconds.
    /// </summary>
    public int competitionTime = 5 * 60;
    public CompetitionType competitionType;

    static CompetitionSetup instance;

    readonly MapInformation[] maps =
    {
        new MapInformation("Level_Forest_Lake", "Forest Lake"),
        new MapInformation("Level_Duck_Pond", "Duck Pond"),
    };

    public static CompetitionSetup Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new CompetitionSetup();
            }
            return instance;
        }
    }

    public string[] COMPETITION_TRANSLATIONS => TranslateAll(Enum.GetNames(typeof(CompetitionType)), "#COMPETITION_");

    public string[] COMPETITION_INFO_TRANSLATIONS => TranslateAll(Enum.GetNames(typeof(CompetitionType)), "#COMPETITION_INFO_");

    public string[] SEASONS => TranslateAll(Enum.GetNames(typeof(Season)), "#");

    public string[] DAY_TIME => TranslateAll(Enum.GetNames(typeof(TimeOfDay)), "#");

    /// <summary>
    /// Gives the default value when no map has that id.
    /// </summary>
    public MapInformation GetMapByID(string mapId)
    {
        return Array.Find(maps, map => map.mapId == mapId);
    }

    /// <summary>
    /// Hands out the table itself, not a copy.
    /// </summary>
    public MapInformation[] GetMaps()
    {
        return maps;
    }

    static string[] TranslateAll(string[] names, string keyPrefix)
    {
        return Array.ConvertAll(names, name => Translate.String(keyPrefix + name.ToUpper()));
    }
}
