using System;
using System.Collections;
using IceEngine;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// A fisher on the ice, the user or an AI: runs with its NavMeshAgent, drills a hole where it
/// stands and fishes in it. Disabled until the competition starts.
/// </summary>
public class Player : NetworkBehaviour
{
    public enum PlayerState { Idle, Running, Drilling, Fishing, Disabled }

    /// <summary>
    /// The least water under the ice, in metres, where a hole is worth drilling.
    /// </summary>
    public const float MIN_WATER_DEPTH = 0.2f;

    public float runSpeed = 5f;
    public Transform hatHolder;
    public string playerName;

    public Action<Player, PlayerState> onReachedDestination;
    public event Action<Player, PlayerState> onExitFishing;

    protected PlayerState myState = PlayerState.Disabled;
    protected LevelScene level;
    protected Transform myTransform;
    protected NavMeshAgent navigation;
    protected NavMeshObstacle navObstacle;
    protected Animator animator;
    protected IceDrill drill;
    protected PlayerFishingLogic fishingLogic;
    protected Vector3 destinationPosition;
    protected float destinationDistance;
    protected float waterDepth;

    public Inventory Inventory { get; private set; }
    public PlayerState CurrentState => myState;
    public PlayerFishingLogic FishingLogic => fishingLogic;
    public bool inFishingState => myState == PlayerState.Fishing;
    /// <summary>
    /// Whether the player is inside the fishing hut.
    /// </summary>
    public bool IsInHut { get; set; }
    protected DrillHole MyHole { get; set; }

    void Awake()
    {
        level = Configure.Instance.CurrentLevel;
        myTransform = transform;
        navigation = GetComponent<NavMeshAgent>();
        navObstacle = GetComponent<NavMeshObstacle>();
        animator = GetComponentInChildren<Animator>();
        drill = GetComponentInChildren<IceDrill>();
        Inventory = new Inventory();
    }

    void OnEnable()
    {
        LevelScene.OnCompetitionStart += OnCompetitionStart;
    }

    void OnDisable()
    {
        LevelScene.OnCompetitionStart -= OnCompetitionStart;
        if (Configure.Instance.IsOnline && level && level.LocalPlayer != this)
        {
            level.RemovePlayer(this);
        }
    }

    protected virtual void Start()
    {
        InitFishingLogic();
        // Online, the players of the other machines join the level as they appear.
        if (Configure.Instance.IsOnline && level.LocalPlayer != this)
        {
            level.AddPlayer(this);
        }
    }

    protected virtual void Update()
    {
        // The agent walks only while the player runs.
        if (navigation.enabled)
        {
            navigation.speed = myState == PlayerState.Running ? runSpeed : 0f;
        }
    }

    protected virtual void InitFishingLogic()
    {
        fishingLogic = gameObject.AddComponent<PlayerFishingLogic>();
    }

    protected virtual void OnCompetitionStart()
    {
        myState = PlayerState.Idle;
    }

    /// <summary>
    /// Runs to the point unless the player is disabled, drilling or fishing, leaving its hole free.
    /// </summary>
    public virtual bool SetDestination(Vector3 newDestination)
    {
        if (myState == PlayerState.Disabled || myState == PlayerState.Drilling || myState == PlayerState.Fishing) { return false; }

        if (MyHole != null) { MyHole.Occupied = false; MyHole = null; }
        StartRunning(newDestination);
        return true;
    }

    protected void StartRunning(Vector3 destination)
    {
        destinationPosition = destination;
        navObstacle.enabled = false;
        navigation.enabled = true;
        navigation.SetDestination(destination);
        myState = PlayerState.Running;
    }

    protected void StopRunning()
    {
        navigation.speed = 0f;
        myState = PlayerState.Idle;
    }

    /// <summary>
    /// Drills through the ice where the player stands, or into the player's hole, then fishes.
    /// </summary>
    public virtual void Drill()
    {
        myState = PlayerState.Drilling;
        animator.SetBool("Drilling", true);
        StartCoroutine(Drilling());
    }

    IEnumerator Drilling()
    {
        yield return new WaitForSeconds(drill.DrillTime);

        animator.SetBool("Drilling", false);
        if (MyHole == null)
        {
            MyHole = new GameObject("DrillHole").AddComponent<DrillHole>();
            MyHole.transform.position = myTransform.position;
        }
        MyHole.Occupied = true;
        EnterFishing();
    }

    public virtual void EnterFishing()
    {
        myState = PlayerState.Fishing;
        animator.SetBool("Fishing", true);
    }

    public void ExitFishing()
    {
        if (myState != PlayerState.Fishing) { return; }

        myState = PlayerState.Idle;
        animator.SetBool("Fishing", false);
        if (onExitFishing != null)
        {
            onExitFishing(this, myState);
        }
    }

    /// <summary>
    /// Whether the water is deep enough there and, in battle mode, the storm allows fishing.
    /// </summary>
    public bool CanDrillAtPoint(Vector3 point)
    {
        return level.GetWaterDepth(point) > MIN_WATER_DEPTH && (!Configure.Instance.IsBattleMode() || level.battleArea.InsideAllowedArea(point));
    }

    public void SetHat(string hatId)
    {
        CharacterSetup setup = CharacterSetup.Instance;
        GameObject hat = setup.GetHat(Array.FindIndex(setup.hats, h => h.id == hatId));
        if (hat == null) { return; }

        hat.transform.SetParent(hatHolder, false);
        hat.transform.localPosition = CharacterSetup.HatPosition;
        hat.transform.localRotation = CharacterSetup.HatRotation;
    }

    public void SetNavigationMask(int areaMask)
    {
        navigation.areaMask = areaMask;
    }
}
