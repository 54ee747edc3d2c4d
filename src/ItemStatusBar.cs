using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The row of relic icons under a player's status bar, for relics whose effect switches on and
/// off. Relics report through the static UpdateItem/RemoveItem with their player's ID; the icon
/// shows the state (dimmed, lit, or ready) and a sound marks each change.
/// </summary>
public class ItemStatusBar : MonoBehaviour
{
	public enum ItemState
	{
		Disabled,
		Active,
		Ready
	}

	/// <summary>
	/// One player's icons, laid out left to right in the order the relics first reported. The
	/// icons are images made under the bar's transform.
	/// </summary>
	public class ItemWindow
	{
		private class ItemEntry
		{
			public string itemID;
			public ItemState state;
			public Image icon;
		}

		public int playerID = -1;

		private Transform entryParent;
		private ItemStatusBar statusBar;
		private List<ItemEntry> entries = new List<ItemEntry>();

		/// <summary>
		/// Sets where the icons live; icons already shown move there.
		/// </summary>
		public void Initialize(Transform parentTrans, ItemStatusBar givenStatusBar)
		{
			entryParent = parentTrans;
			statusBar = givenStatusBar;
			for (int i = 0; i < entries.Count; i++)
			{
				entries[i].icon.transform.SetParent(entryParent, false);
			}
			PlaceEntries();
		}

		public void UpdateItem(string itemID, ItemState givenState)
		{
			ItemEntry entry = entries.Find(e => e.itemID == itemID);
			if (entry == null)
			{
				entry = new ItemEntry();
				entry.itemID = itemID;
				entry.state = givenState;
				GameObject iconObj = new GameObject("Item (" + itemID + ")", typeof(RectTransform), typeof(Image));
				iconObj.transform.SetParent(entryParent, false);
				entry.icon = iconObj.GetComponent<Image>();
				entry.icon.sprite = IconManager.GetItemIcon(itemID);
				entry.icon.rectTransform.sizeDelta = new Vector2(statusBar.iconSize, statusBar.iconSize);
				entries.Add(entry);
				PlaceEntries();
			}
			else if (entry.state != givenState)
			{
				entry.state = givenState;
				SoundManager.PlayAudio(givenState == ItemState.Active ? "ItemActivate" : givenState == ItemState.Ready ? "ItemReady" : "ItemDeactivate");
			}

			entry.icon.color = givenState == ItemState.Disabled ? statusBar.disabledColor : givenState == ItemState.Ready ? statusBar.readyColor : statusBar.activeColor;
		}

		public void RemoveItem(string itemID)
		{
			ItemEntry entry = entries.Find(e => e.itemID == itemID);
			if (entry == null)
			{
				return;
			}
			Object.Destroy(entry.icon.gameObject);
			entries.Remove(entry);
			PlaceEntries();
		}

		private void PlaceEntries()
		{
			for (int i = 0; i < entries.Count; i++)
			{
				entries[i].icon.rectTransform.anchoredPosition = new Vector2(i * statusBar.iconSpacing, 0f);
			}
		}
	}

	public int playerID = -1;
	public ItemWindow itemWindow = new ItemWindow();

	public float iconSize = 24f;
	public float iconSpacing = 28f;
	public Color disabledColor = new Color(0.35f, 0.35f, 0.35f, 1f);
	public Color activeColor = Color.white;
	public Color readyColor = new Color(1f, 0.95f, 0.55f, 1f);

	private void Awake()
	{
		itemWindow.Initialize(transform, this);
	}

	/// <summary>
	/// Shows the relic's icon in that player's bar in the given state, adding it if new.
	/// </summary>
	public static void UpdateItem(int playerID, string itemID, ItemState givenState)
	{
		ItemWindow window = GetWindow(playerID);
		if (window != null)
		{
			window.UpdateItem(itemID, givenState);
		}
	}

	public static void RemoveItem(int playerID, string itemID)
	{
		ItemWindow window = GetWindow(playerID);
		if (window != null)
		{
			window.RemoveItem(itemID);
		}
	}

	/// <summary>
	/// The window a player's status bar handed over when it was claimed; null before that.
	/// </summary>
	private static ItemWindow GetWindow(int playerID)
	{
		if (playerID < 0 || playerID >= PlayerStatusBar.ItemWindows.Length)
		{
			return null;
		}
		return PlayerStatusBar.ItemWindows[playerID];
	}
}
