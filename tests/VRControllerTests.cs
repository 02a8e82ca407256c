/*
 * Exercises the VR hands: which controller model each one wears, haptic pulses, the left hand's
 * trigger, pad and map controls over the jig and fishing screen, the right hand's pointer,
 * grabbing and throwing, and the laser and menu background that come with the VR rig. Headset
 * switches VR on with a given tracking system; Hand builds a controller of a given type with one
 * UI model prefab for each kind; and Rig opens a fishing scene with both hands in fixed places.
 * Pull, Point and Target stand in for trigger presses, pointer events and objects the right hand
 * can aim at.
 */
using System.Linq;
using System.Reflection;
using BaitAndEquipment;
using IceEngine;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.VR;
using VRTK;
using Xunit;
using static FishingLineTests;

public class VRControllerTests
{
    /// <summary>
    /// One shared, empty click argument is passed for every press that needs no pad position.
    /// </summary>
    static readonly ClickedEventArgs Press = new ClickedEventArgs();
    static readonly PlayerFishingLogic.RodState Up = PlayerFishingLogic.RodState.Up, Down = PlayerFishingLogic.RodState.Down;

    /// <summary>
    /// Puts on a headset of that tracking system, or takes it off with null.
    /// </summary>
    static void Headset(string system)
    {
        VRSettings.enabled = true;
        Configure.Instance.VR = system != null;
        // With no headset given, the tracking system is set to lighthouse, the default the tests
        // expect to show the vive model.
        SteamVR.instance.hmd_TrackingSystemName = system ?? "lighthouse";
    }

    /// <summary>
    /// A hand of the VR rig with the models of the three controller kinds.
    /// </summary>
    static T Hand<T>(string name, params (string, object)[] values) where T : VRControllerBase
    {
        var go = new GameObject(name);
        // The hand stays inactive until its fields are wired, so its start-up code already sees
        // the three model prefabs.
        go.SetActive(false);
        foreach (string kind in new[] { "vive", "touch", "microsoft" })
        {
            // Each kind gets a prefab named after it, whose ControllerUIObjects trigger carries a
            // TextMesh for the trigger label.
            values = values.Append(("UIObjectPrefab_" + kind, Program.Prefab(kind, ui => Host.Child<TextMesh>(Host.Wire(ui.AddComponent<ControllerUIObjects>()).trigger)))).ToArray();
        }
        T hand = Host.Wire(go.AddComponent<T>(), values);
        go.SetActive(true);
        return hand;
    }

    /// <summary>
    /// A level with one AI, the fishing screen opened for the user's player, moved to (30, 0, 40),
    /// and, started, the left hand at (-0.5, 0, 0) with its map canvas (a 200 x 200 map) and the right hand at
    /// (0.5, 0, 0) with its pointer, hint panel and fish panel, both looking along z.
    /// </summary>
    static (FishingScene, VRControllerFishingLeft, VRControllerFishingRight) Rig(string headset = null)
    {
        FishingScene scene = Scene(1);
        Headset(headset);
        Program.Prefab("PopUpMapInfo", go => Host.Wire(go.AddComponent<PopupMapInfo>()));
        GameObject canvas = Program.Prefab("MapCanvas", go =>
        {
            go.AddComponent<Canvas>();
            RectTransform map = Host.Child<RectTransform>(go, "map");
            // A 200 by 200 map over the 100-unit level doubles world x and z: the player at (30,
            // 0, 40) appears at (60, 80).
            map.sizeDelta = new Vector2(200, 200);
            map.gameObject.AddComponent<LoadLevelMap>().image = map.gameObject.AddComponent<Image>();
            var icons = go.AddComponent<MapIconContainer>();
            icons.playerIcon = Host.Child<RectTransform>(map.gameObject, "player").gameObject;
            icons.marketIcon = Host.Child<RectTransform>(map.gameObject, "market").gameObject;
            icons.startAreaIcon = Host.Child<RectTransform>(map.gameObject, "start").gameObject;
            icons.infoButton = Host.Child<Button>(go, "info");
        });
        // The user's player is moved before the hands are made, so the map reads this position.
        Configure.Instance.CurrentLevel.LocalPlayer.transform.position = new Vector3(30, 0, 40);
        var right = Hand<VRControllerFishingRight>("right", ("scene", scene), ("tutorialCanvasPrefab", Program.Prefab("VRTutorial", go => go.AddComponent<VRTutorial>())));
        right.transform.position = new Vector3(0.5f, 0, 0);
        right.gameObject.AddComponent<VRTK_SimplePointer>();
        Host.Child<FishHighlightPanel>(right.gameObject, "fish panel");
        // The left hand is given the right one and the scene's line controller, because its
        // trigger and flick act on the jig and on the right hand's state.
        var left = Hand<VRControllerFishingLeft>("left", ("scene", scene), ("lineController", scene.lineController), ("rightController", right),
            ("scale", 1f), ("canvasPrefab", canvas), ("enemyMarkerPrefab", Resources.Load<GameObject>("EnemyMarker")));
        left.transform.position = new Vector3(-0.5f, 0, 0);
        // One frame lets both hands finish starting before a test uses them.
        Host.Frames(1);
        return (scene, left, right);
    }

    static void Pull(VRControllerBase hand)
    {
        hand.TrackedController.OnTriggerClicked(Press);
    }

    static string TriggerLabel(VRControllerBase hand)
    {
        // Reads the text the trigger tooltip currently shows, such as Raise jig or Release fish.
        return hand.UI.GetComponent<ControllerUIObjects>().trigger.GetComponentInChildren<TextMesh>().text;
    }

    [Fact]
    public void HandWearsTheModelOfItsControllerKindWithTooltipsOffAndItsMenuButtonGoesBack()
    {
        Host.Boot();
        new GameObject("menu").AddComponent<GameScreen>();
        // Each tracking system name picks one of the three model kinds.
        foreach (var (system, kind) in new[] { ("lighthouse", "vive"), ("oculus", "touch"), ("holographic_hmd", "microsoft") })
        {
            Headset(system);
            var hand = Hand<VRControllerBase>("hand");
            var ui = hand.UI.GetComponent<ControllerUIObjects>();

            Assert.True(hand.UI.name == kind + "(Clone)" && hand.UI.transform.parent == hand.transform);
            Assert.False(ui.triggerTooltip.activeSelf || ui.padDownTooltip.activeSelf || ui.padUpTooltip.activeSelf || ui.menuTooltip.activeSelf);
            // The model object inside the UI is kept hidden.
            Assert.False(((GameObject)Host.Field(ui, "model")).activeSelf);
            hand.SetTooltip(VRControllerBase.Tooltip.Menu, true);
            Assert.True(ui.menuTooltip.activeSelf);
        }
        // A kind with no model given still gets its canvas.
        var bare = new GameObject("bare");
        bare.SetActive(false);
        var plain = bare.AddComponent<VRControllerBase>();
        // Only canvasPrefab is set, by reflection, so the hand has a canvas but no model.
        typeof(VRControllerBase).GetField("canvasPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(plain, new GameObject("canvas"));
        bare.SetActive(true);
        Assert.True(plain.Canvas != null && plain.UI == null);
        Headset(null);
        GameScreen top = new GameObject("top").AddComponent<GameScreen>();
        var vive = Hand<VRControllerBase>("hand");
        Host.Frames(1);
        // Pressing menu on a vive hand goes back, closing the top GameScreen by the next frame.
        vive.TrackedController.OnMenuClicked(Press);
        Host.Frames(1);
        Assert.True(top == null);
    }

    [Fact]
    public void PulsesVibrateForTheirLengthAndInBursts()
    {
        Host.Boot();
        var hand = Hand<VRControllerBase>("hand");
        Host.Frames(1);
        hand.TrackedController.controllerIndex = 7;
        // The device at the hand's controller index records every pulse it is sent.
        SteamVR_Controller.Device device = SteamVR_Controller.Input(7);
        device.pulses.Clear();

        hand.TriggerPulse(0.5f, 0.09f);
        Host.Frames(10);
        // A strength of 0.5 is sent as 1999 per frame, and 0.09 s at 60 frames per second lasts
        // six frames; the hand keeps the same record.
        Assert.Equal(Enumerable.Repeat((ushort)1999, 6), device.pulses);
        Assert.Equal(Enumerable.Repeat((ushort)1999, 6), hand.ControllerActions.pulses);
        device.pulses.Clear();
        hand.TriggerPulse(2, 0.04f, 0.2f, 3);
        Host.Frames(5);
        // With strength 2, each 0.04 s burst is three frames of 3999.
        Assert.Equal(Enumerable.Repeat((ushort)3999, 3), device.pulses);
        Host.Frames(15);
        // Twenty frames in, a second burst of three has run after the 0.2 s gap, six pulses in
        // all.
        Assert.Equal(6, device.pulses.Count);
    }

    [Fact]
    public void LeftTriggerLowersTheJigWhenUpAndRaisesItWhenDownAsAFlickDoes()
    {
        var (scene, left, _) = Rig();
        UserPlayerFishingLogic player = scene.playerLogic;
        // An indicator of 0.3 sets the rod depth to 3.
        scene.depthMeter.indicator = 0.3f;

        Pull(left);
        Assert.True(player.MyRodState == Down && ((LineControllerVR)scene.lineController).isBusy);
        // Lowering the jig hides the on-screen jig controls and marks the VR line controller as
        // busy.
        Assert.False(scene.JigControls.gameObject.activeSelf);
        Assert.Equal(3, scene.rodMovement.Depth);
        Assert.Equal("Raise jig", TriggerLabel(left));
        // Not while the lure goes down.
        Pull(left);
        Assert.Equal(Down, player.MyRodState);

        LevelTests.Run(2);
        // Two seconds after lowering, the lure is about 2 deep.
        Assert.Equal(2, scene.depthMeter.LureDepth, 1);
        Pull(left);
        Assert.Equal(Up, player.MyRodState);
        Assert.Equal("Lower jig", TriggerLabel(left));
        // Not until the jig is before the camera, 3 s winding in and 3 s more.
        Pull(left);
        Assert.Equal(Up, player.MyRodState);
        // The jig can be lowered again only after the scene is no longer busy, within 6.5 s.
        Assert.True(LevelTests.Run(6.5f, () => !scene.IsBusy));
        Assert.Equal(0, scene.depthMeter.LureDepth);
        Pull(left);
        Assert.Equal(Down, player.MyRodState);

        // Once the lure has fished 1.75 s at its depth a flick raises it: 0.3 up at once, not
        // 0.15 up in a second.
        LevelTests.Run(5);
        // Moving up 0.2 in total over 80 frames is too slow to count as a flick, so the rod stays
        // down.
        for (int i = 0; i < 80; i++)
        {
            left.transform.position += Vector3.up * 0.0025f;
            Host.Frames(1);
        }
        Assert.Equal(Down, player.MyRodState);
        left.transform.position += Vector3.up * 0.3f;
        Host.Frames(1);
        Assert.Equal(Up, player.MyRodState);
    }

    [Fact]
    public void LeftTriggerFirstClosesTheTackleBoxOrShopItemOrTakesOffTheFish()
    {
        var (scene, left, _) = Rig();
        var tackle = new GameObject("tackle").AddComponent<EquipmentPanel>();
        // PanelOpen shows the tackle box, which the first trigger press closes before it does
        // anything to the rod.
        EquipmentPanel.PanelOpen(tackle);

        Pull(left);
        Assert.False(EquipmentPanel.PanelDisplaying || tackle.gameObject.activeSelf);
        GameScreen shop = new GameObject("shop").AddComponent<GameScreen>();
        Host.Child<ShopItemDetailWindow>(shop.gameObject);
        Host.Frames(1);
        // With a shop item detail window open, the press closes the shop screen instead.
        Pull(left);
        Host.Frames(1);
        Assert.True(shop == null);
    }

    [Fact]
    public void AFishBitesTheRestingJigComesUpHangingAndIsLetGoOrKeptAndTheMenuEndsTheFishing()
    {
        var (scene, left, right) = Rig();
        // A prefab is registered for every species so that whichever fish bites can be spawned by
        // name.
        foreach (Fishes species in System.Enum.GetValues(typeof(Fishes))) Program.Prefab(species.ToString(), fish => { });
        // Lowers the jig, waits up to 25 s for a bite, raises it, and returns the fish hanging at
        // the lure more than 15 up once the scene is no longer busy.
        GameObject Catch()
        {
            Pull(left);
            Assert.True(LevelTests.Run(25, () => scene.playerLogic.Bite != 0));
            Pull(left);
            LevelTests.Run(2.5f);
            Assert.StartsWith(scene.playerLogic.Bite + "(Clone)", scene.HangingFish.name);
            Near(scene.lineController.Lure.position, scene.HangingFish.transform.position);
            Assert.True(scene.HangingFish.transform.position.y > 15 && !scene.IsBusy);
            return scene.HangingFish;
        }

        GameObject caught = Catch();
        Assert.Equal("Release fish", TriggerLabel(left));
        // With a fish to let go, the right trigger lets it go instead of clicking what it points at.
        GearBox box = Host.Wire(Target("gear box", new Vector3(0.5f, 0, 3), Vector3.one).AddComponent<GearBox>());
        // The right hand is aimed at a gear box, which must not open while a fish is hanging.
        Point(right, box.gameObject);
        Pull(right);
        Host.Frames(1);
        // Letting the fish go destroys it and returns the ripple particles to their normal scale.
        Assert.True(caught == null && !scene.HasFishHanging && scene.ripples.particles.transform.localScale == Vector3.one);
        Assert.Null(((Animator)Host.Field(box, "animator")).currentState);
        caught = Catch();
        // The left trigger keeps the second fish: it stays in place, and it is no longer counted
        // as hanging.
        Pull(left);
        Host.Frames(1);
        Assert.True(caught != null && !scene.HasFishHanging && caught.transform.position.y > 15);
        left.TrackedController.OnMenuClicked(Press);
        Host.Frames(1);
        // The menu button closes the fishing scene, and the player is then able to take a
        // destination again.
        Assert.True(scene == null && Configure.Instance.CurrentLevel.LocalPlayer.SetDestination(Vector3.zero));
    }

    [Fact]
    public void PadOrJoystickMovesTheDepthIndicator()
    {
        var (scene, left, _) = Rig();
        // Holding the pad fully down for 30 frames moves the indicator, and releasing it stops the
        // movement; it ends at 0.05.
        left.TrackedController.controllerState.rAxis0.y = -1;
        left.TrackedController.OnPadClicked(new ClickedEventArgs { padY = -1 });
        Host.Frames(30);
        left.TrackedController.OnPadUnclicked(Press);
        Host.Frames(30);
        Assert.Equal(0.05f, scene.depthMeter.indicator, 3);

        (scene, left, _) = Rig("oculus");
        var stick = left.GetComponent<VRTK_ControllerEvents>();
        stick.OnTouchpadAxisChanged(new ControllerInteractionEventArgs { touchpadAxis = new Vector2(0, -0.5f) });
        Host.Frames(30);
        stick.OnTouchpadAxisChanged(new ControllerInteractionEventArgs());
        Host.Frames(30);
        Assert.Equal(0.025f, scene.depthMeter.indicator, 3);
        // The headset is set back to the default for later tests.
        Headset(null);
    }

    [Fact]
    public void MapTogglesShowsPlayersAndPlacesHidesInPauseAndOpensTheDetails()
    {
        var (scene, left, _) = Rig();
        GameObject canvas = left.Canvas;
        var icons = canvas.GetComponent<MapIconContainer>();
        // A click and release on the left of the pad toggles the map canvas.
        void PadLeft()
        {
            left.TrackedController.OnPadClicked(new ClickedEventArgs { padX = -1 });
            left.TrackedController.OnPadUnclicked(Press);
        }

        PadLeft();
        Host.Frames(1);
        // Opening the map adds a VRTK_UICanvas so the pointer can use it.
        Assert.True(canvas.activeSelf && canvas.GetComponent<VRTK_UICanvas>());
        Assert.Same(Resources.Load<Sprite>("Levels/Maps/Level_Forest_Lake"), canvas.GetComponentInChildren<LoadLevelMap>().image.sprite);
        Near(new Vector3(60, 80), icons.playerIcon.transform.localPosition);
        // The market at (20, 0, 80) and the start at (50, 0, 10) are doubled onto the 200 by 200
        // map.
        Near(new Vector3(40, 160), icons.marketIcon.transform.localPosition);
        Near(new Vector3(100, 20), icons.startAreaIcon.transform.localPosition);
        Vector3 ai = Configure.Instance.CurrentLevel.Players[1].transform.position;
        // The AI's enemy marker follows the same doubling.
        Near(new Vector3(ai.x * 2, ai.z * 2), canvas.GetComponentsInChildren<RectTransform>().Single(m => m.name == "EnemyMarker(Clone)").localPosition);
        PadLeft();
        Assert.False(canvas.activeSelf);

        PadLeft();
        // A pause screen hides the map and blocks the toggle until ScreenManager goes back from
        // it.
        new GameObject("pause").AddComponent<PauseScene>();
        Host.Frames(1);
        Assert.False(canvas.activeSelf);
        PadLeft();
        Assert.False(canvas.activeSelf);
        ScreenManager.Instance.Back();
        Host.Frames(1);
        PadLeft();
        Assert.True(canvas.activeSelf);
        // The info button swaps the map for the details popup, and closing the popup brings the
        // map back.
        icons.infoButton.onClick.Invoke();
        Assert.False(canvas.activeSelf);
        PopupMapInfo details = scene.GetComponentInChildren<PopupMapInfo>();
        Assert.Equal("Forest Lake", details.mapName.text);
        details.Close(true);
        Assert.True(canvas.activeSelf);
    }

    /// <summary>
    /// A box the right hand's ray can hit.
    /// </summary>
    static GameObject Target(string name, Vector3 position, Vector3 size)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        go.AddComponent<BoxCollider>().size = size;
        return go;
    }

    static void Point(VRControllerFishingRight right, GameObject target, bool enter = true)
    {
        var pointer = right.GetComponent<VRTK_SimplePointer>();
        var e = new DestinationMarkerEventArgs { target = target.transform };
        // Raises the pointer's enter or exit event directly, as if its beam had reached or left
        // the target.
        if (enter) pointer.OnDestinationMarkerEnter(e);
        else pointer.OnDestinationMarkerExit(e);
    }

    [Fact]
    public void RightPointerLightsUpAndClicksWhatItPointsAt()
    {
        var (_, _, right) = Rig();
        GameObject go = Target("gear box", new Vector3(0.5f, 0, 3), Vector3.one);
        GearBox box = Host.Wire(go.AddComponent<GearBox>());
        HighlightObject light = Host.Wire(go.AddComponent<HighlightObject>());
        var button = (Button)Host.Field(box, "buttonToSimulate");
        var tackle = (EquipmentPanel)Host.Field(box, "equipmentPanel");
        var animator = (Animator)Host.Field(box, "animator");
        button.onClick.AddListener(() => EquipmentPanel.PanelOpen(tackle));
        Host.Frames(1);

        Point(right, go);
        // Pointing at an object turns on its highlight.
        Assert.True(light.highlight.activeSelf);
        button.interactable = false;
        // A press while the box's button cannot be used neither opens the panel nor plays any
        // animation.
        Pull(right);
        Assert.True(!EquipmentPanel.PanelDisplaying && animator.currentState == null);
        Point(right, go);
        button.interactable = true;
        Pull(right);
        // A usable button opens the tackle panel and plays Box_Open; closing the panel plays
        // Box_Close.
        Assert.True(EquipmentPanel.PanelDisplaying && animator.currentState == "Box_Open");
        EquipmentPanel.PanelOpen(null);
        Assert.Equal("Box_Close", animator.currentState);
        Point(right, go, false);
        Assert.False(light.highlight.activeSelf);
        // Once the pointer has left, a press clicks nothing.
        Pull(right);
        Assert.False(EquipmentPanel.PanelDisplaying);

        // A top-level object with nothing to click still lights up.
        GameObject rock = Target("rock", new Vector3(0.5f, 0, 5), Vector3.one);
        HighlightObject rockLight = Host.Wire(rock.AddComponent<HighlightObject>());
        Host.Frames(1);
        Point(right, rock);
        Assert.True(rockLight.highlight.activeSelf);
    }

    [Fact]
    public void RightHandHoldsAFishBeforeItAndThrowsAThrowableWithItsSwing()
    {
        var (_, _, right) = Rig();
        // The fish's box is 3 tall, so its collider reaches up to the hand's ray.
        GameObject fish = Target("trout", new Vector3(0.5f, -1.2f, 2.5f), new Vector3(1, 3, 1));
        Rigidbody scales = fish.AddComponent<Rigidbody>();
        fish.AddComponent<FishHighlight>();
        GameObject panel = right.GetComponentInChildren<FishHighlightPanel>().gameObject, beam = right.GetComponent<VRTK_SimplePointer>().pointerObject;

        Point(right, fish);
        Pull(right);
        // Holding a fish raises its drag to 10 and hides the fish panel, the hand UI and the beam.
        Assert.True(scales.drag == 10 && !panel.activeSelf && !right.UI.activeSelf && !beam.activeSelf);
        Host.Frames(1);
        right.transform.position = new Vector3(0.8f, 0.3f, 0);
        Host.Frames(1);
        // 2.5 ahead of the hand and 1.8 below it.
        Near(new Vector3(0.8f, -1.5f, 2.5f), fish.transform.position);
        right.TrackedController.OnTriggerUnclicked(Press);
        // Releasing the fish restores drag 0.05 and the hidden parts; after that, moving the hand
        // no longer moves the fish.
        Assert.True(scales.drag == 0.05f && panel.activeSelf && right.UI.activeSelf && beam.activeSelf);
        right.transform.position = new Vector3(0.5f, 0, 0);
        Host.Frames(1);
        Near(new Vector3(0.8f, -1.5f, 2.5f), fish.transform.position);

        GameObject go = Target("snowball", new Vector3(0.5f, 0, 1.2f), Vector3.one * 0.5f);
        Rigidbody body = go.AddComponent<Rigidbody>();
        var ball = go.AddComponent<ThrowableObject>();
        int throws = 0;
        ball.onThrowed += () => throws++;
        Host.Frames(1);

        Point(right, go);
        Pull(right);
        // A grabbed throwable is parented to the hand and made kinematic, and the beam is hidden.
        Assert.True(go.transform.parent == right.transform && body.isKinematic && !beam.activeSelf);
        Host.Frames(1);
        right.transform.position += Vector3.up * 0.5f;
        Host.Frames(1);
        Near(new Vector3(0.5f, 0.5f, 1.2f), go.transform.position);
        right.transform.position += Vector3.up * 0.5f;
        right.TrackedController.OnTriggerUnclicked(Press);
        Host.Frames(1);

        // Letting go unparents it, gives physics control back, shows the beam and raises onThrowed
        // once.
        Assert.True(go.transform.parent == null && !body.isKinematic && beam.activeSelf && throws == 1);
        // 0.5 up in the last sixtieth of a second.
        Near(new Vector3(0, 30, 0), body.velocity);
        ball.ResetPosition();
        // ResetPosition puts the ball back where it started and stops it.
        Near(new Vector3(0.5f, 0, 1.2f), go.transform.position);
        Assert.True(body.velocity == Vector3.zero);
        Configure.Instance.CurrentLevel.LocalPlayer.IsInHut = true;
        // While the user's player is in the hut, ResetPosition hides the ball instead.
        ball.ResetPosition();
        Assert.False(go.activeSelf);
    }

    [Fact]
    public void RightPadUpRefreshesTheBaitAndDownUsesTheLure()
    {
        var (_, _, right) = Rig();
        int refresh = 0, lure = 0;
        ((Button)Host.Field(right, "refreshBait")).onClick.AddListener(() => refresh++);
        ((Button)Host.Field(right, "useLure")).onClick.AddListener(() => lure++);

        // Of these five pad presses, only straight up, which refreshes the bait, and straight
        // down, which uses the lure, are expected to press a button.
        foreach (var (x, y) in new[] { (0f, 1f), (0f, -1f), (1f, 0f), (-1f, 0.3f), (0f, 0.05f) })
        {
            right.TrackedController.OnPadClicked(new ClickedEventArgs { padX = x, padY = y });
        }
        Assert.Equal((1, 1), (refresh, lure));
    }

    [Fact]
    public void LaserPointerSizesItsLineToTheRigAndTheBeam()
    {
        Host.NewEngine();
        var rig = new GameObject("rig");
        // The rig is scaled by 2, so the beam's 0.01 start width becomes 0.02.
        rig.transform.localScale = Vector3.one * 2;
        Host.Child<SteamVR_Camera>(rig, "head");
        var go = new GameObject("laser pointer");
        go.SetActive(false);
        LineRenderer line = Host.Child<LineRenderer>(go, "beam");
        LaserPointer pointer = Host.Wire(go.AddComponent<LaserPointer>(), ("startWidth", 0.01f));
        ((Transform)Host.Field(pointer, "laser")).localScale = new Vector3(1, 1, 7);
        go.SetActive(true);
        Host.Frames(1);

        Assert.Equal(0.02f, line.startWidth, 5);
        Assert.Equal(new Vector3(0, 0, 7), line.GetPosition(1));
    }

    [Fact]
    public void MenuBackgroundComesWithItsSkyAndTurnsTheRigToFaceIt()
    {
        Host.Boot();
        // The skybox is cleared so the test can tell that the background sets one.
        RenderSettings.skybox = null;
        var sky = new Material();
        Resources.Add("VR/VR_Sky", sky);
        new GameObject("level camera").AddComponent<SteamVR_Camera>();
        Program.Prefab("VR/VR_Background", go =>
        {
            go.AddComponent<VRControllerHolder>();
            var rig = new GameObject("rig");
            rig.transform.SetParent(go.transform, false);
            // The head inside the background's rig starts turned -40 degrees about y.
            Host.Child<SteamVR_Camera>(rig, "head").transform.localRotation = Quaternion.Euler(0, -40, 0);
        });

        var background = ScreenManager.Instance.gameObject.AddComponent<BackgroundVR>();
        Host.Frames(2);

        // A skybox is set, and it is a different material from the resource itself.
        Assert.True(RenderSettings.skybox != null && RenderSettings.skybox != sky);
        var holder = ScreenManager.Instance.GetComponentInChildren<VRControllerHolder>();
        Transform head = holder.GetComponentInChildren<SteamVR_Camera>().transform;
        // The background's head becomes the top SteamVR camera.
        Assert.True(SteamVR_Render.Top().transform == head);
        // The player looks 25 degrees to the right of the menu.
        Assert.True(Mathf.Abs(Vector3.Angle(head.forward, Vector3.forward) - 25) < 1e-3f && head.forward.x > 0);
        // Removing the background destroys both it and the controller holder by the next frame.
        background.Remove();
        Host.Frames(1);
        Assert.True(holder == null && background == null);
    }
}
