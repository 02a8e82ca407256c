using UnityEngine;

/// <summary>
/// The in-game UI that hangs in front of the player in VR.
/// </summary>
public class VRIngameUI : MonoBehaviour
{
    public BattleModeTimerUI battleModeTimerUI;
}
