/*
 * A grid of item icons for a player's inventory that shares focus and an info panel with an equip
 * menu. LoadMenu reads the player's item IDs, grows a pool of entry objects and lays them out by
 * anchors. While it has focus, Update moves a pulsing selection border with the stick, shows the
 * selected item's text and drops the item on Interact. Focus passes to the equip menu when moving
 * up out of the top row or when no items remain. Pointer clicks arrive through ItemSelected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InventoryMenu : MonoBehaviour
{
	public void Awake()
	{
		this.itemEntryPrefab = ChaosBundle.Get("Assets/Prefabs/UI/InventoryUIItemEntry.prefab");
		this.itemEntries = new List<InventoryMenu.InventoryItemEntry>();
		this.itemArea = base.transform.Find("ItemArea");
		this.selectionTrans = base.transform.Find("SelectionBorder").GetComponent<RectTransform>();
		this.selectionBorder = base.transform.Find("SelectionBorder").GetComponent<Image>();
		this.selectionColor = this.selectionBorder.color;
		TextManager.AddUIRef("playerMenu-relicsTitle", base.transform.Find("TitleBar/Text").GetComponent<Text>(), true);
		this.selectionTrans.gameObject.SetActive(false);
		// Starts hidden; LoadMenu activates it.
		base.gameObject.SetActive(false);
	}

	public void Update()
	{
		// Nothing runs until LoadMenu has set a player, the menu has focus and at least one item
		// exists.
		if (this.player == null || !this.hasFocus || this.itemCount == 0)
		{
			return;
		}
		this.HandleNavigation();
		this.HandleSelectionColor();
		this.HandleDropItem();
		if (GameUI.PlayerLeftMenu(this.player))
		{
			this.equipMenu.ExitMenu(true);
		}
	}

	private void HandleSelectionColor()
	{
		// Alpha bounces between 0.6 and 1 at one unit per second, so one swing takes about 0.4
		// seconds; the turn is decided from last frame's color.
		if ((this.selectionBorder.color.a >= 1f && !this.fadeOut) || (this.selectionBorder.color.a <= 0.6f && this.fadeOut))
		{
			this.fadeOut = !this.fadeOut;
		}
		this.selectionColor.a += Time.deltaTime * (float)(this.fadeOut ? -1 : 1);
		this.selectionBorder.color = this.selectionColor;
	}

	private void HandleNavigation()
	{
		this.navigationVector = this.player.inputDevice.GetMoveVector();
		// A move fires when the stick passes 0.3, and the next can fire only after it drops below
		// 0.2, so one push moves one cell.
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
		// row holds the index of the first cell in the current row, not a row number: with 6
		// columns, index 8 gives 6.
		this.row = this.navigationIndex / this.columnCount * this.columnCount;
		if (Mathf.Abs(this.navigationVector.x) > Mathf.Abs(this.navigationVector.y))
		{
			if (this.navigationVector.x > 0f)
			{
				this.column = this.navigationIndex + 1;
				// Moving right past the row's end or past the last item wraps to the row's first
				// cell; with 8 items, right from 7 goes to 6.
				this.navigationIndex = ((this.column < this.row + this.columnCount && this.column < this.itemCount) ? this.column : this.row);
			}
			else
			{
				this.column = this.navigationIndex - 1;
				// Moving left from a row's first cell wraps to that row's last cell, or to the
				// last item if the row is short: with 8 items, left from 0 gives 5 and left from 6
				// gives 7.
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
			// Pressing up in the top row hands focus to the equip menu along with the current
			// index.
			if (this.navigationIndex - this.columnCount < 0)
			{
				this.SwapFocus(false, true);
				return;
			}
			this.navigationIndex -= this.columnCount;
		}
		else if (this.navigationIndex + this.columnCount < this.itemCount)
		{
			this.navigationIndex += this.columnCount;
		}
		else if (this.row + this.columnCount < this.itemCount)
		{
			this.navigationIndex = this.itemCount - 1;
		}
		this.SelectItem(this.navigationIndex);
	}

	private void HandleDropItem()
	{
		if (!this.player.inputDevice.GetButtonDown("Interact"))
		{
			return;
		}
		// The selected item is dropped by ID and the grid is rebuilt. The same index is kept
		// unless it is now past the end, in which case it steps back one. An emptied inventory
		// hands focus to the equip menu.
		this.player.inventory.DropItem(this.selectedItem.ID);
		int newIndex = this.navigationIndex;
		this.LoadMenu(this.player);
		if (newIndex >= this.itemCount)
		{
			newIndex--;
			if (newIndex < 0)
			{
				this.navigationIndex = 0;
				this.SwapFocus(false, false);
				return;
			}
		}
		this.navigationIndex = newIndex;
		this.SelectItem(this.navigationIndex);
	}

	private void SelectItem(int navIndex)
	{
		this.selectionTrans.position = this.itemEntries[navIndex].rectTrans.position;
		// The item is looked up by the ID at the same position in the list read by LoadMenu, so
		// the selection matches the grid order.
		this.selectedItem = this.player.inventory.GetItem(this.givenItemList[navIndex]);
		if (this.hasFocus)
		{
			// Info text is written only while focused: the item name in gold, a red cursed tag if
			// the item is cursed, then the description on a new line.
			this.infoString = "[<color=#FFCC00>" + TextManager.GetItemName(this.selectedItem.ID) + "</color>]";
			if (this.selectedItem.isCursed)
			{
				this.infoString = this.infoString + " [<color=#FF0000>" + TextManager.GetUIText("inventory-cursedTag") + "</color>]";
			}
			this.infoString = this.infoString + "\n" + TextManager.GetItemDescription(this.selectedItem.ID);
			this.infoText.text = this.infoString;
		}
	}

	public void LoadMenu(Player p)
	{
		this.player = p;
		this.givenItemList = this.player.inventory.GetItemIDList();
		this.itemCount = this.givenItemList.Count;
		// At most 30 entries are shown; later items are left out of the grid.
		if (this.givenItemList.Count > 30)
		{
			Debug.Log("Items won't fit in inventory");
			this.itemCount = 30;
		}
		// Entry objects are pooled: new ones are made only when more are needed, and extra ones
		// are hidden, not destroyed.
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
			// Positions are anchor fractions of the item area. For index 7 (column 1, row 1): xMin
			// = 0.03 + 0.165 = 0.195 and yMax = 1 - 0.54 = 0.46, so the entry spans y 0.14 to
			// 0.46.
			this.xMin = this.initWidthSpacing + (this.entryWidth + this.widthSpacing) * (float)this.column;
			this.yMax = 1f - (this.initHeightSpacing + (this.entryHeight + this.heightSpacing) * (float)this.row);
			this.entry = this.itemEntries[j];
			this.entry.rectTrans.gameObject.name = this.givenItemList[j];
			this.entry.entryScript.parentInventoryMenu = this;
			this.entry.entryScript.index = j;
			this.entry.itemID = this.givenItemList[j];
			this.entry.rectTrans.anchorMin = new Vector2(this.xMin, this.yMax - this.entryHeight);
			this.entry.rectTrans.anchorMax = new Vector2(this.xMin + this.entryWidth, this.yMax);
			// Zero offsets make each rect match its anchors exactly.
			this.entry.rectTrans.offsetMin = Vector2.zero;
			this.entry.rectTrans.offsetMax = Vector2.zero;
			this.entry.rectTrans.localScale = Vector3.one;
			this.entry.image.enabled = true;
			this.entry.image.sprite = IconManager.GetItemIcon((j < this.givenItemList.Count) ? this.givenItemList[j] : IconManager.unavailableItemName);
		}
		for (int k = this.itemCount; k < this.itemEntries.Count; k++)
		{
			this.entry = this.itemEntries[k];
			this.entry.rectTrans.gameObject.name = "(None)";
			this.entry.entryScript.parentInventoryMenu = this;
			// Index -1 makes ItemSelected ignore clicks on unused slots.
			this.entry.entryScript.index = -1;
			this.entry.itemID = string.Empty;
			this.entry.image.enabled = false;
		}
		base.gameObject.SetActive(true);
		// With no items the menu stays visible but gives focus to the equip menu.
		if (this.itemCount == 0)
		{
			this.SwapFocus(false, false);
			return;
		}
		this.navigationIndex = 0;
		this.SelectItem(this.navigationIndex);
	}

	public void ExitMenu()
	{
		base.gameObject.SetActive(false);
	}

	private void SwapFocus(bool takeFocus = false, bool giveNavIndex = false)
	{
		// takeFocus true gives focus to this menu, false to the equip menu; the current index goes
		// along only when giveNavIndex is set.
		this.SetFocus(takeFocus, -1);
		this.equipMenu.SetFocus(!takeFocus, giveNavIndex ? this.navigationIndex : -1);
	}

	public void SetFocus(bool status, int incIndex = -1)
	{
		// Focus can't be held with an empty grid, so the request is sent back to the equip menu.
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
			// An incoming index of -1 becomes 5. An index within range is taken mod 6, so 8
			// becomes 2. One past the end clamps to the last item: 4 with 3 items becomes 2.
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
		// Marking input as received makes the stick return to rest before the next move, so the
		// push that changed focus doesn't also move the selection.
		this.inputReceived = true;
	}

	public void ItemSelected(int itemIndex)
	{
		if (itemIndex < 0 || itemIndex >= this.itemCount)
		{
			return;
		}
		// Taking focus selects a default cell first; the clicked index then replaces it.
		this.SwapFocus(true, false);
		this.SelectItem(itemIndex);
		this.navigationIndex = itemIndex;
	}

	public int columnCount = 6;

	public int rowCount = 2;

	public float entryWidth = 0.115f;

	public float initWidthSpacing = 0.03f;

	public float widthSpacing = 0.05f;

	public float entryHeight = 0.32f;

	public float initHeightSpacing = 0.1f;

	public float heightSpacing = 0.12f;

	private GameObject itemEntryPrefab;

	private Transform itemArea;

	/// <summary>
	/// The pool may hold more entries than itemCount.
	/// </summary>
	private List<InventoryMenu.InventoryItemEntry> itemEntries;

	private List<string> givenItemList;

	private GameObject itemObject;

	private InventoryMenu.InventoryItemEntry entry;

	private int itemCount;

	/// <summary>
	/// Working values shared by LoadMenu's layout and HandleNavigation.
	/// </summary>
	private int column;

	private int row;

	private float xMin;

	private float yMax;

	public Player player;

	[HideInInspector]
	public EquipMenu equipMenu;

	[HideInInspector]
	public GameObject infoWindow;

	[HideInInspector]
	public Text infoText;

	private string infoString;

	private bool hasFocus;

	private int navigationIndex;

	private Vector2 navigationVector;

	private bool inputReceived;

	private RectTransform selectionTrans;

	private Image selectionBorder;

	private Color selectionColor;

	private bool fadeOut;

	private Item selectedItem;

	/// <summary>
	/// Holds the parts of one pooled grid entry and the item ID it currently shows.
	/// </summary>
	private class InventoryItemEntry
	{
		public InventoryItemEntry(string id, RectTransform rTrans, Image img, InventoryMenuItemEntry entry)
		{
			this.itemID = id;
			this.rectTrans = rTrans;
			this.image = img;
			this.entryScript = entry;
		}

		public string itemID;

		public RectTransform rectTrans;

		public Image image;

		public InventoryMenuItemEntry entryScript;
	}
}
