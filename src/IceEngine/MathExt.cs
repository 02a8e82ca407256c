using UnityEngine;

namespace IceEngine
{
    public static class MathExt
    {
        /// <summary>
        /// The angle from one direction to the other in radians, counterclockwise positive.
        /// </summary>
        public static float AngleSigned(Vector2 from, Vector2 to)
        {
            return Mathf.Atan2(from.x * to.y - from.y * to.x, Vector2.Dot(from, to));
        }
    }
}
