using System;
using System.Collections.Generic;

namespace IceEngine
{
    /// <summary>
    /// The items and money a player owns.
    /// </summary>
    public class Inventory
    {
        public event Action<int> onMoneyAmountChange;

        public int Money { get; private set; }

        /// <summary>
        /// The id of the equipped item of each item type.
        /// </summary>
        public readonly Dictionary<int, int> equipped = new Dictionary<int, int>();

        /// <summary>
        /// Equips the item in place of the one of its type.
        /// </summary>
        public void EquipItem(int itemId)
        {
            equipped[ItemManager.Instance.GetItem(itemId).type] = itemId;
        }

        /// <summary>
        /// Spends money; what is spent counts towards the achievements' MoneyUsed.
        /// </summary>
        public void RemoveMoney(int amount)
        {
            Money -= amount;
            AchievementManager.Instance.MoneyUsed += amount;
            if (onMoneyAmountChange != null)
            {
                onMoneyAmountChange(Money);
            }
        }
    }
}
