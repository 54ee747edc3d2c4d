/*
 * Holds one skill's stats exactly as JsonUtility reads them, mostly one array entry per skill
 * level. Initialize must run before any field is indexed by level. Through Fill it turns a
 * missing, empty or short array into one of maxSkillLevel entries, and each field has its own
 * fallback value. targetNames is only kept from being null.
 */
using System;

/// <summary>
/// One skill's row in a skills JSON file. Every field except targetNames holds one value per skill
/// level; targetNames is one list for all levels. StatData copies these arrays into its per-level
/// lists.
/// </summary>
[Serializable]
public class SkillStats
{
	/// <summary>
	/// Fill pads every per-level array to this many entries, so the valid level indices are 0 to 4.
	/// </summary>
	public const int maxSkillLevel = 5;

	public string[] ID;
	public string[] elementType;
	public string[] subElementType;
	public bool[] showDamageNumber;
	public bool[] showDamageEffect;
	public bool[] shakeCamera;
	public string[] targetNames;
	public float[] sameTargetImmunityTime;
	public float[] sameAttackImmunityTime;
	public bool[] canHitStun;
	public float[] hitStunDurationModifier;
	public float[] knockbackMultiplier;
	public bool[] knockbackOverwrite;
	public int[] damage;
	public float[] cooldown;
	public float[] duration;
	public int[] hitCount;
	public float[] damageInterval;
	public int[] spawnCount;
	public int[] baseHealth;
	public float[] criticalHitChance;
	public float[] criticalDamageModifier;
	public float[] rootChance;
	public float[] rootDuration;
	public float[] burnChance;
	public int[] burnLevel;
	public float[] slowChance;
	public int[] slowLevel;
	public float[] poisonChance;
	public int[] poisonLevel;
	public float[] shockChance;
	public int[] shockLevel;
	public float[] freezeChance;
	public float[] freezeDuration;
	public float[] overdriveDamageMultiplier;
	public float[] overdriveProgressMultiplier;
	public bool[] overdriveSingleIncrease;

	/// <summary>
	/// Gives every per-level field maxSkillLevel entries: a short list repeats its last value (so a
	/// skill given one value has it at every level) and a missing field takes AttackInfo's default.
	/// </summary>
	public void Initialize()
	{
		ID = Fill(ID, string.Empty);
		elementType = Fill(elementType, "Neutral");
		subElementType = Fill(subElementType, "Neutral");
		showDamageNumber = Fill(showDamageNumber, true);
		showDamageEffect = Fill(showDamageEffect, true);
		shakeCamera = Fill(shakeCamera, true);
		// Not padded: the names apply to every level, and an empty array stands for a skill with
		// no target names.
		targetNames = targetNames ?? new string[0];
		sameTargetImmunityTime = Fill(sameTargetImmunityTime, 0f);
		sameAttackImmunityTime = Fill(sameAttackImmunityTime, 0f);
		canHitStun = Fill(canHitStun, true);
		hitStunDurationModifier = Fill(hitStunDurationModifier, 1f);
		knockbackMultiplier = Fill(knockbackMultiplier, 0f);
		knockbackOverwrite = Fill(knockbackOverwrite, false);
		damage = Fill(damage, 0);
		cooldown = Fill(cooldown, 0f);
		duration = Fill(duration, 0f);
		hitCount = Fill(hitCount, 1);
		damageInterval = Fill(damageInterval, 1f);
		spawnCount = Fill(spawnCount, 1);
		baseHealth = Fill(baseHealth, 0);
		criticalHitChance = Fill(criticalHitChance, 0f);
		criticalDamageModifier = Fill(criticalDamageModifier, 0f);
		rootChance = Fill(rootChance, 0f);
		rootDuration = Fill(rootDuration, 1f);
		burnChance = Fill(burnChance, 0f);
		burnLevel = Fill(burnLevel, 0);
		slowChance = Fill(slowChance, 0f);
		slowLevel = Fill(slowLevel, 0);
		poisonChance = Fill(poisonChance, 0f);
		poisonLevel = Fill(poisonLevel, 0);
		shockChance = Fill(shockChance, 0f);
		shockLevel = Fill(shockLevel, 0);
		freezeChance = Fill(freezeChance, 0f);
		freezeDuration = Fill(freezeDuration, 1f);
		overdriveDamageMultiplier = Fill(overdriveDamageMultiplier, 1f);
		overdriveProgressMultiplier = Fill(overdriveProgressMultiplier, 1f);
		overdriveSingleIncrease = Fill(overdriveSingleIncrease, false);
	}

	private static T[] Fill<T>(T[] values, T defaultValue)
	{
		// Arrays already holding five or more entries come back as the same instance, so extra
		// entries past level five are kept as they are.
		if (values != null && values.Length >= maxSkillLevel)
			return values;

		// A new array is built, so a short array read from JSON is replaced rather than changed in
		// place.
		T[] filled = new T[maxSkillLevel];
		for (int i = 0; i < maxSkillLevel; i++)
		{
			// Example with maxSkillLevel 5: damage [10, 20] becomes [10, 20, 20, 20, 20]. A
			// missing field or an empty array becomes five copies of the default, so a null
			// hitCount becomes [1, 1, 1, 1, 1].
			if (values != null && i < values.Length)
				filled[i] = values[i];
			else
				filled[i] = (values != null && values.Length > 0) ? values[values.Length - 1] : defaultValue;
		}
		return filled;
	}
}
