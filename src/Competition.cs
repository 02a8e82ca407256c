/*
 * Describes one fishing competition: map, time of day, season, type and length in minutes.
 * timeLeft counts seconds, and Free competitions get no limit. Instances come from defaults, typed
 * values, or uppercase strings parsed against the enums. TimeLeftString formats the remaining time
 * and caches the text per whole second.
 */
using System;
using UnityEngine;

public class Competition
{
    public int competitionTime = 5;
    public MapInformation mapInfo;
    public TimeOfDay timeOfDay;
    public CompetitionType competitionType;
    public Season season;
    /// <summary>
    /// Seconds remaining: minutes times 60, so 5 gives 300.
    /// </summary>
    public float timeLeft;
    public bool isTournament;
    public bool hasStarted;
    public bool interrupted;

    /// <summary>
    /// The cached text and the whole second it was built for let TimeLeftString rebuild the string
    /// only when that second changes.
    /// </summary>
    private string timeLeftString = "-";
    private int prevSeconds = -1;

    /// <summary>
    /// competitionType is not set here, so it keeps the enum's default value.
    /// </summary>
    public Competition()
    {
        mapInfo = CompetitionSetup.Instance.GetMapByID("Level_Forest_Lake");
        timeOfDay = TimeOfDay.Morning;
        season = Season.Winter;
        competitionTime = 5;
        timeLeft = competitionTime * 60;
    }

    public Competition(string map, TimeOfDay timeOfDay, CompetitionType competitionType, Season season, int competitionTime, bool isTorunament = false)
    {
        mapInfo = CompetitionSetup.Instance.GetMapByID(map);
        this.timeOfDay = timeOfDay;
        this.season = season;
        this.competitionType = competitionType;
        this.isTournament = isTorunament;
        // Free gets competitionTime -1 and timeLeft float.MaxValue, so the time never runs out.
        if (competitionType == CompetitionType.Free)
        {
            this.competitionTime = -1;
            this.timeLeft = float.MaxValue;
        }
        else
        {
            this.competitionTime = competitionTime;
            this.timeLeft = this.competitionTime * 60;
        }
    }

    /// <summary>
    /// Unrecognised timeOfDay or season strings leave those fields at their enum defaults. Unlike
    /// the typed constructor, Free is not special-cased here, so it gets a finite timeLeft.
    /// bool.Parse ignores case, and int.Parse throws on a non-numeric time.
    /// </summary>
    public Competition(string map, string timeOfDay, string competitionType, string season, string competitionTime, string isTournament = "FALSE")
    {
        mapInfo = CompetitionSetup.Instance.GetMapByID(map);
        this.isTournament = bool.Parse(isTournament);
        switch (timeOfDay)
        {
            case "MORNING":
                this.timeOfDay = TimeOfDay.Morning;
                break;
            case "NOON":
                this.timeOfDay = TimeOfDay.Noon;
                break;
            case "EVENING":
                this.timeOfDay = TimeOfDay.Evening;
                break;
            case "NIGHT":
                this.timeOfDay = TimeOfDay.Night;
                break;
        }
        bool parsed = false;
        var values = Enum.GetValues(typeof(CompetitionType));
        // Compares against uppercased enum names and casts the position i back, which assumes the
        // values run 0, 1, 2 in order.
        for (int i = 0; i < CompetitionSetup.COMPETITION_TYPES_AMOUNT; i++)
        {
            if (competitionType.Equals(values.GetValue(i).ToString().ToUpper()))
            {
                this.competitionType = (CompetitionType)i;
                parsed = true;
                break;
            }
        }
        if (!parsed)
        {
            Debug.LogWarning("Couldn't parse competition:" + competitionType + ", isTournament:" + this.isTournament);
        }
        switch (season)
        {
            case "AUTUMN":
                this.season = Season.Autumn;
                break;
            case "SPRING":
                this.season = Season.Spring;
                break;
            case "WINTER":
                this.season = Season.Winter;
                break;
        }
        this.competitionTime = int.Parse(competitionTime);
        this.timeLeft = this.competitionTime * 60;
    }

    /// <summary>
    /// Free keeps its float.MaxValue timeLeft, since it has no limit to restore.
    /// </summary>
    public void Restart()
    {
        if (competitionType != CompetitionType.Free)
        {
            timeLeft = competitionTime * 60;
        }
    }

    public string TimeLeftString
    {
        get
        {
            if (competitionType == CompetitionType.Free)
            {
                return "--:--";
            }
            // A negative timeLeft is written back as 0, so the display stops at 00:00.
            timeLeft = Mathf.Clamp(timeLeft, 0, float.MaxValue);
            TimeSpan t = TimeSpan.FromSeconds(timeLeft);
            if (prevSeconds != (int)t.TotalSeconds)
            {
                prevSeconds = (int)t.TotalSeconds;
                // For 75 s this gives "01:15". For 3725 s it gives "02:05", and the hours branch
                // makes it "1:02:05".
                timeLeftString = t.Minutes.ToString("D2") + ":" + t.Seconds.ToString("D2");
                if (t.Hours > 0)
                {
                    timeLeftString = t.Hours.ToString() + ":" + timeLeftString;
                }
            }
            return timeLeftString;
        }
    }

    public string TypeString
    {
        get
        {
            // The translation array is indexed by the enum's integer value, so its order must
            // follow CompetitionType.
            return CompetitionSetup.Instance.COMPETITION_TRANSLATIONS[(int)competitionType];
        }
    }
}
