/*
 * Removes count units of the currency item from the inventory after checking there are enough,
 * upper-casing currencyId for both calls, and logs success, failure or shortage.
 */
using UnityEngine;

public class StoreTest : MonoBehaviour 
{
	public RC_Inventory inventory;
	public string currencyId = "Coin";

	public void RemoveCoins (int count)
	{
		if(inventory.HasItemCount(currencyId.ToUpper(), count))
		{
			if(inventory.RemoveItem(currencyId.ToUpper(), count))
			{
				Debug.Log("Removed " + count + " of " + currencyId);
			}
			else
			{
				Debug.LogError("Failed to remove " + count + " of " + currencyId);
			}
		}
		else
		{
			Debug.LogWarning("You do not have " + count + " " + currencyId);
		}
	}
}
