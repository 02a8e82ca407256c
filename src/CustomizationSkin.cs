/*
 * Skin asset with gender flag, material, mesh and sprite. Buy charges the price, acquires the
 * skin, then equips it, an order needed because EquipSkin rejects unowned ids.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CharacterCustomizationHat", menuName = "CharacterCustomization/Skin")]
public class CustomizationSkin : CustomizationObject
{
    public bool isMale;
    public Material material;
    public Mesh mesh;
    public Sprite sprite;

    public override bool IsOwned()
    {
        return CharacterSetup.Instance.OwnSkin(id);
    }
    public override void Buy()
    {
        UserPlayerConfigure.Instance.UserInventory.RemoveMoney(price);
        CharacterSetup.Instance.AcquireSkin(id);
        CharacterSetup.Instance.EquipSkin(id);
    }
}
