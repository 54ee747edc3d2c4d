/*
 * Carries what a hit needs: the source entity, skill identity, elements, display flags, targeting,
 * immunity timing, knockback, damage with critical hits, status-effect chances and overdrive
 * modifiers. The parameterless constructor sets defaults, the copy constructor duplicates another
 * instance, and GetInfoFromData fills a fresh instance from a skill's StatData at a given level,
 * optionally rolling a critical hit. attackInfoKey joins skill category, ID and level, so
 * instances for the same skill at the same level get equal keys.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AttackInfo
{
	// for damage numbers
	public Entity entity;
	
	public GameObject gameObject;
	
	public string skillCategory;
	public string skillID;
	public int skillLevel;
	
	public bool isUltimate;

	/// <summary>
	/// Category, ID and level are joined without separators. For example, category "Spell", ID
	/// "Bolt" and level 2 give "SpellBolt2".
	/// </summary>
	public string attackInfoKey;
	
	public int atkObjID;
	public string attacker;

	public Vector2 attackVec;

	public ElementType elementType;
	
	public ElementType subElementType;
	
	// special
	public bool showDamageNumber;
	
	public bool showDamageEffect;
	
	public bool shakeCamera;
	
	// Allies vs. Enemies
	public int targetObjID;
	public List<string> targetNames;
	
	// duration
	public float time;

	public float sameTargetImmunityTime;
	public float sameAttackImmunityTime;
	
	// 2D Knockback
	public bool canHitStun;
	public float hitStunDurationModifier;
	public float knockbackMultiplier;
	public bool knockbackOverwrite;
	public Vector2 knockbackVector;
	
	// damage
	public int damage;
	
	public bool isCritical;
	/// <summary>
	/// Compared against Random.value in GetInfoFromData, so a value of 0.25 crits about a quarter
	/// of the time.
	/// </summary>
	public float critHitChance;
	public float critDmgModifier;

	/// <summary>
	/// Each status effect pairs a chance with a level, or with a duration for root and freeze.
	/// Those durations default to 1.
	/// </summary>
	public float rootChance;
	public float rootDuration;
	
	public float burnChance;
	public int burnLevel;
	
	public float slowChance;
	public int slowLevel;
	
	public float poisonChance;
	public int poisonLevel;
	
	public float shockChance;
	public int shockLevel;

	public float freezeChance;
	public float freezeDuration;
	
	// Damage modifier for overdrive state
	public float odDmgModifier;
	public float odProgMultiplier;
	
	// Overdrive progress
	public bool odSingleIncrease;
	
	public AttackInfo()
	{
		entity = null;
		
		gameObject = null;
		
		skillCategory = string.Empty;
		skillID = string.Empty;
		skillLevel = 0;

		isUltimate = false;
		
		attackInfoKey = string.Empty;
		
		atkObjID = 0;
		attacker = string.Empty;
		
		attackVec = Vector2.zero;
		
		elementType = ElementType.Neutral;
		subElementType = ElementType.Neutral;
		
		// special
		showDamageNumber = true;
		
		showDamageEffect = true;
		
		shakeCamera = true;
		
		// Allies vs. Enemies
		targetObjID = -1;
		// A new empty list for each instance, so instances built here never share target lists.
		targetNames = new List<string>();
		
		// duration
		time = 0f;

		sameTargetImmunityTime = 0f;
		sameAttackImmunityTime = 0f;

		// 2D Knockback
		canHitStun = true;
		hitStunDurationModifier = 1f;
		knockbackMultiplier = 0f;
		knockbackOverwrite = false;
		knockbackVector = Vector2.zero;
		
		// damage
		damage = 0;
		
		isCritical = false;
		critHitChance = 0f;
		critDmgModifier = 0f;
		
		rootChance = 0f;
		rootDuration = 1.0f;
		
		burnChance = 0f;
		burnLevel = 0;
		
		slowChance = 0f;
		slowLevel = 0;
		
		poisonChance = 0f;
		poisonLevel = 0;
		
		shockChance = 0f;
		shockLevel = 0;
		
		freezeChance = 0f;
		freezeDuration = 1f;
		
		odDmgModifier = 1f;
		odProgMultiplier = 1f;
		
		odSingleIncrease = false;
	}
	
	/// <summary>
	/// With a null argument this returns before any assignment. Fields then keep C#'s type defaults
	/// (null strings and list, zeros, false), not the values the parameterless constructor sets.
	/// </summary>
	public AttackInfo(AttackInfo givenAtkInfo)
	{
		if(givenAtkInfo == null)
			return;
		
		entity = givenAtkInfo.entity;
		
		gameObject = givenAtkInfo.gameObject;
		
		skillCategory = givenAtkInfo.skillCategory;
		skillID = givenAtkInfo.skillID;
		skillLevel = givenAtkInfo.skillLevel;

		isUltimate = givenAtkInfo.isUltimate;

		// Rebuilt from the copied category, ID and level instead of being copied, so it always
		// matches those three fields.
		attackInfoKey = skillCategory+skillID+skillLevel;
		
		atkObjID = givenAtkInfo.atkObjID;
		attacker = givenAtkInfo.attacker;

		attackVec = givenAtkInfo.attackVec;

		elementType = givenAtkInfo.elementType;
		
		subElementType = givenAtkInfo.subElementType;
		
		// special
		showDamageNumber = givenAtkInfo.showDamageNumber;
		
		showDamageEffect = givenAtkInfo.showDamageEffect;
		
		shakeCamera = givenAtkInfo.shakeCamera;
		
		// Allies vs. Enemies
		targetObjID = givenAtkInfo.targetObjID;
		// Assigns the reference, so both instances share one list and a change through either
		// shows in both.
		targetNames = givenAtkInfo.targetNames;
		
		// duration
		time = givenAtkInfo.time;

		sameTargetImmunityTime = givenAtkInfo.sameTargetImmunityTime;
		sameAttackImmunityTime = givenAtkInfo.sameAttackImmunityTime;

		// 2D Knockback
		canHitStun = givenAtkInfo.canHitStun;
		hitStunDurationModifier = givenAtkInfo.hitStunDurationModifier;
		knockbackMultiplier = givenAtkInfo.knockbackMultiplier;
		knockbackOverwrite = givenAtkInfo.knockbackOverwrite;
		knockbackVector = givenAtkInfo.knockbackVector;
		
		// damage
		damage = givenAtkInfo.damage;
		
		isCritical = givenAtkInfo.isCritical;
		critHitChance = givenAtkInfo.critHitChance;
		critDmgModifier = givenAtkInfo.critDmgModifier;
		
		rootChance = givenAtkInfo.rootChance;
		rootDuration = givenAtkInfo.rootDuration;
		
		burnChance = givenAtkInfo.burnChance;
		burnLevel = givenAtkInfo.burnLevel;
		
		slowChance = givenAtkInfo.slowChance;
		slowLevel = givenAtkInfo.slowLevel;
		
		poisonChance = givenAtkInfo.poisonChance;
		poisonLevel = givenAtkInfo.poisonLevel;
		
		shockChance = givenAtkInfo.shockChance;
		shockLevel = givenAtkInfo.shockLevel;
		
		freezeChance = givenAtkInfo.freezeChance;
		freezeDuration = givenAtkInfo.freezeDuration;
		
		odDmgModifier = givenAtkInfo.odDmgModifier;
		odProgMultiplier = givenAtkInfo.odProgMultiplier;
		
		odSingleIncrease = givenAtkInfo.odSingleIncrease;
	}
	
	/// <summary>
	/// Holds the most recent result. Each call replaces it with a new instance, so objects returned
	/// earlier are not reused.
	/// </summary>
	static AttackInfo generatedAtkInfo = null;

	/// <summary>
	/// Reads each field from givenData at givenLevel by key. atkObjID, attacker, attackVec,
	/// targetObjID, time and knockbackVector aren't read here and keep the constructor defaults.
	/// </summary>
	public static AttackInfo GetInfoFromData(Entity givenEnt, StatData givenData, int givenLevel, bool givenUlt, bool calcCrit)
	{
		generatedAtkInfo = new AttackInfo();

		generatedAtkInfo.entity = givenEnt;
		// Null when no entity is given, so a null givenEnt is never dereferenced.
		generatedAtkInfo.gameObject = (givenEnt != null ? givenEnt.gameObject : null);

		generatedAtkInfo.skillID = givenData.GetValue<string>("ID", givenLevel);
		generatedAtkInfo.skillCategory = givenData.category;
		generatedAtkInfo.skillLevel = givenLevel;

		generatedAtkInfo.isUltimate = givenUlt;
		
		generatedAtkInfo.attackInfoKey = generatedAtkInfo.skillCategory + generatedAtkInfo.skillID + generatedAtkInfo.skillLevel;

		generatedAtkInfo.elementType = Globals.StrToElement(givenData.GetValue<string>("elementType", givenLevel));
		
		generatedAtkInfo.subElementType = Globals.StrToElement(givenData.GetValue<string>("subElementType", givenLevel));
		
		// special
		generatedAtkInfo.showDamageNumber = givenData.GetValue<bool>("showDamageNumber", givenLevel);
		
		generatedAtkInfo.showDamageEffect = givenData.GetValue<bool>("showDamageEffect", givenLevel);
		
		generatedAtkInfo.shakeCamera = givenData.GetValue<bool>("shakeCamera", givenLevel);
		
		// Enemies
		generatedAtkInfo.targetNames = new List<string>(givenData.GetValue<List<string>>("targetNames", givenLevel));

		// duration
		generatedAtkInfo.sameTargetImmunityTime = givenData.GetValue<float>("sameTargetImmunityTime", givenLevel);
		generatedAtkInfo.sameAttackImmunityTime = givenData.GetValue<float>("sameAttackImmunityTime", givenLevel);

		// 2D Knockback
		generatedAtkInfo.canHitStun = givenData.GetValue<bool>("canHitStun", givenLevel);
		generatedAtkInfo.hitStunDurationModifier = givenData.GetValue<float>("hitStunDurationModifier", givenLevel);

		generatedAtkInfo.knockbackMultiplier = givenData.GetValue<float>("knockbackMultiplier", givenLevel);
		generatedAtkInfo.knockbackOverwrite = givenData.GetValue<bool>("knockbackOverwrite", givenLevel);
		
		// damage
		generatedAtkInfo.damage = givenData.GetValue<int>("damage", givenLevel);

		generatedAtkInfo.critHitChance = givenData.GetValue<float>("criticalHitChance", givenLevel);
	 	generatedAtkInfo.critDmgModifier = givenData.GetValue<float>("criticalDamageModifier", givenLevel);

		// Without calcCrit, isCritical stays false and damage keeps the value read above.
		if(calcCrit == true)
		{
			// Random.value lies between 0 and 1, so a chance of 0 never crits.
			if(Random.value < generatedAtkInfo.critHitChance)
			{
				generatedAtkInfo.isCritical = true;

				// Damage is read first so that the modifier scales the skill's value, which is
				// then rounded down. For example, 15 damage with a modifier of 1.5 gives 22.5,
				// stored as 22.
				generatedAtkInfo.damage = Mathf.FloorToInt(generatedAtkInfo.critDmgModifier*generatedAtkInfo.damage);
			}
		}

		generatedAtkInfo.rootChance = givenData.GetValue<float>("rootChance", givenLevel);
	 	generatedAtkInfo.rootDuration = givenData.GetValue<float>("rootDuration", givenLevel);
		
		generatedAtkInfo.burnChance = givenData.GetValue<float>("burnChance", givenLevel);
	 	generatedAtkInfo.burnLevel = givenData.GetValue<int>("burnLevel", givenLevel);
		
		generatedAtkInfo.slowChance = givenData.GetValue<float>("slowChance", givenLevel);
	 	generatedAtkInfo.slowLevel = givenData.GetValue<int>("slowLevel", givenLevel);

		generatedAtkInfo.poisonChance = givenData.GetValue<float>("poisonChance", givenLevel);
	 	generatedAtkInfo.poisonLevel = givenData.GetValue<int>("poisonLevel", givenLevel);

		generatedAtkInfo.shockChance = givenData.GetValue<float>("shockChance", givenLevel);
	 	generatedAtkInfo.shockLevel = givenData.GetValue<int>("shockLevel", givenLevel);

		generatedAtkInfo.freezeChance = givenData.GetValue<float>("freezeChance", givenLevel);
	 	generatedAtkInfo.freezeDuration = givenData.GetValue<float>("freezeDuration", givenLevel);
		
		// overdrive
		generatedAtkInfo.odDmgModifier = givenData.GetValue<float>("overdriveDamageMultiplier", givenLevel);
		generatedAtkInfo.odProgMultiplier = givenData.GetValue<float>("overdriveProgressMultiplier", givenLevel);
		
		generatedAtkInfo.odSingleIncrease = givenData.GetValue<bool>("overdriveSingleIncrease", givenLevel);

		return generatedAtkInfo;
	}
}
