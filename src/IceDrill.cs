using UnityEngine;

/// <summary>
/// A player's ice drill; a faster drill goes through the ice sooner.
/// </summary>
public class IceDrill : MonoBehaviour
{
    const float DRILL_SECONDS = 8f;

    /// <summary>
    /// Which drill of the item table, counting from 1.
    /// </summary>
    public int drill = 1;

    public float DrillTime => DRILL_SECONDS / ItemManager.Instance.GetItem(ItemManager.Instance.GetItemID(ItemManager.DRILL, drill)).power;

    public void EquipDrill(int drill)
    {
        this.drill = drill;
    }
}
