/// <summary>
/// Kinds of weather, numbered from Sunny at 0 to HeavySnow at 4.
/// </summary>
public enum WeatherType
{
    Sunny,
    HalfCloudy,
    Cloudy,
    Snowing,
    HeavySnow
}
