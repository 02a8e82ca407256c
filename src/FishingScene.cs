using System;
using UnityEngine;

/// <summary>
/// The screen at the user's ice hole, over the level while the user's player fishes: the camera,
/// the water, the line, the depth meter, the rod and the jig controls. The line follows the
/// player's rod: it moves down and rests in the water until the rod is pulled up, then comes up to
/// the camera, with the fish that bit hanging on it. Closing the screen ends the player's fishing,
/// and the player leaving its hole closes the screen.
/// </summary>
public class FishingScene : GameScreen
{
    /// <summary>
    /// Told the player's rod state each time it is set.
    /// </summary>
    public static Action<PlayerFishingLogic.RodState> rodStateChanged = state => { };

    public Camera sceneCamera;
    public GameObject water;
    public AudioSource audioSource;
    public Ripples ripples;
    public DepthMeter depthMeter;
    public RodMovement rodMovement;
    public JigControls JigControls;
    public LineControllerBase lineController;

    bool lureResting;
    Player player;

    public UserPlayerFishingLogic playerLogic { get; private set; }

    /// <summary>
    /// The caught fish hanging on the line, until it is taken off or let go.
    /// </summary>
    public GameObject HangingFish { get; set; }

    public bool HasFishHanging => HangingFish;

    /// <summary>
    /// True from the pull-up until the jig is before the camera.
    /// </summary>
    public bool IsBusy { get; private set; }

    public bool InDrillAnimation => Configure.Instance.CurrentLevel.LocalPlayer.CurrentState == Player.PlayerState.Drilling;

    void Awake()
    {
        player = Configure.Instance.CurrentLevel.LocalPlayer;
        playerLogic = (UserPlayerFishingLogic)player.FishingLogic;
        player.onExitFishing += OnExitFishing;
    }

    public override void Start()
    {
        base.Start();
        lineController.Initialize(this);
    }

    public override void OnEnable()
    {
        base.OnEnable();
        rodStateChanged += RodStateChanged;
    }

    void OnDisable()
    {
        rodStateChanged -= RodStateChanged;
    }

    void OnDestroy()
    {
        player.onExitFishing -= OnExitFishing;
        player.ExitFishing();
    }

    void OnExitFishing(Player fisher, Player.PlayerState state)
    {
        ExitScene();
    }

    public override void Update()
    {
        base.Update();
        if (playerLogic.MyRodState == PlayerFishingLogic.RodState.Up)
        {
            lineController.UpdateLineUp();
        }
        else if (lureResting)
        {
            lineController.UpdateLineDown();
        }
        else
        {
            lineController.UpdateInTransition();
        }
    }

    void LateUpdate()
    {
        if (HasFishHanging)
        {
            // The fish hangs from the lure.
            HangingFish.transform.position = lineController.Lure.position;
        }
    }

    void RodStateChanged(PlayerFishingLogic.RodState state)
    {
        if (state != PlayerFishingLogic.RodState.Up)
        {
            return;
        }
        lureResting = false;
        float reelTime = rodMovement.Depth / rodMovement.MetersPerSecond;
        if (playerLogic.Bite != 0)
        {
            // The fish that bit is wound in from the depth and hangs on the line.
            HangingFish = Instantiate(Resources.Load<GameObject>(playerLogic.Bite.ToString()));
            HangingFish.transform.SetParent(transform, false);
            lineController.PullUp(HangingFish, false, reelTime, UnityEngine.Random.Range(100f, 2000f));
            return;
        }
        // The lure is wound in from its depth, then shown before the camera.
        IsBusy = true;
        lineController.PullUp(null, false, reelTime, 0f);
    }

    public void MoveDepthIndicator(float delta)
    {
        depthMeter.MoveIndicator(delta);
    }

    /// <summary>
    /// Takes the hanging fish off the hook and keeps it; false when none hangs.
    /// </summary>
    public bool RemoveFish()
    {
        bool hanging = HasFishHanging;
        HangingFish = null;
        return hanging;
    }

    /// <summary>
    /// Lets the hanging fish go back into the water; false when none hangs.
    /// </summary>
    public bool ReleaseFish()
    {
        if (!HasFishHanging)
        {
            return false;
        }
        Destroy(HangingFish);
        ripples.Emit(water.transform.position, 1f);
        return RemoveFish();
    }

    void ZoomedToJig()
    {
        IsBusy = false;
        JigControls.gameObject.SetActive(true);
    }

    void PutDownComplete()
    {
        lureResting = true;
    }

    void ExitScene()
    {
        ScreenManager.Instance.Back();
    }
}
