using System;
using UnityEngine;

/// <summary>
/// The settings screen; listeners refresh themselves when the settings are saved.
/// </summary>
public class SettingsBase : MonoBehaviour
{
    public static Action onSettingsSaved;
}
