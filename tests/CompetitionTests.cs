/*
 * Tests the Competition model: the enum-typed and the upper-case string constructors, how minutes
 * turn into the clock, Restart, and the time-left text. A Free competition has no clock at all:
 * time −1, an endless timeLeft and a dashed display.
 */
using static CompetitionSetup;
using Xunit;

public class CompetitionTests
{
    [Fact]
    public void TypedConstructorTimesTheCompetitionUnlessFree()
    {
        var timed = new Competition("Level_Duck_Pond", TimeOfDay.Night, CompetitionType.Only_Pike, Season.Spring, 10);
        Assert.Equal("Level_Duck_Pond", timed.mapInfo.mapId);
        // The constructor's 10 minutes become 600 seconds on the clock.
        Assert.Equal(600f, timed.timeLeft);
        Assert.Equal("10:00", timed.TimeLeftString);

        var free = new Competition("Level_Forest_Lake", TimeOfDay.Noon, CompetitionType.Free, Season.Winter, 10);
        Assert.Equal(-1, free.competitionTime);
        Assert.Equal(float.MaxValue, free.timeLeft);
        Assert.Equal("--:--", free.TimeLeftString);
    }

    [Fact]
    public void StringConstructorParsesTheUpperCaseNames()
    {
        // The sixth string, "TRUE", sets isTournament; with only five strings it stays false.
        var competition = new Competition("Level_Forest_Lake", "EVENING", "ONLY_PERCH_BASS", "AUTUMN", "15", "TRUE");

        Assert.Equal("Forest Lake", competition.mapInfo.mapName);
        Assert.Equal(TimeOfDay.Evening, competition.timeOfDay);
        Assert.Equal(CompetitionType.Only_Perch_Bass, competition.competitionType);
        Assert.Equal(Season.Autumn, competition.season);
        // "15" minutes gives 900 seconds.
        Assert.Equal(900f, competition.timeLeft);
        Assert.True(competition.isTournament);
        Assert.Equal("Perch and bass weight", competition.TypeString);
    }

    [Fact]
    public void StringConstructorKeepsTheFirstTypeForAnUnknownName()
    {
        // "FISHING" names no competition type, so the first type, Total_Weight, is kept.
        var competition = new Competition("Level_Forest_Lake", "NOON", "FISHING", "WINTER", "5");

        Assert.Equal(CompetitionType.Total_Weight, competition.competitionType);
        Assert.Equal("Total weight", competition.TypeString);
        Assert.False(competition.isTournament);
    }

    [Fact]
    public void RestartRefillsTheClockExceptInFree()
    {
        var timed = new Competition("Level_Forest_Lake", TimeOfDay.Noon, CompetitionType.Total_Amount, Season.Winter, 3);
        timed.timeLeft = 12f;
        // Restart refills the clock from the competition's minutes: 3 minutes gives 180 s,
        // whatever time was left.
        timed.Restart();
        Assert.Equal(180f, timed.timeLeft);

        var free = new Competition("Level_Forest_Lake", TimeOfDay.Noon, CompetitionType.Free, Season.Winter, 3);
        free.timeLeft = 12f;
        free.Restart();
        Assert.Equal(12f, free.timeLeft);
    }

    [Fact]
    public void TimeLeftStringShowsHoursAndNeverGoesNegative()
    {
        var competition = new Competition("Level_Forest_Lake", TimeOfDay.Noon, CompetitionType.Total_Weight, Season.Winter, 90);
        competition.timeLeft = 3725f;
        // 3725 s = 1 h 2 min 5 s. Hours are shown unpadded, and minutes and seconds with two
        // digits each.
        Assert.Equal("1:02:05", competition.TimeLeftString);

        competition.timeLeft = -4f;
        Assert.Equal("00:00", competition.TimeLeftString);
        // A negative clock shows "00:00" and reads 0 afterwards, so it is clamped no later than
        // when the text is read.
        Assert.Equal(0f, competition.timeLeft);
    }
}
