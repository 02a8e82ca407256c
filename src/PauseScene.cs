using System;

/// <summary>
/// The pause screen: the game is paused from its start until it is closed.
/// </summary>
public class PauseScene : GameScreen
{
    public static event Action onPause = () => { };
    public static event Action onUnpause = () => { };

    public override void Start()
    {
        base.Start();
        onPause();
    }

    void OnDestroy()
    {
        onUnpause();
    }
}
