/*
 * Hat asset with prefab and sprite. Buy charges the price and acquires the hat before equipping
 * it, because EquipHat skips hats that are not owned.
 */
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "CharacterCustomizationHat", menuName = "CharacterCustomization/Hat")]
public class CustomizationHat : CustomizationObject
{
    public GameObject hatObject;
    public Sprite sprite;

    public override bool IsOwned()
    {
        return CharacterSetup.Instance.OwnHat(id);
    }
    public override void Buy()
    {
        UserPlayerConfigure.Instance.UserInventory.RemoveMoney(price);
        CharacterSetup.Instance.AcquireHat(id);
        CharacterSetup.Instance.EquipHat(id);
    }
}
