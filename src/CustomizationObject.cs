/*
 * Base for purchasable items: id keys CharacterSetup's lists, and price 0 counts as owned.
 */
using UnityEngine;

public abstract class CustomizationObject : ScriptableObject
{
    public string id;
    public int price;

    public abstract bool IsOwned();
    public abstract void Buy();
}
