/*
 * Turns off the SSAO and tilt-shift components and the camera depth texture. It re-applies this at
 * Start, on each SettingsBase save, and on the static Refresh, which reaches every live instance
 * through a shared delegate.
 */
using UnityEngine;

public class EffectToggle : MonoBehaviour {

    public MonoBehaviour SSAO;
    public MonoBehaviour tiltShift;

    public bool disableTiltshiftIn3rdPerson = false;

    static System.Action onRefresh = null;

    void Start() {
        SettingsBase.onSettingsSaved += RefreshSettings;
        onRefresh += RefreshSettings;
        RefreshSettings();
    }

    void OnDestroy() {
        SettingsBase.onSettingsSaved -= RefreshSettings;
        // Unsubscribing keeps the static delegate from calling destroyed components.
        onRefresh -= RefreshSettings;
    }

    public static void Refresh() {
        if (onRefresh != null) onRefresh();
    }

    void RefreshSettings() {
        
        if (SSAO) SSAO.enabled = false;
        if (tiltShift)
        {
            tiltShift.enabled = false;

        }

        Camera cam = GetComponent<Camera>();
        if (cam)
        {
            cam.depthTextureMode = DepthTextureMode.None;
        }
    }

}
