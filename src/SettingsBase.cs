using System;
using IceEngine;
using UnityEngine;

/// <summary>
/// The settings screen; listeners refresh themselves when the settings are saved.
/// </summary>
public class SettingsBase : MonoBehaviour
{
    public static Action onSettingsSaved;

    /// <summary>
    /// Saves the settings and the character into the save file, then tells the listeners.
    /// </summary>
    public void Save()
    {
        DataManager.Instance.Save();
        if (onSettingsSaved != null)
        {
            onSettingsSaved();
        }
    }
}
