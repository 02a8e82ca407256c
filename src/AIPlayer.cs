/*
 * Drives a computer-controlled fisher through a competition round on top of the shared Player
 * behaviour. Start picks a fishing area and random gear, then launches CheckRoundTime. That
 * coroutine polls every three seconds, and once the time left no longer covers the walk to the end
 * area, it stops fishing and sends the player there. SetStartDestination places the agent on the
 * navmesh and sets the first target; afterwards Update calls CheckDestination while navigation
 * starts and FindNewPosition when the player falls idle. The hasTime, startDrillingOnStop and
 * forceFindNewPosition flags are shared by these methods and steer which branch each one takes.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;

public class AIPlayer : Player
{
  protected StartEndArea endArea; //!< Area al final del lago
  protected Vector3 endPosition;  //!< Posición en el punto final
  /// <summary>
  /// Guards the one-time drill and rod choice in SetEquipment, which also runs on every
  /// onExitFishing event.
  /// </summary>
  bool equipmentInitialized = false;
  public bool initialized = false;
  protected int fishingAreaIndex = -1;	//!< Zona de pesca en la que estará
  protected bool hasTime = true;  //!< Cuenta atrás para ir al final
  /// <summary>
  /// Set when a battle-mode search fails so the next Update runs FindNewPosition again; Update
  /// clears it each frame after reading it.
  /// </summary>
  bool forceFindNewPosition = false;
  /// <summary>
  /// Values of zero or below make InitFishingLogic draw a fresh bonus from AIFishingLogic.
  /// </summary>
  public float miscBonus = -1;

  /// <summary>
  /// State seen in the previous Update, so the player reacts only on the frame it turns Idle.
  /// </summary>
  Player.PlayerState prevState = Player.PlayerState.Disabled;
  /// <summary>
  /// True while heading to a spot chosen by FindNewPosition; it blocks the idle re-search and lets
  /// HasReachedDestination drill an existing hole. Drill clears it.
  /// </summary>
  bool startDrillingOnStop = false;
  protected WaitForSeconds checkRoundTimeInterval = new WaitForSeconds(3);
  WaitForSeconds waitDrillingEnd = new WaitForSeconds(0.1f);

  /*!
   *	Inicializa
   */
  protected override void Start()
  {
    base.Start();
    endArea = level.gameObject.GetComponent<StartEndArea>();
    endPosition = endArea.position;

    // The int overload of Random.Range excludes the upper bound, so the index lies in
    // 0..AreasAmount-1.
    fishingAreaIndex = Random.Range(0, FishingPosition.Instance.AreasAmount);
    // Called directly once so the player starts equipped; later calls come from the onExitFishing
    // subscription below.
    SetEquipment(this, PlayerState.Idle);
    StartCoroutine(CheckRoundTime());

    SetHat(CharacterSetup.Instance.GetRandomFreeHat());
    SetNavigationMask(navigation.areaMask & ~(1 << 3)); //!< No puede pasar por el área del fondo

    onExitFishing += SetEquipment;
  }

  void OnDestroy()
  {
    // Unsubscribing keeps the event from calling into a destroyed player.
    onExitFishing -= SetEquipment;
  }

	void SetEquipment(Player player, Player.PlayerState state)
	{
		if(equipmentInitialized == false)
		{
			equipmentInitialized = true;

			// The upper bound is one past the count because the int overload excludes it, so every
			// id from 1 to the count can be drawn.
			drill.EquipDrill(Random.Range(1, ItemManager.Instance.AmountOfDrills + 1));
			Inventory.EquipItem(ItemManager.Instance.GetItemID(ItemManager.ROD, Random.Range(1, ItemManager.Instance.AmountOfRods + 1)));
		}

    // Each of the five item types gets a 20% band; for example, rand 0.5 falls in the third band
    // and picks type 2. The two single-type competition kinds then override the draw.
    float rand = Random.value;
    int itemType = 0;

    if(rand < 0.2f) { itemType = 0; }
    else if(rand < 0.4f) { itemType = 1; }
    else if(rand < 0.6f) { itemType = 2; }
    else if(rand < 0.8f) { itemType = 8; }
    else { itemType = 9; }
    
    if(Game.CurrentCompetition.competitionType == CompetitionType.Only_Mormushka)
    {
      itemType = 0;
    }
    else if(Game.CurrentCompetition.competitionType == CompetitionType.Only_Balanced)
    {
      itemType = 1;
    }

    Fishes wantedFish = GetWantedFish();
    ItemManager.Item bestItem = GetBestItem(itemType, wantedFish);
    switch(itemType)
    {
      case 1:
      case 2:
      case 8:
        // For these types, a second item of type 7 that is best for the same fish is equipped
        // before the main item.
        ItemManager.Item hookBait = GetBestItem(7, wantedFish);
        Inventory.EquipItem(hookBait.id);
      break;
    }

    Inventory.EquipItem(bestItem.id);
	}

  /// <summary>
  /// Scans linearly for the highest multiplier against the wanted fish. Ties keep the earlier item
  /// because the comparison is strict. An empty list would throw at items[0].
  /// </summary>
  ItemManager.Item GetBestItem(int itemType, Fishes wantedFish)
  {
    List<ItemManager.Item> items = ItemManager.Instance.GetItemList(itemType);
    ItemManager.Item bestItem = items[0];
    float bestMultiplier = ItemManager.Instance.GetItemMultiplier(bestItem, wantedFish);
    for(int i = 1; i < items.Count; i++)
    {
      float multiplier = ItemManager.Instance.GetItemMultiplier(items[i], wantedFish);
      if(multiplier > bestMultiplier)
      {
        bestMultiplier = multiplier;
        bestItem = items[i];
      }
    }

    return bestItem;
  }

  /// <summary>
  /// Coroutine that snaps the player to the terrain, gets the agent onto the navmesh and sets the
  /// first destination. It polls every 0.05 seconds, and initialized becomes true only at its end.
  /// </summary>
  public IEnumerator SetStartDestination()
  {
    transform.position = new Vector3(transform.position.x, Terrain.activeTerrain.SampleHeight(transform.position), transform.position.z);

    WaitForSeconds wait = new WaitForSeconds(0.05f);

    myState = PlayerState.Disabled;
    
    yield return wait;

		// The obstacle is turned off and the agent turned on so the agent can be placed on the
		// navmesh.
		navObstacle.enabled = false;
		navigation.enabled = true;

    // Each pass toggles the agent and lifts the player half a unit above the terrain. If a navmesh
    // point lies within 5 units, the player moves there, and this repeats until the agent reports
    // it is on the mesh.
    while(navigation.isOnNavMesh == false)
    {
      navigation.enabled = !navigation.enabled;
      transform.position = new Vector3(transform.position.x, Terrain.activeTerrain.SampleHeight(transform.position) + 0.5f, transform.position.z);
      NavMeshHit hit;
      if(NavMesh.SamplePosition(transform.position, out hit, 5f, NavMesh.AllAreas))
      {
        transform.position = hit.position + (Vector3.up * 0.5f);
      }

      yield return wait;
    }

    navigation.enabled = true;
    navigation.speed = 0f;

    myState = Player.PlayerState.Disabled;

    if(Configure.Instance.BattleMode)
    {
      level.battleArea.GetDrillablePosition(out destinationPosition, true);
    }
    else
    {
      destinationPosition = FishingPosition.Instance.GetPosition(fishingAreaIndex);
    }
    
		navigation.SetDestination(destinationPosition);
    // Outside battle mode the coroutine waits until the path exists; in battle mode it finishes at
    // once.
    while(navigation.hasPath == false && Configure.Instance.BattleMode == false)
    {
      yield return wait;
    }

    initialized = true;
  }

	/*!
	 *	Actualiza
	 */
  protected override void Update()
  {
    // Disabled players skip all logic, including the base update.
    if(myState == PlayerState.Disabled) { return; }

    base.Update();

    // myState is compared numerically with a NavigationState value, so the two enums must share
    // that number.
    if((int) myState == (int) NavigationState.Starting)
    {
      forceFindNewPosition = false;
      CheckDestination();
    }

    // A new spot is sought only on the frame the state turns Idle, and not while a drill is
    // pending. A failed battle-mode search can still force one.
    bool findNewPosition = (myState == PlayerState.Idle && myState != prevState && startDrillingOnStop == false);
    findNewPosition = findNewPosition || forceFindNewPosition;
    forceFindNewPosition = false;

    if(findNewPosition)
    {
      FindNewPosition();
    }

    prevState = myState;
  }

  protected override void InitFishingLogic()
  {
    if(miscBonus <= 0) { miscBonus = AIFishingLogic.GetMiscBonus(); }
    fishingLogic = AIFishingLogic.AttachToPlayer(this, miscBonus);
  }

  /// <summary>
  /// Refuses while disabled, drilling or fishing; otherwise releases any held hole and starts
  /// running.
  /// </summary>
  public override bool SetDestination(Vector3 newDestination)
  {
		if(myState == PlayerState.Disabled || myState == PlayerState.Drilling || myState == PlayerState.Fishing) { return false; }

		if(MyHole != null) { MyHole.Occupied = false; }
    StartRunning(newDestination);

    return true;
  }

  /*!
   * 	Busca una posición en donde se pueda pescar (huecos o 100% agua)
   *		Si no quedan huecos, pesca donde sea.
   */
  protected virtual void FindNewPosition()
  {
    // Once time is up, this only sends the player toward the end area, or leaves it where it is if
    // it is already inside.
    if(myState == PlayerState.Disabled || myState == PlayerState.Drilling)
    {
      return;
    }

		if(MyHole != null) { MyHole.Occupied = false; }

		// Si se le acabó el tiempo, corre hacia su posición final
    if(hasTime == false)
    {
      startDrillingOnStop = false;
			
			if(endArea.EndAreaContains(transform.position) == false)
      {
        if(Configure.Instance.BattleMode)
        {
          // In battle mode the end point is redrawn from the battle area on each call.
          level.battleArea.GetDrillablePosition(out endPosition, false);
        }
        StartRunning(endPosition);
      }

      return;
    }

    startDrillingOnStop = true;

    // Buscar una zona de pesca nueva
    if(Random.Range(0f, 1f) < 0.25f * Activity)
    {
      // The area changes with probability 0.25 times Activity. The step truncates toward zero, so
      // at Activity 1 it is almost always 0, while at Activity 3 a draw of -0.7 gives -2.
      // Out-of-range indexes wrap around once.
      fishingAreaIndex = fishingAreaIndex + (int) (Random.Range(-1f, 1f) * Activity);
      if(fishingAreaIndex >= FishingPosition.Instance.AreasAmount)
      {
        fishingAreaIndex -= FishingPosition.Instance.AreasAmount;
      }
      else if(fishingAreaIndex < 0)
      {
        fishingAreaIndex += FishingPosition.Instance.AreasAmount;
      }
    }

    if(Configure.Instance.BattleMode)
    {
      MyHole = null;
      // A failed search still uses the returned position but forces another search on the next
      // frame.
      if(level.battleArea.GetDrillablePosition(out destinationPosition, true) == false)
      {
        Debug.DrawRay(destinationPosition, Vector3.up, Color.red, 2f);
        forceFindNewPosition = true;
      }
      else
      {
        Debug.DrawRay(destinationPosition, Vector3.up, Color.cyan, 2f);
      }
    }
    else
    {
      // buscar un hoyo en la zona de pesca actual, si hay uno disponible la posición final será el hoyo
      DrillHole hole  = (Random.Range(0f, 1f) >= 0.15f) ? FishingPosition.Instance.GetAvailableHole(fishingAreaIndex) : null;
      // About 15% of the time no hole is requested. Getting back the hole already held releases
      // it, so the player goes to the area's fishing position instead of staying put.
      if(hole != null && hole == MyHole)
      {
        MyHole = null;
      }
      else
      {
        MyHole = hole;
      }
    

      if(MyHole == null)
      {
        destinationPosition = FishingPosition.Instance.GetPosition(fishingAreaIndex);   	// ir a la posición de pesca
      }
      else
      {
        // The target sits 0.1 units short of the hole centre, along the line from the player.
        destinationPosition = MyHole.transform.position - (MyHole.transform.position - myTransform.position).normalized * 0.1f;
      }
    }

		// A zero destination stops the player instead of sending it there.
		if(destinationPosition != Vector3.zero)
		{
			StartRunning(destinationPosition);
		}
		else
		{
			StopRunning();
		}
  }

  /*!
   * 	Revisa si ha llegado a la posición de destino
   */
  protected virtual void CheckDestination()
  {
    // If navigation has just started but no path exists, a new spot is chosen and the state is
    // reset to Idle.
    if((int) prevState == (int) NavigationState.Starting && navigation.hasPath == false)
    {
      FindNewPosition();
      myState = PlayerState.Idle;
    }

    // Another player took the hole first.
    if(MyHole != null && MyHole.Occupied)
    {
      MyHole = null;
      FindNewPosition();
      return;
    }

    destinationDistance = Vector3.Distance( destinationPosition, myTransform.position );

    //!< Si el navmesh está inválido, busca otra posición
    NavMeshHit hitInfo;
    // The destination must lie within 0.5 units of any navmesh area and the path must be valid;
    // otherwise a new spot is chosen.
    if(NavMesh.SamplePosition(destinationPosition, out hitInfo, 0.5f, int.MaxValue) == false || navigation.pathStatus == NavMeshPathStatus.PathInvalid)
    {
      MyHole = null;
      FindNewPosition();
    }

    if(navigation.enabled && navigation.remainingDistance <= navigation.stoppingDistance)	// Llegó al destino
    {
      // Puede haber llegado por ser Obstacle, para evitar eso volver a hacer pathfind
      if(hasTime == false)
      {
				if(endArea.EndAreaContains(transform.position) == false)
				{
					FindNewPosition();
				}
				else
				{
					StopRunning();
				}
        return;
      }
      // Puede suceder la misma situación de arriba
      if(destinationDistance > 1f) { return; }

			// Arrival counts only within 1 unit of the destination, because the agent can report
			// no remaining distance while blocked.
			HasReachedDestination();
    }
  }

  /// <summary>
  /// Without a hole, it drills only where the water is deeper than MIN_WATER_DEPTH, disabling the
  /// agent first; with a hole, it drills only if FindNewPosition chose the spot. Listeners are told
  /// of the arrival except on the battle-mode reroute.
  /// </summary>
  protected virtual void HasReachedDestination()
  {
    StopRunning();

    if(Configure.Instance.BattleMode && level.battleArea.InsideAllowedArea(transform.position) == false)
    {
      FindNewPosition();
      return;
    }
    
    // Perforar nuevo hoyo si está sobre el agua y no hay hoyos
    if(MyHole == null)
    {
      waterDepth = level.GetWaterDepth(myTransform.position.x, myTransform.position.z);
      if(waterDepth > Player.MIN_WATER_DEPTH)
      {
        navigation.enabled = false;
				Drill();
      }
    }
    else // Un hoyo fue encontrado
		{
      if(startDrillingOnStop)
      {
			  Drill();
      }
		}

    if(onReachedDestination != null)
    {
      onReachedDestination(this, myState);
    }
	}

	/*!
	 *	Revisa si queda tiempo para seguir pescando antes de ir al final
	 */
  protected virtual IEnumerator CheckRoundTime()
  {
    while(hasTime)
    {
      if(Configure.Instance.BattleMode)
      {
        endPosition = level.battleArea.GetPositionInside();
      }

      float distance = Vector3.Distance(transform.position, endPosition);
      float timeLeft = Game.CurrentCompetition.timeLeft;

      const float multiplier = 0.85f;

      // The time left is compared with 0.85 times the distance; for example, 40 units away gives a
      // threshold of 34, so the loop ends once 34 or less remains.
      if(timeLeft <= distance * multiplier)
      {
        hasTime = false;
      }
      
      yield return checkRoundTimeInterval;
    }

    // Any drilling in progress is allowed to finish, checked every 0.1 seconds.
    if(myState == PlayerState.Drilling)
    {
      while(myState == PlayerState.Drilling)
      {
        yield return waitDrillingEnd;
      }
    }

    // Detener animaciones
    animator.SetBool("Drilling", false);
    animator.SetBool("Fishing", false);
    if(MyHole != null)
    {
      MyHole.Occupied = false;
      MyHole = null;
    }

    ExitFishing();

    // Waits until ExitFishing has brought the state back to Idle or to navigation start.
    while(myState != PlayerState.Idle && (int) myState != (int) NavigationState.Starting) { yield return null; }

    // The end point is offset in a random horizontal direction by a random distance of up to
    // EndRadius.
    Vector3 endPositionOffset = Quaternion.AngleAxis(Random.Range(0f, 360f), Vector3.up) * Vector3.forward;
    endPosition +=  endPositionOffset * Random.Range(0f, endArea.EndRadius);

    StartRunning( endPosition ); 
  }

  public override void Drill()
  {
    // Clearing the flag first lets the idle re-search in Update resume after drilling.
    startDrillingOnStop = false;
    base.Drill();
  }

  public override void EnterFishing()
  {
    base.EnterFishing();
    // Fishing ends after 50 to 200 seconds divided by Activity; for example, 120 seconds at
    // Activity 1 becomes 40 at Activity 3.
    Invoke("ExitFishing", Random.Range(50f, 200f) / Activity);
  }

  protected override void OnCompetitionStart()
  {
    // A player whose path is already set keeps running when the competition starts.
    if(navigation.enabled && navigation.hasPath)
    {
      myState = PlayerState.Running;
    }
    else
    {
      base.OnCompetitionStart();
    }
  }

  // ********************* PROPERTIES ************************

  public Fishes WantedFish
  {
    get;
    private set;
  }

  /// <summary>
  /// Gets a random fish species based on the competition type
  /// </summary>
  /// <returns>A Fishes type</returns>
  Fishes GetWantedFish()
  {
    // Single-species competitions fix the fish, the trout and perch-bass kinds draw evenly from
    // their own lists, and the rest use the random helpers. The result is also stored in
    // WantedFish.
    Fishes fish;
    switch(Game.CurrentCompetition.competitionType)
    {
      case CompetitionType.Total_Weight:
      case CompetitionType.Total_Amount:
        fish = RandomFish();
        break;
      case CompetitionType.Only_Perch_Quantity:
        fish = Fishes.Perch;
        break;
      case CompetitionType.Only_Ruffe_Quantity:
        fish = Fishes.Ruffe;
        break;
      case CompetitionType.Only_Pike_Quantity:
        fish = Fishes.Pike;
        break;
      case CompetitionType.Biggest_Fish:
        fish = RandomBigFish();
        break;
      case CompetitionType.Three_Biggest:
        fish = RandomBigFish();
        break;
      case CompetitionType.Most_Species:
        fish = RandomFish();
        break;
      case CompetitionType.Only_Perch:
        fish = Fishes.Perch;
        break;
      case CompetitionType.Only_Trout:
        switch(Random.Range(0, 4))
        {
          case 0: fish = Fishes.Brown_Trout; break;
          case 1: fish = Fishes.Brook_Trout; break;
          case 2: fish = Fishes.Rainbow_Trout; break;
          case 3: fish = Fishes.Salmon; break;
          default: fish = Fishes.Salmon; break;
        }
        break;
      case CompetitionType.Only_Pike:
        fish = Fishes.Pike;
        break;
      case CompetitionType.Only_Mormushka:
        fish = RandomSmallFish();
        break;
      case CompetitionType.Only_Balanced:
        fish = RandomBigFish();
        break;
      case CompetitionType.Only_Smelt:
      case CompetitionType.Total_Amount_Smelt:
        fish = Fishes.Smelt;
        break;
      case CompetitionType.Only_Perch_Bass:
        switch(Random.Range(0, 3))
        {
          case 0: fish = Fishes.Perch; break;
          case 1: fish = Fishes.Largemouth_Bass; break;
          case 2: fish = Fishes.Smallmouth_Bass; break;
          default: fish = Fishes.Perch; break;
        }
        break;
      default:
        fish = RandomFish();
        break;
    }

    WantedFish = fish;
    return fish;
  }

  Fishes RandomBigFish()
  {
    switch(Random.Range(0, 4))
    {
      case 0: return Fishes.Pike;
      case 1: return Fishes.Rainbow_Trout;
      case 2: return Fishes.Salmon;
      case 3: return Fishes.Sturgeon;
      default: return Fishes.Pike;
    }
  }

  Fishes RandomSmallFish()
  {
    switch(Random.Range(0, 4))
    {
      case 0: return Fishes.Rudd;
      case 1: return Fishes.Roach;
      case 2: return Fishes.Ruffe;
      case 3: return Fishes.Smelt;
      default: return Fishes.Ruffe;
    }
  }

  Fishes RandomFish()
  {
    // Fishes is treated as bit flags: a random shift from 0 to FISH_TYPE_COUNT-1 yields one
    // single-bit value, so a shift of 3 gives 8.
    return (Fishes) (1 << Random.Range(0, FishStats.FISH_TYPE_COUNT));
  }

  int activity = 1;
	public virtual int Activity
	{
		get { return activity; }
		set
		{
			// Clamped to 1..3, so setting 0 stores 1 and setting 5 stores 3. EnterFishing divides
			// by this value, so it must never be zero.
			activity = Mathf.Clamp(value, 1, 3);
		}
	}

	// *********************** NETWORK METHODS *************************

  void UNetVersion()
  {
  }

  public override bool OnSerialize(NetworkWriter writer, bool forceAll)
  {
    return base.OnSerialize(writer, forceAll);
  }

  public override void OnDeserialize(NetworkReader reader, bool initialState)
  {
    base.OnDeserialize(reader, initialState);
  }
}
