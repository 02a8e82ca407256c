/*
 * Shows the player's money in a Text. When the amount changes, it waits timeToWait, then counts
 * from the shown value to the new one over timeToAdjust seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[RequireComponent(typeof(Text))]
public class UserMoneyIndicator : MonoBehaviour {

	private Text text;
	public float timeToAdjust;
	public float timeToWait;

	void OnEnable()
    {
		UserPlayerConfigure.Instance.UserInventory.onMoneyAmountChange += OnMoneyChange;	
	}
	void OnDisable()
    {
		UserPlayerConfigure.Instance.UserInventory.onMoneyAmountChange -= OnMoneyChange;
	}

	void Awake()
    {
		if(!text)
        {
			text = GetComponent<Text>();
			text.text = Formatter.Money(UserPlayerConfigure.Instance.UserInventory.Money);
		}

	}

	void OnMoneyChange(int money)
    {
		if(!text)
			text = GetComponent<Text>();
			
		// The shown text is parsed back to an int, and a shown zero or a zero duration jumps
		// straight to the new amount.
		if(timeToAdjust == 0 || int.Parse(text.text) == 0)
			text.text = Formatter.Money(money);
		else
			StartCoroutine(AdjustMoney(money));
	}

	IEnumerator AdjustMoney(int newAmount) 
    {
		yield return new WaitForSeconds(timeToWait);

		int prev = int.Parse(text.text);
		int current = prev;
		float timer = 0;

		while(timer < 1f)
        {
			timer += Time.deltaTime/timeToAdjust;
			// With timeToAdjust 2, going from 100 to 200 shows about 150 after one second.
			current = (int)Mathf.Lerp(prev, newAmount, timer);
			text.text = Formatter.Money(current);
			yield return null;
		}
		text.text = Formatter.Money(newAmount);
	}		
}
