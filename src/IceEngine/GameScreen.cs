using UnityEngine;

namespace IceEngine
{
    /// <summary>
    /// A screen: the root component of a scene that ScreenManager shows. It joins the screen
    /// stack when it starts; OnActivate and OnDeactivate follow it becoming the top screen or
    /// being covered.
    /// </summary>
    public class GameScreen : MonoBehaviour
    {
        public virtual void Start()
        {
            ScreenManager.Instance.ScreenStarted(this);
        }

        public virtual void OnEnable()
        {
        }

        public virtual void Update()
        {
        }

        public virtual void OnActivate()
        {
        }

        public virtual void OnDeactivate()
        {
        }

        public virtual void OnBackButton()
        {
            ScreenManager.Instance.Back();
        }
    }
}
