// Stand-in of the Unity engine: cameras (nothing is rendered; points project as a perspective camera would).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public DepthTextureMode depthTextureMode { get; set; }
        public float fieldOfView { get; set; } = 60f;

        /// <summary>
        /// The first enabled camera in the scene.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.enabled) return camera;
                }
                return null;
            }
        }

        /// <summary>
        /// Pixels from the screen's lower left corner; z is the distance in front of the camera.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float scale = local.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float aspect = (float)Screen.width / Screen.height;
            return new Vector3((local.x / (scale * aspect) + 1f) * 0.5f * Screen.width, (local.y / scale + 1f) * 0.5f * Screen.height, local.z);
        }
    }
}
