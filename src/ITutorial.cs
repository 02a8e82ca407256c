/// <summary>
/// A live training system; the active one is Game.ActiveTutorial.
/// </summary>
public interface ITutorial
{
}
