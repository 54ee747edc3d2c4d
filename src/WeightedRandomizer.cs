/*
 * Picks items at random in proportion to integer weights. Every Add, Remove or SetWeight calls
 * RecalculateWeights, which gives each item, in list order, a contiguous inclusive range of
 * integers. GetRandomItem draws one integer below the total and returns the item whose range holds
 * it.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeightedRandomizer {

	public List<WeightedItem> weightedItems;
	/// <summary>
	/// Indexes the same item objects by name, so SetWeight also changes the list entry. A duplicate
	/// name overwrites the index entry but not the list.
	/// </summary>
	public Dictionary<string,WeightedItem> weightedItemsDict;
	public int weightedRange;

	public WeightedRandomizer(){
		weightedItems = new List<WeightedItem> ();
		weightedItemsDict = new Dictionary<string, WeightedItem> ();
	}

	public void Add(WeightedItem newItem){
		weightedItems.Add (newItem);
		weightedItemsDict [newItem.name] = newItem;
		RecalculateWeights ();
	}

	public void Remove(WeightedItem rmItem){
		weightedItems.Remove (rmItem);
		weightedItemsDict.Remove (rmItem.name);
		RecalculateWeights ();
	}

	public WeightedItem Get(string name){
		return weightedItemsDict [name];
	}

	public void SetWeight(string name, int weight){
		weightedItemsDict [name].weight = weight;
		RecalculateWeights ();
	}

	/// <summary>
	/// weightedRange is not reset, but with no items GetRandomItem returns null anyway.
	/// </summary>
	public void Clear(){
		weightedItems.Clear ();
		weightedItemsDict.Clear ();
	}

	public void Print(){
		string print = string.Empty;
		foreach (WeightedItem item in weightedItems) {
			print += item.name+": "+item.weight + "\n";
		}
		Debug.Log (print);
	}

	/// <summary>
	/// Example: weights 3, 1 and 2 give ranges 0–2, 3–3 and 4–5, and a total of 6. A zero weight
	/// gives an upper bound below its lower bound, so that item is never chosen.
	/// </summary>
	public void RecalculateWeights(){
		int id = 0;
		int accWeight = 0;
		foreach (WeightedItem item in weightedItems) {
			item.groupID = id;
			item.lowerBound = accWeight;
			accWeight += item.weight;
			item.upperBound = accWeight - 1;
			id++;
		}
		weightedRange = accWeight;
	}

	public WeightedItem GetRandomItem(){
		// The int overload of Random.Range excludes the maximum, so rVal falls between 0 and
		// weightedRange − 1.
		int rVal = Random.Range (0,weightedRange);
		int id = 0;
		foreach (WeightedItem item in weightedItems) {
			id = item.groupID;
			// Items are checked in order, so testing only the upper bound is enough, since earlier
			// ranges have already caught smaller values.
			if (rVal <= item.upperBound) {
				return item;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns 0 when nothing is drawn, which is the same as the first item's ID.
	/// </summary>
	public int GetRandomGroupID(){
		WeightedItem randomItem = GetRandomItem ();
		if (randomItem == null) {
			return 0;
		}
		return randomItem.groupID;
	}
}

/// <summary>
/// groupID, lowerBound and upperBound are computed by WeightedRandomizer and hidden in the
/// Inspector, so only name and weight show there.
/// </summary>
[System.Serializable]
public class WeightedItem{
	public string name;
	public int weight;
	[HideInInspector]
	public int groupID;
	[HideInInspector]
	public int lowerBound;
	[HideInInspector]
	public int upperBound;

	/// <summary>
	/// The two constructors differ only in argument order.
	/// </summary>
	public WeightedItem(int newWeight, string newName = ""){
		weight = newWeight;
		name = newName;
		lowerBound = 0;
		upperBound = 0;
	}

	public WeightedItem(string newName, int newWeight){
		weight = newWeight;
		name = newName;
		lowerBound = 0;
		upperBound = 0;
	}

	public void Print(){
		Debug.Log (name+" ("+weight+"): "+lowerBound+" - "+upperBound);
	}
}

/// <summary>
/// Carries a payload of any type alongside its weight and name.
/// </summary>
[System.Serializable]
public class WeightedItem<T> : WeightedItem{
	public T item;

	public WeightedItem(T newItem, int newWeight, string newName = "") : base (newWeight, newName){
		item = newItem;
	}
}
