using UnityEngine;
using UnityEngine.UI;

namespace IceEngine
{
    /// <summary>
    /// Shows a level's map picture.
    /// </summary>
    public class LoadLevelMap : MonoBehaviour
    {
        public Image image;

        public void LoadMapImage(string levelId)
        {
            image.sprite = Resources.Load<Sprite>("Levels/Maps/" + levelId);
        }
    }
}
