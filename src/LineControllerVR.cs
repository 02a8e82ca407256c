/// <summary>
/// The line of the rod in the VR hand. It is busy while the lure moves.
/// </summary>
public class LineControllerVR : FishingLineController
{
    public bool isBusy => lineEnd.GetComponent<iTween>();

    /// <summary>
    /// The VR rod's call: the line goes down as in PutDown().
    /// </summary>
    public void PutDown(UserPlayerFishingLogic player)
    {
        PutDown();
    }
}
