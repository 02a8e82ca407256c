using System;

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
