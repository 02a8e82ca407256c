namespace IceEngine
{
    /// <summary>
    /// The local user's player data.
    /// </summary>
    public class UserPlayerConfigure
    {
        static UserPlayerConfigure instance;

        public static UserPlayerConfigure Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new UserPlayerConfigure();
                }
                return instance;
            }
        }

        /// <summary>
        /// The player's name, shown to other players online.
        /// </summary>
        public static string UserName = "Player";

        public Inventory UserInventory { get; } = new Inventory();
    }
}
