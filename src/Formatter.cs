using UnityEngine;

/// <summary>
/// Formats values for display.
/// </summary>
public static class Formatter
{
    /// <summary>
    /// Plain digits, so the text can be parsed back.
    /// </summary>
    public static string Money(int money)
    {
        return money.ToString();
    }

    /// <summary>
    /// Degrees Celsius, or Fahrenheit when the settings say so.
    /// </summary>
    public static string Temperature(short celsius)
    {
        if (Configure.Instance.TemperatureInFahrenheit)
        {
            return Mathf.RoundToInt(celsius * 1.8f + 32f) + " °F";
        }
        return celsius + " °C";
    }

    /// <summary>
    /// Meters, or feet when the settings say so.
    /// </summary>
    public static string Distance(short meters)
    {
        if (Configure.Instance.DistanceInFeet)
        {
            return Mathf.RoundToInt(meters * 3.28084f) + " ft";
        }
        return meters + " m";
    }
}
