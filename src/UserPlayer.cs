using UnityEngine;

/// <summary>
/// The player of this machine: it runs where it is sent and stops there, and fishes in the
/// fishing scene over the level.
/// </summary>
public class UserPlayer : Player
{
    const string FISHING_SCENE = "FishingScene";

    /// <summary>
    /// Whether the user stands where a hole may be drilled.
    /// </summary>
    public static bool InDrillableArea { get; private set; }

    public static void EnterDrillableArea(bool canDrill)
    {
        InDrillableArea = canDrill;
    }

    protected override void InitFishingLogic()
    {
        fishingLogic = gameObject.AddComponent<UserPlayerFishingLogic>();
    }

    public override void EnterFishing()
    {
        base.EnterFishing();
        ScreenManager.Instance.PushScene(FISHING_SCENE, true, false);
    }

    protected override void Update()
    {
        base.Update();

        if (myState == PlayerState.Running && navigation.remainingDistance <= navigation.stoppingDistance)
        {
            StopRunning();
            if (onReachedDestination != null)
            {
                onReachedDestination(this, myState);
            }
        }
    }
}
