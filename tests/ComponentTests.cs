/*
 * Tests small scene and UI components, each on a fresh engine: Host.Boot where game services are
 * needed, Host.NewEngine otherwise. Components are mostly assembled on an inactive GameObject, so
 * their references are assigned before activation starts them, and Host.Frames then advances time.
 * Resources the code loads are registered first through Program.Prefab or Resources.Add.
 */
using IceEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ComponentTests
{
    [Fact]
    public void MoneyIndicatorFollowsMoneyAtOnceOrCounting()
    {
        Host.Boot();
        Inventory inventory = UserPlayerConfigure.Instance.UserInventory;
        // Left at its default timeToAdjust, this indicator is expected to show the new amount at
        // once.
        var instant = new GameObject().AddComponent<Text>().gameObject.AddComponent<UserMoneyIndicator>();
        var counting = new GameObject().AddComponent<Text>().gameObject.AddComponent<UserMoneyIndicator>();
        counting.timeToAdjust = 1f;
        Text countingText = counting.GetComponent<Text>();
        // The counting indicator starts from 1000 and counts toward the new amount.
        countingText.text = "1000";
        int start = inventory.Money;

        inventory.RemoveMoney(600);

        Assert.Equal((start - 600).ToString(), instant.GetComponent<Text>().text);
        Host.Frames(30);
        int halfway = int.Parse(countingText.text);
        // After 30 frames the value must lie strictly between the target and 1000, proving that it
        // is moving but has not yet arrived.
        Assert.InRange(halfway, start - 600 + 1, 999);
        // Seventy frames in total are expected to cover the 1 s adjustment.
        Host.Frames(40);
        Assert.Equal((start - 600).ToString(), countingText.text);
    }

    [Fact]
    public void LuckIconShowsBlinksAndHidesWithTheLuckTimer()
    {
        Host.Boot();
        var icon = new GameObject();
        // Kept inactive until the animator is assigned.
        icon.SetActive(false);
        var luck = icon.AddComponent<AdLuckIcon>();
        luck.animator = icon.AddComponent<Animator>();
        icon.SetActive(true);

        // A luck timer of 60 s triggers Show, 10 s triggers StartBlink and 0 triggers Hide, one
        // frame apart.
        Configure.Instance.luckTimer = 60f;
        Host.Frames(1);
        Assert.Equal("Show", luck.animator.lastTrigger);
        Configure.Instance.luckTimer = 10f;
        Host.Frames(1);
        Assert.Equal("StartBlink", luck.animator.lastTrigger);
        Configure.Instance.luckTimer = 0f;
        Host.Frames(1);
        Assert.Equal("Hide", luck.animator.lastTrigger);
        Assert.False(luck.visible);
    }

    /// <summary>
    /// Builds a campfire whose fire and spark particle systems are assigned before activation, then
    /// runs one frame so it has started.
    /// </summary>
    static CampFire CampFire()
    {
        var go = new GameObject("campfire");
        go.SetActive(false);
        go.AddComponent<AudioSource>();
        go.AddComponent<HighlightObject>();
        var fire = go.AddComponent<CampFire>();
        fire.fireParticles = Host.Child<ParticleSystem>(go, "fire");
        fire.sparkParticles = Host.Child<ParticleSystem>(go, "sparks");
        go.SetActive(true);
        Host.Frames(1);
        return fire;
    }

    [Fact]
    public void CampFireLightsAfterEightQuickClicksAndRecordsTheLevel()
    {
        Host.Boot();
        Configure.Instance.ActiveLevel = "Level_Duck_Pond";
        CampFire fire = CampFire();
        GameObject go = fire.gameObject;
        ParticleSystem flames = fire.fireParticles;

        // Seven quick clicks leave the fire dark; the eighth lights it.
        for (int i = 0; i < 7; i++)
        {
            fire.Clicked(new RaycastHit());
        }
        Assert.False(flames.gameObject.activeSelf);
        fire.Clicked(new RaycastHit());
        Host.Frames(1);

        Assert.True(flames.gameObject.activeSelf);
        Assert.True(flames.isPlaying);
        Assert.True(go.GetComponent<AudioSource>().isPlaying);
        // The PlayerPrefs key is "Campfire" followed by the active level name.
        Assert.Equal(1, PlayerPrefs.GetInt("CampfireLevel_Duck_Pond", 0));
        // Once lit, the campfire removes its highlight and its own component.
        Assert.True(go.GetComponent<HighlightObject>() == null);
        Assert.True(go.GetComponent<CampFire>() == null);
    }

    [Fact]
    public void SlowClicksDoNotLightTheCampFire()
    {
        Host.Boot();
        CampFire fire = CampFire();

        for (int i = 0; i < 12; i++)
        {
            fire.Clicked(new RaycastHit());
            // Sixty frames between clicks is too slow, so even twelve clicks never light the fire.
            Host.Frames(60);
        }

        Assert.False(fire.fireParticles.gameObject.activeSelf);
    }

    [Fact]
    public void ClickablesAnimateAndPushTheJig()
    {
        Host.NewEngine();
        var animated = new GameObject().AddComponent<Animation>().gameObject.AddComponent<ClickableAnimate>();
        animated.Clicked(new RaycastHit());
        Assert.True(animated.anim.isPlaying);
        var noAnimation = new GameObject().AddComponent<ClickableAnimate>();
        Host.Frames(1);
        // A ClickableAnimate without an Animation is gone after one frame.
        Assert.True(noAnimation == null);

        var jig = new GameObject().AddComponent<Rigidbody>().gameObject.AddComponent<ClickableJig>();
        jig.force = 3f;
        jig.Clicked(new RaycastHit());
        // A force of 3 is expected to become a velocity of 3 along z.
        Assert.Equal(new Vector3(0, 0, 3f), jig.GetComponent<Rigidbody>().velocity);
    }

    [Fact]
    public void InvertNormalsFlipsEveryTriangle()
    {
        Host.NewEngine();
        var mesh = new Mesh();
        // The two triangles (0,1,2) and (2,3,0) should become (1,0,2) and (3,2,0), with the first
        // two indices of each swapped.
        mesh.SetTriangles(new[] { 0, 1, 2, 2, 3, 0 }, 0);
        var go = new GameObject();
        go.AddComponent<MeshFilter>().mesh = mesh;
        go.AddComponent<InvertNormals>();

        Host.Frames(1);

        Assert.Equal(new[] { 1, 0, 2, 3, 2, 0 }, go.GetComponent<MeshFilter>().mesh.GetTriangles(0));
        // The mesh passed in keeps its order, so the flip lands on the filter's own copy.
        Assert.Equal(new[] { 0, 1, 2, 2, 3, 0 }, mesh.GetTriangles(0));
    }

    [Fact]
    public void MapDataDepthColorEvaluatesTheResourceGradient()
    {
        Host.NewEngine();
        var gradient = new Gradient();
        // A gradient from white at 0 to black at 1 gives red 0.5 halfway.
        gradient.SetKeys(new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(new Color(0, 0, 0), 1f) }, new[] { new GradientAlphaKey(1f, 0f) });
        Program.Prefab("Levels/MapData", go => go.AddComponent<MapData>().depthGradient = gradient);

        Color middle = MapData.DepthColor(0.5f);

        Assert.Equal(0.5f, middle.r, 3);
        // Calling DepthColor is expected to load the registered Levels/MapData prefab and set
        // Instance.
        Assert.True(MapData.Instance != null);
    }

    [Fact]
    public void EffectToggleTurnsEffectsOffOnStartAndWhenSettingsAreSaved()
    {
        Host.NewEngine();
        var go = new GameObject();
        var camera = go.AddComponent<Camera>();
        var effect = go.AddComponent<EffectToggle>();
        effect.SSAO = go.AddComponent<CampFire>();
        Host.Frames(1);
        Assert.False(effect.SSAO.enabled);

        effect.SSAO.enabled = true;
        camera.depthTextureMode = DepthTextureMode.Depth;
        // Saving settings turns the effect off again and clears the camera's depth texture mode.
        SettingsBase.onSettingsSaved();
        Assert.False(effect.SSAO.enabled);
        Assert.Equal(DepthTextureMode.None, camera.depthTextureMode);
    }

    [Fact]
    public void BattleModeTimerShowsMinutesAndSecondsOnceShown()
    {
        Host.NewEngine();
        var go = new GameObject();
        go.SetActive(false);
        var ui = go.AddComponent<BattleModeTimerUI>();
        ui.animator = go.AddComponent<Animator>();
        ui.timer = Host.Child<Text>(go, "timer");
        ui.label = Host.Child<Text>(go, "label");
        go.SetActive(true);

        ui.TimeInSeconds = 75;
        // Before Show, setting the time leaves the timer text empty.
        Assert.Equal("", ui.timer.text);
        ui.Show("#STORM_STAGE_SHRINKING");
        ui.TimeInSeconds = 75;

        // 75 s is shown as minutes:seconds, "1:15".
        Assert.Equal("1:15", ui.timer.text);
        Assert.EndsWith("The storm is closing in", ui.label.text);
        Assert.Equal("Show", ui.animator.currentState);
    }

    [Fact]
    public void BattleModeTutorialOpensTheHelpAtTheStormPages()
    {
        Host.NewEngine();
        Program.Prefab("PopupHelp", go =>
        {
            var help = go.AddComponent<PopupHelp>();
            help.pages = new[] { new GameObject("p0"), new GameObject("p1"), new GameObject("p2") };
            foreach (GameObject page in help.pages)
            {
                page.transform.SetParent(go.transform);
            }
            // With one category starting at page 2, the storm tutorial is expected to open page 1
            // and keep page 2 hidden.
            help.categoryFirstPages = new[] { 2 };
        });

        new GameObject().AddComponent<BattleModeTutorialUI>().ShowTutorialPopup();

        // The popup is expected to appear under the ScreenManager.
        PopupHelp shown = ScreenManager.Instance.GetComponentInChildren<PopupHelp>();
        Assert.True(shown.pages[1].activeSelf);
        Assert.False(shown.pages[2].activeSelf);
    }

    [Fact]
    public void NewsPopupAddsAParagraphPerCallAndHidesEmptyParts()
    {
        Host.NewEngine();
        var paragraph = new GameObject("paragraph");
        paragraph.SetActive(false);
        var container = paragraph.AddComponent<UpdateNewsContainer>();
        container.title = Host.Child<Text>(paragraph, "title");
        container.text = Host.Child<Text>(paragraph, "text");
        container.image = Host.Child<Image>(paragraph, "image");
        Resources.Add("paragraph", paragraph);
        paragraph.SetActive(true);
        var popupObject = new GameObject("news");
        popupObject.SetActive(false);
        var popup = popupObject.AddComponent<PopupUpdateNews>();
        popup.paragraphPrefab = paragraph;
        popup.contentRect = Host.Child<RectTransform>(popupObject, "content");
        popup.viewRect = Host.Child<RectTransform>(popupObject, "view");
        popupObject.SetActive(true);

        // "#START" becomes the title "Start". An empty string hides its Text object and a null
        // sprite hides the image.
        popup.AddParagraph("#START", "", null, null);
        popup.AddParagraph("", "#READY", null, new Sprite());

        Assert.Equal(2, popup.contentRect.childCount);
        var first = popup.contentRect.GetChild(0).GetComponent<UpdateNewsContainer>();
        Assert.Equal("Start", first.title.text);
        Assert.False(first.text.gameObject.activeSelf);
        Assert.False(first.image.gameObject.activeSelf);
        var second = popup.contentRect.GetChild(1).GetComponent<UpdateNewsContainer>();
        Assert.False(second.title.gameObject.activeSelf);
        Assert.Equal("Ready", second.text.text);
        Assert.True(second.image.gameObject.activeSelf);
    }
}
