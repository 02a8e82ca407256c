using UnityEngine;

/// <summary>
/// The fishing line in the fishing scene: from the rod tip (lineStart) over the ice rim
/// (lineMiddle_high) and the water (lineMiddle) down to the lure (lineEnd, drawn at
/// lineEndVisual). The scene initializes it and moves it as the rod goes down and up.
/// </summary>
public abstract class LineControllerBase : MonoBehaviour
{
    [SerializeField] protected GameObject lineStart;
    [SerializeField] protected GameObject lineMiddle_high;
    [SerializeField] protected GameObject lineMiddle;
    [SerializeField] protected GameObject lineEnd;
    [SerializeField] protected GameObject lineEndVisual;
    [SerializeField] protected LineRenderer lineRenderer;
    [SerializeField] protected Slush slush;
    [SerializeField] protected Vector3 holeCenter;
    [SerializeField] protected float iceRimHeight;
    [SerializeField] protected float iceRimRadius = 1f;

    protected FishingScene scene;
    protected bool hasLineStart;
    protected bool lineIsUp;
    protected Vector3 lineStartPosition;
    protected Vector3 lineUp;
    protected Vector3 lineDown;
    protected Vector3 lineEndVisualOffset;

    public Vector3 HoleCenter => holeCenter;
    public Transform Lure => lineEndVisual.transform;

    public virtual void Initialize(FishingScene scene)
    {
        this.scene = scene;
        hasLineStart = lineStart != null;
        if (hasLineStart)
        {
            lineStartPosition = lineStart.transform.localPosition;
        }
    }

    public abstract void UpdateLineDown();
    public abstract void UpdateLineMiddle();
    public abstract void UpdateLineUp();
    public abstract void UpdateInTransition();
    public abstract void ZoomToJig(float delay = 2.2f);
    public abstract void Hide();
    public abstract void PutDown();
    public abstract void PullUp(GameObject fish, bool quitScene, float delay, float fishWeight);
    public abstract void MoveOffScreen();
}
