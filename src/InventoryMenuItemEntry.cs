using UnityEngine;

// Token: 0x02000349 RID: 841
public class InventoryMenuItemEntry : MonoBehaviour
{
	// Token: 0x060016E3 RID: 5859 RVA: 0x00090229 File Offset: 0x0008E629
	public void Selected()
	{
		// This forwards the click to the owning menu. Unused slots carry index -1, which
		// ItemSelected ignores.
		if (this.parentInventoryMenu != null)
		{
			this.parentInventoryMenu.ItemSelected(this.index);
		}
	}

	// Token: 0x040017C2 RID: 6082
	[HideInInspector]
	public InventoryMenu parentInventoryMenu;

	// Token: 0x040017C3 RID: 6083
	[HideInInspector]
	public int index;
}
