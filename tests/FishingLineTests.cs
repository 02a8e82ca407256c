using IceEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class FishingLineTests
{
    /// <summary>
    /// The fishing screen as its scene holds it, opened over a level where the user has drilled:
    /// the hole at the origin (rim 1.5 wide, 1 high), the water 0.5 under it, the rod tip at (0, 5,
    /// -1), the lure resting 5 down, the camera at (0, 2, -5) looking along z, and the VR rod's line.
    /// </summary>
    internal static FishingScene Scene(int ais = 0)
    {
        LevelScene level = LevelTests.Level(CompetitionType.Total_Weight, false, ais);
        SceneManager.AddScene("FishingScene", () =>
        {
            var root = new GameObject("fishing");
            root.SetActive(false);
            GameObject end = Place(root, "lineEnd", new Vector3(0, -5, 0));
            var line = Host.Wire(root.AddComponent<LineControllerVR>(), ("lineStart", Place(root, "lineStart", new Vector3(0, 5, -1))), ("lineEnd", end),
                ("lineEndVisual", Place(end, "lineEndVisual", end.transform.position)), ("iceRimHeight", 1f), ("iceRimRadius", 1.5f));
            var scene = Host.Wire(root.AddComponent<FishingScene>(), ("lineController", line));
            scene.water.transform.position = new Vector3(0, -0.5f, 0);
            scene.sceneCamera.transform.position = new Vector3(0, 2, -5);
            root.SetActive(true);
        });
        LevelTests.Run(0.2f);
        level.LocalPlayer.Drill();
        Assert.True(LevelTests.Run(9, () => ScreenManager.Instance.PeekScene() is FishingScene));
        return (FishingScene)ScreenManager.Instance.PeekScene();
    }

    static GameObject Place(GameObject parent, string name, Vector3 position)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.position = position;
        return go;
    }

    static Transform Point(LineControllerBase line, string name)
    {
        return ((GameObject)Host.Field(line, name)).transform;
    }

    internal static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True((expected - actual).magnitude < 1e-3f, expected + " != " + actual);
    }

    [Fact]
    public void LineStartsUpIsDrawnEachFrameAndEachUpdateMovesThePointsOfItsStage()
    {
        var line = (FishingLineController)Scene().lineController;
        Host.Frames(1);
        var renderer = (LineRenderer)Host.Field(line, "lineRenderer");
        Near(new Vector3(0, 15, 0), Point(line, "lineEnd").position);
        Near(new Vector3(0, 3, -2.7f), line.jigZoomPos);
        string[] points = { "lineStart", "lineMiddle_high", "lineMiddle", "lineEndVisual" };
        for (int i = 0; i < 4; i++)
        {
            Near(Point(line, points[i]).position, renderer.GetPosition(i));
        }
        Assert.Equal(0.001f * Mathf.Sqrt(13 * 13 + 5 * 5), renderer.startWidth, 5);

        Transform start = Point(line, "lineStart"), high = Point(line, "lineMiddle_high"), middle = Point(line, "lineMiddle"), end = Point(line, "lineEnd");
        void Lay(float endY)
        {
            end.position = new Vector3(0, endY, 0);
            middle.position = new Vector3(0.8f, -0.5f, 0);
            high.position = new Vector3(0.4f, 1, 0);
        }
        // In a frame of 0.05 s the middle points go half way, the lure a tenth.
        StandIn.Tick(0.05f);

        Lay(-5);
        line.UpdateLineDown();
        // The middle goes toward where the line crosses the rim's height, on the water; the high
        // point is where middle to tip crosses the hole; the lure drifts under the middle.
        Near(new Vector3(0.4f, -0.5f, -0.3f), middle.position);
        Near(new Vector3(0.3636f, 0, -0.3636f), high.position);
        Near(new Vector3(0.04f, -5, -0.03f), end.position);
        Lay(-5);
        line.UpdateLineMiddle();
        Near(new Vector3(0.4f, -0.5f, -0.25f), middle.position);
        Near(new Vector3(0.2f, 1, -0.3f), high.position);
        Lay(-5);
        line.UpdateLineUp();
        Near(new Vector3(0.68f, -0.725f, 0), middle.position);
        Near(start.position, high.position);
        Lay(-5);
        Vector3 down = (Vector3)Host.Field(line, "lineDown");
        line.UpdateInTransition();
        Near(down + new Vector3(0.8f - down.x, 0, -down.z) * 0.25f, (Vector3)Host.Field(line, "lineDown"));
        Lay(2);
        line.UpdateInTransition();
        down = (Vector3)Host.Field(line, "lineDown");
        Assert.True(down.x == 0 && down.z == 0);
        Near(start.position, middle.position);
        Near(start.position, high.position);

        // Slush holds the middle; the rim puts it back on its edge, toward where it was.
        ((Slush)Host.Field(line, "slush")).SlushPercent = 1;
        Lay(-5);
        line.UpdateLineDown();
        Near(new Vector3(0.8f, -0.5f, 0), middle.position);
        ((Slush)Host.Field(line, "slush")).SlushPercent = 0;
        middle.position = new Vector3(3, -0.5f, 0);
        line.UpdateLineDown();
        Near(new Vector3(1.5f, -0.5f, 0), middle.position);
    }

    [Fact]
    public void PutDownTakesTheLureIntoTheHoleAndDownUntilTheSceneRestsIt()
    {
        FishingScene scene = Scene();
        var line = (LineControllerVR)scene.lineController;
        Transform start = Point(line, "lineStart"), middle = Point(line, "lineMiddle"), end = Point(line, "lineEnd");
        start.localPosition = new Vector3(2, 6, 0);

        scene.playerLogic.PutDown(1, 5);
        line.PutDown();

        Assert.Equal(new Vector3(0, 5, -1), start.localPosition);
        Near(new Vector3(0, 18, 0), middle.position);
        LevelTests.Run(1);
        Assert.True(line.isBusy);
        Assert.InRange(end.position.y, -4.9f, 14.9f);
        LevelTests.Run(0.9f);
        Assert.False(line.isBusy);
        // At rest the scene keeps the lure at its depth under the line on the water.
        Assert.Equal(-5f, end.position.y, 4);
        Assert.Equal(-0.5f, middle.position.y, 5);
        // The storm forcing the player out closes the screen.
        Configure.Instance.CurrentLevel.LocalPlayer.FishingLogic.ForceStopFishing();
        Host.Frames(1);
        Assert.True(scene == null);
    }

    [Fact]
    public void PullingUpTheRodWindsTheLureInAndShowsItBeforeTheCamera()
    {
        FishingScene scene = Scene();
        scene.JigControls.PutDown();
        scene.playerLogic.equippedJigType = 2;
        scene.rodMovement.SetDepth(2);

        scene.playerLogic.PullUp();

        Assert.True(scene.IsBusy);
        LevelTests.Run(1.8f);
        Assert.False(scene.audioSource.isPlaying);
        LevelTests.Run(0.4f);
        Assert.True(scene.audioSource.isPlaying && scene.ripples.particles.isPlaying);
        Near(scene.water.transform.position, scene.ripples.particles.transform.position);
        Assert.True(LevelTests.Run(3.2f, () => !scene.IsBusy));
        var line = (FishingLineController)scene.lineController;
        Near(line.jigZoomPos + Vector3.up * 0.3f, Point(line, "lineEnd").position);
        Assert.True(scene.JigControls.gameObject.activeSelf);
        // Quitting winds the line off the screen and leaves it for the level; the player stops fishing.
        line.PullUp(null, true, 0, 0);
        LevelTests.Run(1.6f);
        Player user = Configure.Instance.CurrentLevel.LocalPlayer;
        Assert.True(scene == null && user.CurrentState == Player.PlayerState.Idle && ScreenManager.Instance.PeekScene() is LevelScene);
    }
}
