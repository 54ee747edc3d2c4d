using UnityEngine;

/// <summary>
/// The skill slots of a player's lower HUD: one CooldownEntry per assigned skill slot, redrawn
/// each frame, with the button prompt of the slot's key. The colours here are shared by the
/// stock skill and map slots.
/// Children: "SkillEntry0" to "SkillEntry5", each laid out as CooldownEntry reads it.
/// </summary>
public class CooldownUI : MonoBehaviour
{
	public const int skillSlotCount = 6;

	public static Color fullColor = Color.white;
	public static Color transparent = new Color(1f, 1f, 1f, 0.5f);
	public static Color darkened = new Color(0.35f, 0.35f, 0.35f, 1f);
	public static Color readyBorderColor = Color.white;
	public static Color notReadyBorderColor = new Color(0.5f, 0.5f, 0.5f, 1f);

	/// <summary>
	/// Slot backgrounds: 0 standard, 2 empowered, 4 signature.
	/// </summary>
	public Sprite[] skillBGSprites;
	public StockSkillUI stockSkill;

	private CooldownEntry[] entries = new CooldownEntry[skillSlotCount];
	private Player player;

	/// <summary>
	/// The prompt sprite of a skill slot's button for the device's scheme. Slot -1 is the stock
	/// skill, which is swapped in with the equip menu button.
	/// </summary>
	public static Sprite GetKeySpriteFromSkillSlot(int slot, ChaosInputDevice inputDev)
	{
		if (slot < 0 || slot >= skillSlotCount)
		{
			return GameUI.GetInputSprite(inputDev.inputScheme, "EquipMenu");
		}
		return GameUI.GetInputSprite(inputDev.inputScheme, "Slot" + slot);
	}

	private void Awake()
	{
		for (int i = 0; i < skillSlotCount; i++)
		{
			Transform entryTrans = transform.Find("SkillEntry" + i);
			if (entryTrans != null)
			{
				entries[i] = new CooldownEntry(entryTrans, this);
			}
		}
	}

	private void Update()
	{
		if (player == null)
		{
			return;
		}
		foreach (CooldownEntry entry in entries)
		{
			if (entry != null)
			{
				entry.EntryUpdate();
			}
		}
	}

	public void Claim(Player newPlayer)
	{
		player = newPlayer;
		RefreshEntries();
	}

	public void Release()
	{
		player = null;
		foreach (CooldownEntry entry in entries)
		{
			if (entry != null)
			{
				entry.Disable(true);
			}
		}
	}

	/// <summary>
	/// Reloads every slot from the player's assigned skills, e.g. after a pickup or a swap.
	/// </summary>
	public void RefreshEntries()
	{
		if (player == null || player.assignedSkills == null)
		{
			return;
		}
		for (int i = 0; i < skillSlotCount; i++)
		{
			if (entries[i] != null)
			{
				entries[i].SetSkill(i < player.assignedSkills.Length ? player.assignedSkills[i] : null, player.inputDevice, i);
			}
		}
		if (stockSkill != null)
		{
			stockSkill.RefreshUI();
		}
	}

	/// <summary>
	/// A skill is ready again: its icon pings over the player.
	/// </summary>
	public void RequestCDPing(string skillID)
	{
		if (player != null && player.hud != null)
		{
			player.hud.Ping(IconManager.GetSkillIcon(skillID));
		}
	}
}
