using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Token: 0x02000348 RID: 840
public class InventoryMenu : MonoBehaviour
{
	// Token: 0x060016D7 RID: 5847 RVA: 0x00090028 File Offset: 0x0008E428
	public void Awake()
	{
		// This caches the parts the menu needs and hides the menu and its border until LoadMenu is
		// called.
		this.itemEntryPrefab = ChaosBundle.Get("Assets/Prefabs/UI/InventoryUIItemEntry.prefab");
		this.itemEntries = new List<InventoryMenu.InventoryItemEntry>();
		this.itemArea = base.transform.Find("ItemArea");
		this.selectionTrans = base.transform.Find("SelectionBorder").GetComponent<RectTransform>();
		this.selectionBorder = base.transform.Find("SelectionBorder").GetComponent<Image>();
		// selectionColor is a copy of the starting color. Its alpha is animated and written back
		// each frame.
		this.selectionColor = this.selectionBorder.color;
		TextManager.AddUIRef("playerMenu-relicsTitle", base.transform.Find("TitleBar/Text").GetComponent<Text>(), true);
		this.selectionTrans.gameObject.SetActive(false);
		base.gameObject.SetActive(false);
	}

	// Token: 0x060016D8 RID: 5848 RVA: 0x001320C0 File Offset: 0x001304C0
	public void Update()
	{
		// Input is handled only with a player, focus and at least one item.
		if (this.player == null || !this.hasFocus || this.itemCount == 0)
		{
			return;
		}
		this.HandleNavigation();
		this.HandleSelectionColor();
		this.HandleDropItem();
		// Leaving the menu closes the whole equip menu, not just the inventory.
		if (GameUI.PlayerLeftMenu(this.player))
		{
			this.equipMenu.ExitMenu(true);
		}
	}

	// Token: 0x060016D9 RID: 5849 RVA: 0x001320C0 File Offset: 0x001304C0
	private void HandleSelectionColor()
	{
		// The border alpha bounces between 0.6 and 1 at 1 per second, about 0.4 s each way.
		if ((this.selectionBorder.color.a >= 1f && !this.fadeOut) || (this.selectionBorder.color.a <= 0.6f && this.fadeOut))
		{
			this.fadeOut = !this.fadeOut;
		}
		this.selectionColor.a += Time.deltaTime * (float)(this.fadeOut ? -1 : 1);
		this.selectionBorder.color = this.selectionColor;
	}

	// Token: 0x060016DA RID: 5850 RVA: 0x00132170 File Offset: 0x00130570
	private void HandleNavigation()
	{
		this.navigationVector = this.player.inputDevice.GetMoveVector();
		// One step per push: a move needs a magnitude above 0.3, and the stick must fall below 0.2
		// before the next move counts.
		if (this.inputReceived && this.navigationVector.magnitude < 0.2f)
		{
			this.inputReceived = false;
			return;
		}
		if (this.inputReceived || this.navigationVector.magnitude <= 0.3f)
		{
			return;
		}
		SoundManager.PlayAudio("MenuMove", 1f, false, -1f, -1f);
		this.inputReceived = true;
		// This is the index of the first item in the current row. For example, with 6 columns,
		// index 8 gives 6.
		this.row = this.navigationIndex / this.columnCount * this.columnCount;
		if (Mathf.Abs(this.navigationVector.x) > Mathf.Abs(this.navigationVector.y))
		{
			if (this.navigationVector.x > 0f)
			{
				// Moving right wraps to the start of the same row, also from the last item of a
				// partial row. With 11 items, index 10 goes to 6.
				this.column = this.navigationIndex + 1;
				this.navigationIndex = ((this.column < this.row + this.columnCount && this.column < this.itemCount) ? this.column : this.row);
			}
			else
			{
				// Moving left from the first column wraps to the row's end, or to the last item if
				// the row is partial. With 11 items, index 6 goes to 10.
				this.column = this.navigationIndex - 1;
				if (this.column < this.row)
				{
					if (this.column + this.columnCount < this.itemCount)
					{
						this.navigationIndex = this.column + this.columnCount;
					}
					else
					{
						this.navigationIndex = this.itemCount - 1;
					}
				}
				else
				{
					this.navigationIndex = this.column;
				}
			}
		}
		else if (this.navigationVector.y > 0f)
		{
			if (this.navigationIndex - this.columnCount < 0)
			{
				// Moving up from the top row hands focus to the equip menu along with the current
				// index.
				this.SwapFocus(false, true);
				return;
			}
			this.navigationIndex -= this.columnCount;
		}
		else if (this.navigationIndex + this.columnCount < this.itemCount)
		{
			// Moving down goes one full row.
			this.navigationIndex += this.columnCount;
		}
		else if (this.row + this.columnCount < this.itemCount)
		{
			// If the row below is shorter, the selection lands on its last item. From the bottom
			// row, nothing changes.
			this.navigationIndex = this.itemCount - 1;
		}
		this.SelectItem(this.navigationIndex);
	}

	// Token: 0x060016DB RID: 5851 RVA: 0x00132384 File Offset: 0x00130784
	private void HandleDropItem()
	{
		if (!this.player.inputDevice.GetButtonDown("Interact"))
		{
			return;
		}
		// The list is rebuilt after the drop. The index stays the same so the following item takes
		// the dropped slot. If the last item was dropped, the index steps back one. If nothing is
		// left, focus returns to the equip menu.
		this.player.inventory.DropItem(this.selectedItem.ID);
		int num = this.navigationIndex;
		this.LoadMenu(this.player);
		if (num >= this.itemCount)
		{
			num--;
			if (num < 0)
			{
				this.navigationIndex = 0;
				this.SwapFocus(false, false);
				return;
			}
		}
		this.navigationIndex = num;
		this.SelectItem(this.navigationIndex);
	}

	// Token: 0x060016DC RID: 5852 RVA: 0x001323EC File Offset: 0x001307EC
	private void SelectItem(int navIndex)
	{
		// navIndex must be below itemCount, because pooled entries past that index are hidden.
		this.selectionTrans.position = this.itemEntries[navIndex].rectTrans.position;
		this.selectedItem = this.player.inventory.GetItem(this.givenItemList[navIndex]);
		// The info text is written only while focused, so the equip menu's text is not
		// overwritten.
		if (this.hasFocus)
		{
			this.infoString = "[<color=#FFCC00>" + TextManager.GetItemName(this.selectedItem.ID) + "</color>]";
			if (this.selectedItem.isCursed)
			{
				this.infoString = this.infoString + " [<color=#FF0000>" + TextManager.GetUIText("inventory-cursedTag") + "</color>]";
			}
			this.infoString = this.infoString + "\n" + TextManager.GetItemDescription(this.selectedItem.ID);
			this.infoText.text = this.infoString;
		}
	}

	// Token: 0x060016DD RID: 5853 RVA: 0x001324E0 File Offset: 0x001308E0
	public void LoadMenu(Player p)
	{
		this.player = p;
		this.givenItemList = this.player.inventory.GetItemIDList();
		this.itemCount = this.givenItemList.Count;
		// At most 30 entries are shown. Items past the 30th cannot be seen or selected.
		if (this.givenItemList.Count > 30)
		{
			Debug.Log("Items won't fit in inventory");
			this.itemCount = 30;
		}
		// Entries are pooled. New ones are created only when the count exceeds the pool, and none
		// are ever destroyed.
		for (int i = this.itemEntries.Count; i < this.itemCount; i++)
		{
			this.itemObject = UnityEngine.Object.Instantiate<GameObject>(this.itemEntryPrefab);
			this.itemObject.transform.SetParent(this.itemArea.transform);
			this.itemEntries.Add(new InventoryMenu.InventoryItemEntry(string.Empty, this.itemObject.GetComponent<RectTransform>(), this.itemObject.GetComponent<Image>(), this.itemObject.GetComponent<InventoryMenuItemEntry>()));
		}
		for (int j = 0; j < this.itemCount; j++)
		{
			this.column = j % this.columnCount;
			this.row = j / this.columnCount;
			// The layout uses normalized anchors. Column 2 gives xMin = 0.03 + 0.165 × 2 = 0.36.
			// Row 1 gives yMax = 1 − (0.1 + 0.44) = 0.46, with a bottom of 0.14.
			this.xMin = this.initWidthSpacing + (this.entryWidth + this.widthSpacing) * (float)this.column;
			this.yMax = 1f - (this.initHeightSpacing + (this.entryHeight + this.heightSpacing) * (float)this.row);
			this.entry = this.itemEntries[j];
			this.entry.rectTrans.gameObject.name = this.givenItemList[j];
			this.entry.entryScript.parentInventoryMenu = this;
			this.entry.entryScript.index = j;
			this.entry.itemID = this.givenItemList[j];
			this.entry.rectTrans.anchorMin = new Vector2(this.xMin, this.yMax - this.entryHeight);
			this.entry.rectTrans.anchorMax = new Vector2(this.xMin + this.entryWidth, this.yMax);
			// Zero offsets make the rect match its anchors exactly. Scale is reset because
			// SetParent keeps world scale by default.
			this.entry.rectTrans.offsetMin = Vector2.zero;
			this.entry.rectTrans.offsetMax = Vector2.zero;
			this.entry.rectTrans.localScale = Vector3.one;
			this.entry.image.enabled = true;
			this.entry.image.sprite = IconManager.GetItemIcon((j < this.givenItemList.Count) ? this.givenItemList[j] : IconManager.unavailableItemName);
		}
		// Unused entries get index -1, so clicks on them are ignored by ItemSelected.
		for (int k = this.itemCount; k < this.itemEntries.Count; k++)
		{
			this.entry = this.itemEntries[k];
			this.entry.rectTrans.gameObject.name = "(None)";
			this.entry.entryScript.parentInventoryMenu = this;
			this.entry.entryScript.index = -1;
			this.entry.itemID = string.Empty;
			this.entry.image.enabled = false;
		}
		base.gameObject.SetActive(true);
		// An empty inventory passes focus back to the equip menu.
		if (this.itemCount == 0)
		{
			this.SwapFocus(false, false);
			return;
		}
		this.navigationIndex = 0;
		this.SelectItem(this.navigationIndex);
	}

	// Token: 0x060016DE RID: 5854 RVA: 0x000900D1 File Offset: 0x0008E4D1
	public void ExitMenu()
	{
		// ExitMenu only hides the menu. The pooled entries and focus state are kept.
		base.gameObject.SetActive(false);
	}

	// Token: 0x060016DF RID: 5855 RVA: 0x000900DF File Offset: 0x0008E4DF
	private void SwapFocus(bool takeFocus = false, bool giveNavIndex = false)
	{
		// Passing false gives focus to the equip menu.
		this.SetFocus(takeFocus, -1);
		this.equipMenu.SetFocus(!takeFocus, giveNavIndex ? this.navigationIndex : -1);
	}

	// Token: 0x060016E0 RID: 5856 RVA: 0x00132864 File Offset: 0x00130C64
	public void SetFocus(bool status, int incIndex = -1)
	{
		// The menu cannot take focus while empty, so focus is passed back to the equip menu.
		if (status && this.itemCount == 0)
		{
			this.SwapFocus(false, false);
			return;
		}
		this.hasFocus = status;
		this.equipMenu.dropPrompt.SetActive(status);
		if (this.selectionTrans != null)
		{
			this.selectionTrans.gameObject.SetActive(status);
		}
		if (status)
		{
			// An incoming index of -1 becomes 5. An index below itemCount becomes its first-row
			// column, so 8 becomes 2. Anything else becomes the last item.
			if (incIndex < 0)
			{
				incIndex = 5;
			}
			if (incIndex < this.itemCount)
			{
				incIndex %= 6;
			}
			else
			{
				incIndex = this.itemCount - 1;
			}
			this.navigationIndex = incIndex;
			this.SelectItem(this.navigationIndex);
		}
		// This makes the stick push that moved focus here not count as a move.
		this.inputReceived = true;
	}

	// Token: 0x060016E1 RID: 5857 RVA: 0x001328F3 File Offset: 0x00130CF3
	public void ItemSelected(int itemIndex)
	{
		// Out-of-range indices, including the -1 of unused entries, are ignored. Focus is taken
		// first so that SelectItem writes the info text. The index assigned by SetFocus is then
		// overridden.
		if (itemIndex < 0 || itemIndex >= this.itemCount)
		{
			return;
		}
		this.SwapFocus(true, false);
		this.SelectItem(itemIndex);
		this.navigationIndex = itemIndex;
	}

	// Token: 0x0400179C RID: 6044
	public int columnCount = 6;

	// Token: 0x0400179D RID: 6045
	public int rowCount = 2;

	// Token: 0x0400179E RID: 6046
	public float entryWidth = 0.115f;

	// Token: 0x0400179F RID: 6047
	public float initWidthSpacing = 0.03f;

	// Token: 0x040017A0 RID: 6048
	public float widthSpacing = 0.05f;

	// Token: 0x040017A1 RID: 6049
	public float entryHeight = 0.32f;

	// Token: 0x040017A2 RID: 6050
	public float initHeightSpacing = 0.1f;

	// Token: 0x040017A3 RID: 6051
	public float heightSpacing = 0.12f;

	// Token: 0x040017A4 RID: 6052
	private GameObject itemEntryPrefab;

	// Token: 0x040017A5 RID: 6053
	private Transform itemArea;

	// Token: 0x040017A6 RID: 6054
	private List<InventoryMenu.InventoryItemEntry> itemEntries;

	// Token: 0x040017A7 RID: 6055
	private List<string> givenItemList;

	// Token: 0x040017A8 RID: 6056
	private GameObject itemObject;

	// Token: 0x040017A9 RID: 6057
	private InventoryMenu.InventoryItemEntry entry;

	// Token: 0x040017AA RID: 6058
	private int itemCount;

	// Token: 0x040017AB RID: 6059
	private int column;

	// Token: 0x040017AC RID: 6060
	private int row;

	// Token: 0x040017AD RID: 6061
	private float xMin;

	// Token: 0x040017AE RID: 6062
	private float yMax;

	// Token: 0x040017AF RID: 6063
	public Player player;

	// Token: 0x040017B0 RID: 6064
	[HideInInspector]
	public EquipMenu equipMenu;

	// Token: 0x040017B1 RID: 6065
	[HideInInspector]
	public GameObject infoWindow;

	// Token: 0x040017B2 RID: 6066
	[HideInInspector]
	public Text infoText;

	// Token: 0x040017B3 RID: 6067
	private string infoString;

	// Token: 0x040017B4 RID: 6068
	private bool hasFocus;

	// Token: 0x040017B5 RID: 6069
	private int navigationIndex;

	// Token: 0x040017B6 RID: 6070
	private Vector2 navigationVector;

	// Token: 0x040017B7 RID: 6071
	private bool inputReceived;

	// Token: 0x040017B8 RID: 6072
	private RectTransform selectionTrans;

	// Token: 0x040017B9 RID: 6073
	private Image selectionBorder;

	// Token: 0x040017BA RID: 6074
	private Color selectionColor;

	// Token: 0x040017BB RID: 6075
	private bool fadeOut;

	// Token: 0x040017BC RID: 6076
	private Item selectedItem;

	// Token: 0x02000447 RID: 1095
	private class InventoryItemEntry
	{
		// Token: 0x06001A9C RID: 6812 RVA: 0x000AB68E File Offset: 0x000A9A8E
		public InventoryItemEntry(string id, RectTransform rTrans, Image img, InventoryMenuItemEntry entry)
		{
			this.itemID = id;
			this.rectTrans = rTrans;
			this.image = img;
			this.entryScript = entry;
		}

		// Token: 0x04001D61 RID: 7521
		public string itemID;

		// Token: 0x04001D62 RID: 7522
		public RectTransform rectTrans;

		// Token: 0x04001D63 RID: 7523
		public Image image;

		// Token: 0x04001D64 RID: 7524
		public InventoryMenuItemEntry entryScript;
	}
}
