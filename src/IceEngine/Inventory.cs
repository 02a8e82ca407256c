namespace IceEngine
{
    /// <summary>
    /// The items and money a player owns.
    /// </summary>
    public class Inventory
    {
        public int Money { get; private set; }
    }
}
