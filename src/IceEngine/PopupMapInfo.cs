using NorvaDex;
using UnityEngine.UI;

namespace IceEngine
{
    /// <summary>
    /// Details of a map: its name, its picture and the competition length (none for 0 minutes).
    /// </summary>
    public class PopupMapInfo : PopupScreen
    {
        public Text mapName;
        public Text boutTime;
        public LoadLevelMap mapImage;

        public void Initialize(string mapId, int minutes)
        {
            mapName.text = Translate.String(CompetitionSetup.Instance.GetMapByID(mapId).mapName);
            boutTime.text = minutes > 0 ? minutes + " " + Translate.String("#MINUTES") : string.Empty;
            mapImage.LoadMapImage(mapId);
        }
    }
}
