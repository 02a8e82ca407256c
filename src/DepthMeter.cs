using UnityEngine;

/// <summary>
/// The depth gauge at the hole. Its indicator, from the surface (0) to the bottom of the gauge
/// (1), is the depth the player chooses; the lure's mark sinks there at the rod's speed when the
/// rod is put down and comes back up when it is pulled up.
/// </summary>
public class DepthMeter : MonoBehaviour
{
    public float maxDepth = 10f;
    public float indicator;

    float target;
    float speed;

    public float LureDepth { get; private set; }

    public void MoveIndicator(float delta)
    {
        indicator = Mathf.Clamp01(indicator + delta);
    }

    /// <summary>
    /// Returns the chosen depth in metres.
    /// </summary>
    public float PutDown(float metersPerSecond)
    {
        speed = metersPerSecond;
        target = indicator * maxDepth;
        return target;
    }

    public void PullUp()
    {
        target = 0f;
    }

    void Update()
    {
        LureDepth = Mathf.MoveTowards(LureDepth, target, speed * Time.deltaTime);
    }
}
