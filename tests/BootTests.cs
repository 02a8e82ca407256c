/*
 * Checks what Host.Boot sets up: the network manager parented under the game object, the lobby and
 * achievement managers, a start counter in PlayerPrefs and, one frame later, the sound manager
 * playing the first music clip together with the game's gravity. The second test feeds a proxy
 * answer through Host.ProxyAnswer and polls frames until Configure holds it as the public address.
 */
using System.Threading;
using IceEngine;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class BootTests
{
    [Fact]
    public void BootStartsServicesNetworkManagerAndMusic()
    {
        Game game = Host.Boot();

        Assert.IsType<MyNetworkManager>(NetworkManager.singleton);
        Assert.Same(game.transform, NetworkManager.singleton.transform.parent);
        Assert.Same(game.GetComponent<MobileLobbyManager>(), LobbyManager.Instance);
        Assert.Same(game.GetComponent<NullAchievementManager>(), AchievementManager.Instance);
        // Expecting exactly 1 relies on the preferences starting empty for each boot.
        Assert.Equal(1, PlayerPrefs.GetInt("GameStartedCount", 0));

        // The sound manager and its music are checked only after one frame has run.
        Host.Frames(1);

        Assert.True(ScreenManager.Instance.GetComponent<SoundManager>() == null);
        Assert.Same(game.transform, SoundManager.Instance.transform.parent);
        var music = SoundManager.Instance.GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        Assert.Same(SoundTable.Instance.music[0], music.clip);
        Assert.Equal(-40f, Physics.gravity.y);
    }

    [Fact]
    public void BootLooksUpThePublicAddress()
    {
        Host.ProxyAnswer = "203.0.113.7";
        Host.Boot();

        // The lookup completes asynchronously, so the test polls up to 200 frames with 10 ms
        // sleeps, about 2 s, before asserting.
        for (int i = 0; i < 200 && Configure.Instance.PublicIP != "203.0.113.7"; i++)
        {
            Host.Frames(1);
            Thread.Sleep(10);
        }

        Assert.Equal("203.0.113.7", Configure.Instance.PublicIP);
    }
}
