using UnityEngine;

/// <summary>
/// The rings of waves where the line breaks the water.
/// </summary>
public class Ripples : MonoBehaviour
{
    public ParticleSystem particles;

    public void Emit(Vector3 position, float size)
    {
        particles.transform.position = position;
        particles.transform.localScale = Vector3.one * size;
        particles.Play();
    }
}
