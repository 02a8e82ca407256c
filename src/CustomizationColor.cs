/*
 * Color asset whose ownership comes from CharacterSetup. Buy removes the price, then acquires
 * before equipping, since EquipColor accepts only owned ids.
 */
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "CharacterCustomizationColor", menuName = "CharacterCustomization/Color")]
public class CustomizationColor : CustomizationObject
{
    public Color color;

    public override bool IsOwned()
    {
        return CharacterSetup.Instance.OwnColor(id);
    }
    public override void Buy()
    {
        UserPlayerConfigure.Instance.UserInventory.RemoveMoney(price);
        CharacterSetup.Instance.AcquireColor(id);
        CharacterSetup.Instance.EquipColor(id);
    }
}
