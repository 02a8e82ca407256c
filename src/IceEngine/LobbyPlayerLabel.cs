using UnityEngine;

namespace IceEngine
{
    /// <summary>
    /// A player's line in the lobby list, with a ready mark.
    /// </summary>
    public class LobbyPlayerLabel : ListItemButton
    {
        public uint playerNetID;
        public GameObject readyMark;

        public bool Checked
        {
            get { return readyMark.activeSelf; }
            set { readyMark.SetActive(value); }
        }
    }
}
