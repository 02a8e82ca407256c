using System;
using UnityEngine;

/// <summary>
/// A window of the equipment (the tackle box). One shows at a time.
/// </summary>
public class EquipmentPanel : MonoBehaviour
{
    static EquipmentPanel open;

    public event Action onWindowClose = () => { };

    public static bool PanelDisplaying => open;

    /// <summary>
    /// Shows the panel in place of the open one; null only closes the open one.
    /// </summary>
    public static void PanelOpen(EquipmentPanel panel)
    {
        if (open)
        {
            open.gameObject.SetActive(false);
            open.onWindowClose();
        }
        open = panel;
        if (panel)
        {
            panel.gameObject.SetActive(true);
        }
    }
}
