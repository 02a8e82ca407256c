/*
 * Charm asset holding the prefab, sprite, rotation and scale that FishingSceneCharm uses when
 * placing it. Buy deducts the price, acquires the charm and only then equips it, because
 * EquipCharm ignores ids not yet owned.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CharacterCustomizationCharm", menuName = "CharacterCustomization/Charm")]
public class CustomizationCharm : CustomizationObject
{
    public GameObject charmObject;
    public Sprite sprite;
    public Vector3 rotation;
    public float scaleMultiplier = 1;

    public override bool IsOwned()
    {
        return CharacterSetup.Instance.OwnCharm(id);
    }
    public override void Buy()
    {
        UserPlayerConfigure.Instance.UserInventory.RemoveMoney(price);
        CharacterSetup.Instance.AcquireCharm(id);
        CharacterSetup.Instance.EquipCharm(id);
    }
}
