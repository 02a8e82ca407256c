// Stand-in of the Unity engine: cameras (nothing is rendered).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public DepthTextureMode depthTextureMode { get; set; }
    }
}
