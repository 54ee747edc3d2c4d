/*
 * Serializable name-and-price entries, held together in one array as a price list.
 */
using UnityEngine;

[System.Serializable]
public class StorePrice
{
	public string name = string.Empty;
	public int price;

	public override string ToString()
	{
		return name + ": " + price;
	}
}

[System.Serializable]
public class StorePrices
{
	public StorePrice[]	storePrices;
}
