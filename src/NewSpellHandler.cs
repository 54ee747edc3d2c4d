using System.Collections.Generic;

/// <summary>
/// Keeps the spells unlocked since the player last equipped them, so the spell book can mark them
/// as new. A record holds the base unlock and the signature unlock separately; equipping a spell
/// clears the matching part, and a record with neither part left is dropped.
/// </summary>
public class NewSpellHandler
{
	public class SpellRecord
	{
		public string skillID;
		public ElementType element;
		/// <summary>
		/// The slot type of the plain spell: Basic, Dash or Optional (a signature unlock of a
		/// spell that is neither basic nor dash counts as Optional here).
		/// </summary>
		public SpellBookUI.SkillEquipType baseEquipType;
		public bool baseUnlocked;
		public bool signatureUnlocked;

		public bool IsEmpty { get { return !baseUnlocked && !signatureUnlocked; } }

		public bool Matches(SpellBookUI.SkillEquipType equipType)
		{
			if (equipType == SpellBookUI.SkillEquipType.Signature)
			{
				return signatureUnlocked;
			}
			return baseUnlocked && baseEquipType == equipType;
		}
	}

	private Dictionary<string, SpellRecord> records = new Dictionary<string, SpellRecord>();

	public void Add(string skillID, ElementType element, bool baseUnlocked, bool signatureUnlocked, SpellBookUI.SkillEquipType equipType, Player player)
	{
		// A form the player already has equipped is not new to them.
		if (player != null && player.assignedSkills != null)
		{
			foreach (Player.SkillState skill in player.assignedSkills)
			{
				if (skill == null || skill.skillID != skillID)
				{
					continue;
				}
				if (skill.isSignature)
				{
					signatureUnlocked = false;
				}
				else
				{
					baseUnlocked = false;
				}
			}
		}

		if (!baseUnlocked && !signatureUnlocked)
		{
			return;
		}

		SpellRecord record;
		if (!records.TryGetValue(skillID, out record))
		{
			record = new SpellRecord() { skillID = skillID };
			records[skillID] = record;
		}
		record.element = element;
		if (equipType != SpellBookUI.SkillEquipType.Signature)
		{
			record.baseEquipType = equipType;
		}
		else if (!record.baseUnlocked)
		{
			record.baseEquipType = SpellBookUI.SkillEquipType.Optional;
		}
		record.baseUnlocked |= baseUnlocked;
		record.signatureUnlocked |= signatureUnlocked;
	}

	/// <summary>
	/// Called when a spell is equipped: clears the signature part for a signature equip, the base
	/// part otherwise.
	/// </summary>
	public void Remove(string skillID, bool isSignature)
	{
		SpellRecord record;
		if (!records.TryGetValue(skillID, out record))
		{
			return;
		}
		if (isSignature)
		{
			record.signatureUnlocked = false;
		}
		else
		{
			record.baseUnlocked = false;
		}
		if (record.IsEmpty)
		{
			records.Remove(skillID);
		}
	}

	public bool HasRecord(string skillID)
	{
		return records.ContainsKey(skillID);
	}

	public bool HasRecord(string skillID, SpellBookUI.SkillEquipType equipType)
	{
		SpellRecord record;
		return records.TryGetValue(skillID, out record) && record.Matches(equipType);
	}

	/// <summary>
	/// Null when the spell has no record.
	/// </summary>
	public SpellRecord GetRecord(string skillID)
	{
		SpellRecord record;
		records.TryGetValue(skillID, out record);
		return record;
	}

	public int GetUnlockCount(SpellBookUI.SkillEquipType equipType)
	{
		int count = 0;
		foreach (SpellRecord record in records.Values)
		{
			if (record.Matches(equipType))
			{
				count++;
			}
		}
		return count;
	}

	public int GetUnlockCount(ElementType element)
	{
		int count = 0;
		foreach (SpellRecord record in records.Values)
		{
			if (record.element == element)
			{
				count++;
			}
		}
		return count;
	}

	public int GetUnlockCount(SpellBookUI.SkillEquipType equipType, ElementType element)
	{
		int count = 0;
		foreach (SpellRecord record in records.Values)
		{
			if (record.element == element && record.Matches(equipType))
			{
				count++;
			}
		}
		return count;
	}
}
