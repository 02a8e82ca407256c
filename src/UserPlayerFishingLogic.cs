using UnityEngine;

/// <summary>
/// The user's rod at the hole. Put down, the lure sinks to its depth at the rod's speed and fishes
/// there; pulled up, it comes out. The fishing scene hears each change of the rod's state.
/// </summary>
public class UserPlayerFishingLogic : PlayerFishingLogic
{
    RodState rodState;
    float fishGotAwayTime = -1f;

    /// <summary>
    /// The item type of the equipped jig (0 mormushka, 1 balanced jig, 2 spoon).
    /// </summary>
    public int equippedJigType;

    /// <summary>
    /// Seconds the lure has fished at its depth; below zero while it still sinks.
    /// </summary>
    public float FishTimer { get; private set; }

    public RodState MyRodState
    {
        get { return rodState; }
        private set
        {
            rodState = value;
            FishingScene.rodStateChanged(value);
        }
    }

    void Update()
    {
        if (rodState == RodState.Down)
        {
            FishTimer += Time.deltaTime;
        }
    }

    public void PutDown(float metersPerSecond, float depth)
    {
        FishTimer = -depth / metersPerSecond;
        MyRodState = RodState.Down;
    }

    public void PullUp()
    {
        MyRodState = RodState.Up;
    }

    /// <summary>
    /// When a fish last got away from the lure; -1 for none since it went down.
    /// </summary>
    public void SetFishGotAwayTime(float time)
    {
        fishGotAwayTime = time;
    }
}
