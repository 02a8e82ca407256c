using UnityEngine;

/// <summary>
/// The user's rod at the hole. Put down, the lure sinks to its depth at the rod's speed and fishes
/// there until a fish bites; pulled up, it comes out. The fishing scene hears each change of the
/// rod's state.
/// </summary>
public class UserPlayerFishingLogic : PlayerFishingLogic
{
    RodState rodState;
    float fishGotAwayTime = -1f;
    float biteTime;
    Fishes biteSpecies;

    /// <summary>
    /// The item type of the equipped jig (0 mormushka, 1 balanced jig, 2 spoon).
    /// </summary>
    public int equippedJigType;

    /// <summary>
    /// Seconds the lure has fished at its depth; below zero while it still sinks.
    /// </summary>
    public float FishTimer { get; private set; }

    /// <summary>
    /// The species of the fish on the lure once one has bitten at its depth; 0 before.
    /// </summary>
    public Fishes Bite => FishTimer >= biteTime ? biteSpecies : 0;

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
        // A fish of a random species, as AIPlayer.RandomFish picks one, bites after 5 to 20 s.
        biteTime = Random.Range(5f, 20f);
        biteSpecies = (Fishes)(1 << Random.Range(0, FishStats.FISH_TYPE_COUNT));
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
