/*
 * Passes a selection of this grid slot to its inventory menu, with the slot's index (-1 for unused
 * slots).
 */
using UnityEngine;

public class InventoryMenuItemEntry : MonoBehaviour
{
	public void Selected()
	{
		if (this.parentInventoryMenu != null)
		{
			this.parentInventoryMenu.ItemSelected(this.index);
		}
	}

	[HideInInspector]
	public InventoryMenu parentInventoryMenu;

	[HideInInspector]
	public int index;
}
