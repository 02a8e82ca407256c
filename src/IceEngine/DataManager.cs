using System.IO;
using UnityEngine;

namespace IceEngine
{
    /// <summary>
    /// Opens the save file and hands it to the parts of the game that load from it.
    /// </summary>
    public class DataManager
    {
        public const string SAVE_FILE = "savedata.bin";

        static DataManager instance;

        public static DataManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DataManager();
                }
                return instance;
            }
        }

        public void Load()
        {
            var storage = new BinaryStorage(Path.Combine(Application.persistentDataPath, SAVE_FILE));
            Configure.Instance.Load(storage);
            CharacterSetup.Instance.Load(storage);
        }
    }
}
