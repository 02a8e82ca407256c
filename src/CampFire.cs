/*
 * Lights a campfire after enough quick clicks. Start hides the fire and stops the audio. Each
 * click plays sparks. Once the decaying click count passes 7, the fire and sound start and the
 * level's campfire achievement is recorded. The highlight and this component are then removed.
 */
using UnityEngine;

public class CampFire : MonoBehaviour, Clickable
{
    public ParticleSystem fireParticles;
    public ParticleSystem sparkParticles;

    private float clickCount = 0;
    private float lastClick;

    void Start()
    {
        if (!fireParticles || !sparkParticles)
        {
            Destroy(this);
            return;
        }
        GetComponent<AudioSource>().Stop();
        fireParticles.playOnAwake = false;
        fireParticles.Clear();
        fireParticles.Stop();
        fireParticles.gameObject.SetActive(false);
    }

    public void Clicked(RaycastHit hit)
    {
        clickCount++;
        sparkParticles.Play();
        if (clickCount > 7)
        {
            GetComponent<AudioSource>().Play();
            fireParticles.gameObject.SetActive(true);
            fireParticles.Play();
            AchievementManager.Instance.AddCampfireFromMap(Configure.Instance.ActiveLevel);
            if (GetComponent<HighlightObject>())
            {
                Destroy(GetComponent<HighlightObject>());
            }
            Destroy(this);
        }
        // The count loses one point per second since the previous click. With clicks 0.25 s apart,
        // each click nets +0.75. On the first click lastClick is still 0, so once a second has
        // passed since start the count drops back to 0.
        clickCount = Mathf.Clamp(clickCount - (Time.time - lastClick), 0, 100);
        lastClick = Time.time;
    }
}
