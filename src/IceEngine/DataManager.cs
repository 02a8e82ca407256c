using System.IO;
using UnityEngine;

namespace IceEngine
{
    /// <summary>
    /// Opens the save file and hands it to the parts of the game that load from it and save into it.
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

        BinaryStorage Storage => new BinaryStorage(Path.Combine(Application.persistentDataPath, SAVE_FILE));

        public void Load()
        {
            BinaryStorage storage = Storage;
            Configure.Instance.Load(storage);
            CharacterSetup.Instance.Load(storage);
        }

        public void Save()
        {
            BinaryStorage storage = Storage;
            Configure.Instance.Save(storage);
            CharacterSetup.Instance.Save(storage);
        }
    }
}
