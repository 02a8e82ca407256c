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
}
