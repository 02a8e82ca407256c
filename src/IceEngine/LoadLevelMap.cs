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

        /// <summary>
        /// An empty id means the current level.
        /// </summary>
        public void LoadMapImage(string levelId)
        {
            image.sprite = Resources.Load<Sprite>("Levels/Maps/" + (string.IsNullOrEmpty(levelId) ? Configure.Instance.ActiveLevel : levelId));
        }
    }
}
