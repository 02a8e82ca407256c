/*
 * Replaces this placeholder with the equipped charm's prefab as a child, hiding the placeholder's
 * MeshRenderer. The charm gets its own rotation and scale, plus extra scale and a world offset in
 * VR. OnDisable and OnEnable hide and re-show the spawned object, and OnEnable re-places it under
 * this transform. ExecuteInEditMode makes these callbacks run in the editor as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FishingSceneCharm : MonoBehaviour
{
    private CustomizationCharm charm;
    private GameObject charmObject;
    [SerializeField]
    private float vrScale;
    [SerializeField]
    private Vector3 offset;

    /// <summary>
    /// On the first enable this runs before Start, so charmObject is still null and it returns.
    /// Later enables restore the spawned charm to a zero local position with the charm's rotation.
    /// </summary>
    private void OnEnable()
    {
        if (charmObject == null)
        {
            return;
        }
        charmObject.SetActive(true);
        charmObject.transform.SetParent(transform, false);
        charmObject.transform.localPosition = Vector3.zero;
        charmObject.transform.localRotation = Quaternion.Euler(charm.rotation);
    }

    void Start()
    {
        charm = CharacterSetup.Instance.GetCurrentCharm();
        // With no charm, or one without a prefab, the whole placeholder object is destroyed.
        if (charm == null || charm.charmObject == null)
        {
            Destroy(gameObject);
            return;
        }
        var mr = GetComponent<MeshRenderer>();
        mr.enabled = false;
        charmObject = Instantiate(charm.charmObject);
        charmObject.transform.localScale = Vector3.one * charm.scaleMultiplier;
        charmObject.transform.localPosition = Vector3.zero;
        // worldPositionStays false keeps the scale and position set above as local values under
        // this transform.
        charmObject.transform.SetParent(transform, false);
        charmObject.transform.localRotation = Quaternion.Euler(charm.rotation);
        if (!Configure.Instance.VR)
        {
            return;
        }
        // The VR adjustments apply only on spawn. offset is added in world space after parenting.
        charmObject.transform.localScale *= vrScale;
        charmObject.transform.position += offset;
    }

    void OnDisable()
    {
        if (charmObject)
        {
            charmObject.SetActive(false);
        }
    }
}
