using System.Collections.Generic;
using Chaos.TransformExtensions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The menu store for arcana that a StoreNPC opens: a few arcana rolled when it first opens,
/// priced as the stands price them. Each shopper moves along the row with left and right, buys
/// with Confirm (gold) and leaves with Cancel.
/// Children (optional): "Slot0".."Slot3", each with "Icon" (Image), "Name" and "Price" (Text),
/// and "Cursor0"/"Cursor1" marking each shopper's choice.
/// </summary>
public class SkillStoreUI : StoreUI
{
	private const int slotCount = 4;

	private List<string> stock = new List<string>();
	private int[] selections = new int[GameController.maxPlayerCount];
	/// <summary>
	/// The frame a shopper came in, so the press that opened the store buys nothing.
	/// </summary>
	private int[] loadFrames = new int[GameController.maxPlayerCount];

	private Transform[] slotTrans = new Transform[slotCount];
	private Transform[] cursors = new Transform[GameController.maxPlayerCount];

	private void Awake()
	{
		for (int i = 0; i < slotCount; i++)
		{
			slotTrans[i] = transform.Find("Slot" + i);
		}
		for (int i = 0; i < cursors.Length; i++)
		{
			cursors[i] = transform.Find("Cursor" + i);
		}
		gameObject.SetActive(false);
	}

	public override void Load(Player newShopper)
	{
		if (stock.Count == 0)
		{
			RollStock();
		}
		base.Load(newShopper);
		selections[newShopper.playerID] = 0;
		loadFrames[newShopper.playerID] = Time.frameCount;
		Refresh();
	}

	public override void Close(Player curShopper)
	{
		base.Close(curShopper);
		Refresh();
	}

	private void Update()
	{
		for (int i = 0; i < shoppers.Length; i++)
		{
			Player shopper = shoppers[i];
			if (shopper == null || loadFrames[i] == Time.frameCount)
			{
				continue;
			}

			ChaosInputDevice inputDev = shopper.inputDevice;
			if (inputDev.GetButtonDown("Cancel"))
			{
				Close(shopper);
				continue;
			}
			if (stock.Count == 0)
			{
				continue;
			}

			if (inputDev.DirectionWasPressed(InputDirection.Left))
			{
				Select(i, -1);
			}
			else if (inputDev.DirectionWasPressed(InputDirection.Right))
			{
				Select(i, 1);
			}
			else if (inputDev.GetButtonDown("Confirm"))
			{
				Buy(shopper);
			}
		}
	}

	/// <summary>
	/// Fills the row with arcana not yet on offer; fewer when the loot runs out.
	/// </summary>
	private void RollStock()
	{
		for (int i = 0; i < slotCount; i++)
		{
			string skillID = LootManager.GetSkillID();
			if (skillID == string.Empty || stock.Contains(skillID))
			{
				continue;
			}
			stock.Add(skillID);
		}
	}

	private void Select(int shopperIndex, int step)
	{
		selections[shopperIndex] = (selections[shopperIndex] + step + stock.Count) % stock.Count;
		SoundManager.PlayAudio("MenuMove");
		Refresh();
	}

	private void Buy(Player shopper)
	{
		int index = selections[shopper.playerID];
		string skillID = stock[index];
		if (!TryPurchase(shopper, LootManager.GetPrice(skillID)))
		{
			return;
		}

		stock.RemoveAt(index);
		shopper.PickUpSkill(skillID);
		RunData.reqSkillStoreFound = true;

		// Every shopper's choice stays inside the shorter row.
		for (int i = 0; i < selections.Length; i++)
		{
			selections[i] = Mathf.Clamp(selections[i], 0, Mathf.Max(0, stock.Count - 1));
		}
		Refresh();
	}

	private void Refresh()
	{
		for (int i = 0; i < slotCount; i++)
		{
			if (slotTrans[i] == null)
			{
				continue;
			}
			bool filled = i < stock.Count;
			slotTrans[i].gameObject.SetActive(filled);
			if (!filled)
			{
				continue;
			}

			Image icon = slotTrans[i].FindAndGet<Image>("Icon");
			Text nameText = slotTrans[i].FindAndGet<Text>("Name");
			Text priceText = slotTrans[i].FindAndGet<Text>("Price");
			if (icon != null)
			{
				icon.sprite = IconManager.GetSkillIcon(stock[i]);
			}
			if (nameText != null)
			{
				nameText.text = TextManager.GetSkillName(stock[i]);
			}
			if (priceText != null)
			{
				priceText.text = LootManager.GetPrice(stock[i]).ToString();
			}
		}

		for (int i = 0; i < cursors.Length; i++)
		{
			if (cursors[i] == null)
			{
				continue;
			}
			bool shown = shoppers[i] != null && stock.Count > 0 && slotTrans[selections[i]] != null;
			cursors[i].gameObject.SetActive(shown);
			if (shown)
			{
				cursors[i].position = slotTrans[selections[i]].position;
			}
		}
	}
}
