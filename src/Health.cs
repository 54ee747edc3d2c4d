/*
 * Resolves incoming attacks on an entity and handles its healing and temporary invulnerability.
 * TakeDamage copies the attack, raises enter events, decides whether the hit is guarded or
 * absorbed by shield, and otherwise scales damage through global, stat, elemental, defense, armor
 * and cap steps. It then shows numbers, sound and sparks, subtracts health, credits overdrive and
 * end-of-game stats, and finally picks death, elemental status procs, Hurt or unfreezing on the
 * owner's state machine. Per-hit scratch fields are overwritten on every call, and the static
 * attack-object table and global modifiers are shared by every instance. Awake must build the
 * stats before any hit or heal arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[AddComponentMenu("Chaos/Components/Health")]
public class Health : ComponentBase
{
	/// <summary>
	/// Shared by every instance. It multiplies raw damage before shields are checked, so it also
	/// changes how much shield a hit consumes. The static constructor sets it to 1.
	/// </summary>
	public static float globalDamageTakenModifier;
	/// <summary>
	/// The static constructor sets 0.01, so about one non-full heal in a hundred is doubled in
	/// RestoreHealth.
	/// </summary>
	private static float criticalHealChance;
	/// <summary>
	/// Has the same value as the 0.25 literal that HandleOverdriveProgress multiplies damage by.
	/// </summary>
	private const float constODPMultiplier = 0.25f;
	private float tempODIncAmount;
	/// <summary>
	/// Shared by all targets. It maps an attack object ID to the attackInfoKey and hit time that
	/// last credited overdrive, so one attack object striking several targets at the same instant
	/// credits progress once.
	/// </summary>
	public static Dictionary<int, Tuple<string, float>> atkObjIDDict;
	/// <summary>
	/// A multiplier on damage that passed the shield. Awake resets it to 1.
	/// </summary>
	public SyncedNumVarStat damageTakenStat;
	public SyncedNumVarStat hitStunModifierStat;
	public SyncedNumVarStat knockbackModifierStat;
	private int healRestoreAmount;
	public SyncedNumVarStat healModifierStat;
	/// <summary>
	/// Awake sets it to -1. A cap applies only when the value is positive.
	/// </summary>
	public SyncedNumVarStat damageCapStat;
	public HitMaterial hitMaterial;
	public HealEventHandler healEventHandlers;
	public HealEnterEventHandler healEnterEventHandlers;
	public EvadeEventHandler evadeEventHandlers;
	public OnTakeDamageHandler takeDamageEnterHandlers;
	public OnTakeDamageHandlerWithHurtEntity takeDamageEnterHandlersWithHurtEntity;
	public static GlobalOnTakeDamageHandler globalTakeDamageEnterHandlers;
	public OnTakeDamageHandler takeDamageEventHandlers;
	public OnTakeDamageHandler takeDamageActualHandlers;
	public static GlobalOnTakeDamageHandler globalTakeDamageActualHandlers;
	public OnTakeDamageHandler preShieldEventHandlers;
	public GuardEventHandler guardEventHandlers;
	public ShieldEventHandler shieldEventHandlers;
	public ShieldGainEventHandler shieldGainEventHandlers;
	public DeathEventHandler deathEventHandlers;
	public NumVarStat healthStat;
	public BoolVarStat allowOverheal;
	/// <summary>
	/// Awake recreates it with a maximum of 100 and an empty current value. A positive value
	/// absorbs hits before health is touched.
	/// </summary>
	public NumVarStat shieldStat;
	private bool attackShielded;
	/// <summary>
	/// While the count is above zero every hit is guarded, and each guarded hit spends one.
	/// </summary>
	public NumVarStat guardCountStat;
	private bool attackGuarded;
	/// <summary>
	/// When set, sound, sparks and the hit flash are suppressed and hurt-facing is skipped, but
	/// damage and health loss still apply.
	/// </summary>
	public bool passThroughAttack;
	public SyncedNumVarStat armorStat;
	public SyncedNumVarStat defenseStat;
	public SyncedNumVarStat evadeStat;
	/// <summary>
	/// The step per elemental wheel point. With 0.1, a score of +2 gives ×1.2 and -2 gives ×0.8.
	/// </summary>
	private static float baseEleBoostValue;
	/// <summary>
	/// Each key element maps to one element. GetElementalDamageModifier gives +2 when the
	/// defender's element maps to the damage element, and -1 when the damage element maps to the
	/// defender's element.
	/// </summary>
	private static Dictionary<ElementType, ElementType> eleWheelDict;
	/// <summary>
	/// Per-instance multipliers applied after armor. Elements missing from the table, such as
	/// Neutral, Ice or Poison, skip this step.
	/// </summary>
	public Dictionary<ElementType, SyncedNumVarStat> elemModDict = new Dictionary<ElementType, SyncedNumVarStat>
	{
		{
			ElementType.Fire,
			new SyncedNumVarStat(1f)
		},
		{
			ElementType.Air,
			new SyncedNumVarStat(1f)
		},
		{
			ElementType.Earth,
			new SyncedNumVarStat(1f)
		},
		{
			ElementType.Lightning,
			new SyncedNumVarStat(1f)
		},
		{
			ElementType.Water,
			new SyncedNumVarStat(1f)
		},
		{
			ElementType.Chaos,
			new SyncedNumVarStat(1f)
		}
	};
	private OverheadNumberIcon overHeadIcon;
	private ElementType statusElementType;
	private ElementType entityElement;
	/// <summary>
	/// An invulnerable hit still shows text and raises the enter and take-damage events, but
	/// TakeDamage returns before shield, guard or health change.
	/// </summary>
	public bool invulnerable;
	private bool showInvulnerableMsg = true;
	/// <summary>
	/// When true, a hit that would drop health to zero or below leaves it at 1 instead, so the Dead
	/// branch is never reached.
	/// </summary>
	public BoolVarStat deathProof = new BoolVarStat(false);
	/// <summary>
	/// Shared modifiers. Awake adds baseIgnoreMod to the ignore-hurt and ignore-knockback stats
	/// when the matching inspector flags are set.
	/// </summary>
	public static BoolVarStatMod skillIgnoreMod;
	public static BoolVarStatMod baseIgnoreMod;
	[HideInInspector]
	public BoolVarStat ignoreHurtVarStat = new BoolVarStat(false);
	public bool applyIgnoreHurtMod;
	[HideInInspector]
	public BoolVarStat ignoreKnockbackVarStat = new BoolVarStat(false);
	public bool applyIgnoreKnockbackMod;
	public bool ignoreGrab;
	public bool ignoreHitStunDurationModifier;
	public bool ignoreFrozenState;
	public bool ignoreSlow;
	public bool ignoreBurn;
	public bool ignoreShock;
	public bool ignorePoison;
	public bool ignoreOverdriveProgress;
	public bool ignorePlayerEndStats;
	public bool evadeCrit;
	public bool flashRedOnHit;
	public bool showHitSpark = true;
	public static ParticleSystemOverride playerHitSparkPSysOverride;
	public bool faceHurtDirection = true;
	public bool showDamageNumbers = true;
	/// <summary>
	/// Per-hit result of the component flag combined with the attack's own showDamageNumber.
	/// </summary>
	private bool calcShowDamageNumbers;
	public bool useHurtBoxTransform = true;
	public bool guardFacingDirection;
	private SpriteRenderer[] spriteList;
	/// <summary>
	/// Filled in Awake with at most one renderer. FlashRed later drops entries whose objects were
	/// destroyed.
	/// </summary>
	public List<SpriteRenderer> entitySprites;
	private Color originalColor;
	public static Color playerHurtColor;
	public static Color criticalColor;
	public static Color healColor;
	public static Color boostedDmgColor;
	public static Color reducedDmgColor;
	public static Color shieldedColor;
	private Color textColor;
	private Color borderColor;
	private float textSizeScale;
	private Player playerEntity;
	private Enemy enemyEntity;
	private int invulnerabilityStopwatchID;
	private bool invulnerableCoroutineActive;
	/// <summary>
	/// Set during TakeDamage before status effects are rolled, so CheckFreezeChance reading it sees
	/// the hit being processed.
	/// </summary>
	public AttackInfo lastAttack;
	/// <summary>
	/// Updated only after status handling, so while water freeze is checked it still holds the
	/// previous hit.
	/// </summary>
	private AttackInfo lastAttackEnd;
	private AttackInfo currentAtkInfo;
	private float currentDmgVal;
	private Transform currentTransform;
	private Vector2 currentPosition;
	private string dmgTextStr;
	private string impactAudioID;
	/// <summary>
	/// Records whether the raw damage was positive, so scaling can never turn a damaging hit into
	/// zero or negative damage.
	/// </summary>
	private bool minDmgRequired;
	private int eleDmgModVal;
	private ElementType tempEleType;
	private WaitForSeconds waitForFlashDelay = new WaitForSeconds(0.1f);
	public int CurrentHealthValue
	{
		get
		{
			return (int)healthStat.CurrentValue;
		}
		set
		{
			healthStat.CurrentValue = value;
		}
	}
	/// <summary>
	/// Divides by the modified maximum without the zero guard that ShieldPercentage uses.
	/// </summary>
	public float HealthPercentage
	{
		get
		{
			return healthStat.CurrentValue / healthStat.ModifiedValue;
		}
	}
	public int CurrentShieldValue
	{
		get
		{
			return (int)shieldStat.CurrentValue;
		}
		set
		{
			// Negative assignments store 0. The gain handler receives the new total rather than a
			// difference, and it also fires when a shielded hit lowers the shield to a value that
			// is still positive.
			shieldStat.CurrentValue = Mathf.Max(0, value);
			if (value > 0 && shieldGainEventHandlers != null)
			{
				shieldGainEventHandlers(value);
			}
		}
	}
	public float ShieldPercentage
	{
		get
		{
			// The Max with 1 keeps the division finite when the maximum shield is zero.
			return shieldStat.CurrentValue / Mathf.Max(1f, shieldStat.ModifiedValue);
		}
	}
	public int CurrentGuardCountValue
	{
		get
		{
			return (int)guardCountStat.CurrentValue;
		}
		set
		{
			guardCountStat.CurrentValue = value;
		}
	}
	public bool IgnoreHurtState
	{
		get
		{
			return ignoreHurtVarStat.CurrentValue;
		}
	}
	public bool IgnoreKnockback
	{
		get
		{
			return ignoreKnockbackVarStat.CurrentValue;
		}
	}
	/// <summary>
	/// Records only the first child SpriteRenderer whose object name contains "Sprite", together
	/// with its color, then replaces any inspector values of the shield, guard and modifier stats
	/// with fresh defaults.
	/// </summary>
	private void Awake()
	{
		entitySprites = new List<SpriteRenderer>();
		spriteList = base.transform.GetComponentsInChildren<SpriteRenderer>();
		foreach (SpriteRenderer spriteRenderer in spriteList)
		{
			if (spriteRenderer.gameObject.name.Contains("Sprite"))
			{
				entitySprites.Add(spriteRenderer);
				originalColor = spriteRenderer.color;
				break;
			}
		}
		healthStat.minMaxVal = 1f;
		allowOverheal = new BoolVarStat(false);
		shieldStat = new NumVarStat(100);
		shieldStat.CurrentValue = 0f;
		guardCountStat = new NumVarStat(10);
		guardCountStat.CurrentValue = 0f;
		damageTakenStat = new SyncedNumVarStat(1f);
		hitStunModifierStat = new SyncedNumVarStat(1f);
		knockbackModifierStat = new SyncedNumVarStat(1f);
		healModifierStat = new SyncedNumVarStat(1f);
		// -1 disables the cap, because TakeDamage caps only when the value is greater than zero.
		damageCapStat = new SyncedNumVarStat(-1f);
		if (applyIgnoreHurtMod)
		{
			ignoreHurtVarStat.AddMod(baseIgnoreMod);
		}
		if (applyIgnoreKnockbackMod)
		{
			ignoreKnockbackVarStat.AddMod(baseIgnoreMod);
		}
	}
	/// <summary>
	/// Runs base.Start first, then creates the shared red particle override once for all instances
	/// and caches the entity as Player or Enemy. Each cached reference stays null when the entity
	/// is not of that type.
	/// </summary>
	public override void Start()
	{
		base.Start();
		if (playerHitSparkPSysOverride == null)
		{
			playerHitSparkPSysOverride = new ParticleSystemOverride
			{
				startColor = new Color32(214, 11, 11, byte.MaxValue)
			};
		}
		if ((bool)entityScript)
		{
			if (entityScript is Player)
			{
				playerEntity = entityScript as Player;
			}
			if (entityScript is Enemy)
			{
				enemyEntity = entityScript as Enemy;
			}
		}
	}
	/// <summary>
	/// Returns true only when the hit kills the entity and queues the Dead state. Every other path,
	/// including guarded, shielded, invulnerable and already-dead hits, returns false. Work happens
	/// on a new AttackInfo built from the given one, and the given damage is compared with the
	/// final damage later to pick the display style.
	/// </summary>
	public bool TakeDamage(AttackInfo givenAttackInfo, Entity attackEntity = null)
	{
		if (parentFSM != null && parentFSM.currentStateName.Contains("Dead"))
		{
			return false;
		}
		currentAtkInfo = new AttackInfo(givenAttackInfo);
		currentAtkInfo.time = Time.time;
		// Fills whichever of the attack's entity and the attackEntity parameter is missing from
		// the other, so events and stats see one attacker.
		if (!currentAtkInfo.entity)
		{
			currentAtkInfo.entity = attackEntity;
		}
		if (!attackEntity)
		{
			attackEntity = currentAtkInfo.entity;
		}
		currentTransform = ((useHurtBoxTransform && (bool)entityScript) ? entityScript.hurtBoxTransform : base.transform);
		if (!currentTransform)
		{
			return false;
		}
		currentPosition = currentTransform.position;
		// A non-critical hit from a player takes its crit flag from a per-player table indexed by
		// playerID.
		if (!currentAtkInfo.isCritical && attackEntity != null && attackEntity is Player)
		{
			currentAtkInfo.isCritical = DoctorPlacebo.placeboStatus[(attackEntity as Player).playerID];
		}
		// Enter handlers receive the working AttackInfo before the guard test, so any changes they
		// make to it feed every later step.
		AnnounceTakeDamageEnter(currentAtkInfo, attackEntity);
		attackGuarded = CurrentGuardCountValue > 0;
		// A hit also counts as guarded when the primary direction from this entity to the attack's
		// origin equals the entity's facing.
		if (guardFacingDirection && (bool)entityScript && Globals.GetPrimaryDirection((currentAtkInfo.attackVec - currentPosition).normalized) == entityScript.facingDirection)
		{
			attackGuarded = true;
		}
		// Guarded hits skip all scaling and keep their raw damage, which only affects the text and
		// the guard event.
		if (!attackGuarded)
		{
			currentAtkInfo.hitStunDurationModifier *= hitStunModifierStat.CurrentValue;
			currentAtkInfo.knockbackVector *= knockbackModifierStat.CurrentValue;
			currentAtkInfo.knockbackMultiplier *= knockbackModifierStat.CurrentValue;
			minDmgRequired = currentAtkInfo.damage > 0;
			// Rounds up, so damage 10 with a global modifier of 1.25 becomes ceil(12.5) = 13.
			currentAtkInfo.damage = Mathf.CeilToInt((float)currentAtkInfo.damage * globalDamageTakenModifier);
			AnnouncePreShieldEvent(currentAtkInfo, attackEntity);
			currentDmgVal = currentAtkInfo.damage;
			attackShielded = false;
			// For example, shield 30 against 50 damage empties the shield and lets 20 through.
			// Shield 60 against 50 marks the hit shielded, skips the rest of the math, and later
			// removes 50 shield.
			if (CurrentShieldValue > 0)
			{
				attackShielded = (float)CurrentShieldValue >= currentDmgVal;
				if (!attackShielded)
				{
					currentDmgVal -= (float)CurrentShieldValue;
					CurrentShieldValue = 0;
				}
			}
			if (!attackShielded)
			{
				// Order matters. Multipliers come before flat defense, then armor (clamped 0–1)
				// scales what remains. Damage 20 with an elemental ×1.2 gives 24, defense 4 gives
				// 20, and armor 0.25 gives 15.
				currentDmgVal *= damageTakenStat.CurrentValue;
				currentDmgVal *= GetElementalDamageModifier(currentAtkInfo.elementType);
				// Attacks whose skillID contains "Status" ignore defense and armor.
				if (!currentAtkInfo.skillID.Contains("Status"))
				{
					currentDmgVal -= defenseStat.CurrentValue;
					currentDmgVal *= 1f - Mathf.Clamp01(armorStat.CurrentValue);
				}
				if (elemModDict.ContainsKey(currentAtkInfo.elementType))
				{
					currentDmgVal *= elemModDict[currentAtkInfo.elementType].CurrentValue;
				}
				if (damageCapStat.CurrentValue > 0f && currentDmgVal > damageCapStat.CurrentValue)
				{
					currentDmgVal = damageCapStat.CurrentValue;
				}
				// A hit that started positive always deals at least 1 after defense reduces it to
				// zero or below.
				if (minDmgRequired && currentDmgVal <= 0f)
				{
					currentDmgVal = 1f;
				}
			}
			currentAtkInfo.damage = Mathf.CeilToInt(currentDmgVal);
		}
		calcShowDamageNumbers = showDamageNumbers;
		if (!currentAtkInfo.showDamageNumber)
		{
			calcShowDamageNumbers = false;
		}
		if (calcShowDamageNumbers)
		{
			if (invulnerable)
			{
				// With the message disabled the number is shown as empty text, but the display
				// call still runs.
				dmgTextStr = ((!showInvulnerableMsg) ? string.Empty : TextManager.GetUIText("combat-guard"));
				borderColor = OverheadNumber.defaultBorderColor;
				textColor = Color.gray;
				textSizeScale = 0.5f;
				currentAtkInfo.isCritical = false;
			}
			else if (attackGuarded)
			{
				dmgTextStr = TextManager.GetUIText("combat-guard");
				borderColor = OverheadNumber.defaultBorderColor;
				textColor = Color.white;
				textSizeScale = 0.5f;
				currentAtkInfo.isCritical = false;
			}
			else
			{
				dmgTextStr = currentAtkInfo.damage.ToString();
				borderColor = (attackShielded ? shieldedColor : OverheadNumber.defaultBorderColor);
				textColor = ((attackShielded || playerEntity == null) ? Color.white : playerHurtColor);
				// Size scales with the share of maximum health. 50 damage against 500 maximum
				// gives 5 × 0.1 = 0.5, multiplied by critDmgModifier on crits.
				textSizeScale = 5f * (float)currentAtkInfo.damage / healthStat.ModifiedValue * (currentAtkInfo.isCritical ? currentAtkInfo.critDmgModifier : 1f);
				// Compares against the caller's untouched damage, so any net change from
				// modifiers, shield spill or armor picks the boosted or reduced style.
				if (currentAtkInfo.damage > givenAttackInfo.damage)
				{
					dmgTextStr = dmgTextStr;
					textColor = boostedDmgColor;
					textSizeScale *= 1.1f;
					overHeadIcon = OverheadNumberIcon.DamageUp;
				}
				else if (currentAtkInfo.damage < givenAttackInfo.damage)
				{
					dmgTextStr = dmgTextStr;
					textColor = reducedDmgColor;
					textSizeScale *= 0.9f;
					overHeadIcon = OverheadNumberIcon.DamageDown;
				}
				else
				{
					overHeadIcon = OverheadNumberIcon.None;
				}
			}
			OverheadNumberPool.DisplayOverheadNumber(dmgTextStr, currentAtkInfo.attackVec, textColor, borderColor, currentPosition, currentTransform, textSizeScale, currentAtkInfo.isCritical, overHeadIcon);
		}
		if (passThroughAttack)
		{
			currentAtkInfo.showDamageEffect = false;
		}
		if (currentAtkInfo.showDamageEffect)
		{
			impactAudioID = "ImpactPhysicalLight";
			if (attackGuarded)
			{
				impactAudioID = "ImpactGuard";
			}
			else if (attackShielded)
			{
				impactAudioID = "ImpactShield";
			}
			else
			{
				// Only unguarded, unshielded hits choose audio by sub-element. Sub-elements not
				// listed keep the light physical sound, and Water also emits a splash rotated
				// toward the attack origin.
				switch (currentAtkInfo.subElementType)
				{
				case ElementType.Chaos:
					impactAudioID = "ImpactChaos";
					break;
				case ElementType.Fire:
					impactAudioID = "ImpactFire";
					break;
				case ElementType.Air:
					impactAudioID = "ImpactAir";
					break;
				case ElementType.Earth:
					impactAudioID = "ImpactEarth";
					break;
				case ElementType.Lightning:
					impactAudioID = "ImpactLightning";
					break;
				case ElementType.Water:
				{
					impactAudioID = "ImpactWater";
					PoolManager.GetPoolItem<WaterHitEffect>().EmitSingle(1, currentPosition, null, Globals.GetRotationVector((currentAtkInfo.attackVec - currentPosition).normalized));
					break;
				}
				case ElementType.Ice:
					impactAudioID = "ImpactIce";
					break;
				case ElementType.Poison:
					impactAudioID = "ImpactPoison";
					break;
				}
			}
			SoundManager.PlayAudioWithDistance(impactAudioID, currentPosition);
			if (currentAtkInfo.isCritical)
			{
				SoundManager.PlayAudioWithDistance("ImpactPhysicalHeavy", currentPosition);
			}
			if (!attackGuarded)
			{
				if (showHitSpark)
				{
					// Spark type follows damage: below 20 uses 0, 20 to 39 uses 1, and 40 or more
					// uses 2. Only hurt players use the red override.
					PoolManager.GetPoolItem<HitSparkEmitter>().EmitSingle((HitSparkType)((currentAtkInfo.damage < 20) ? 0 : ((currentAtkInfo.damage >= 40) ? 2 : 1)), currentAtkInfo.attackVec, currentPosition, (playerEntity == null) ? null : playerHitSparkPSysOverride);
				}
				if (!attackShielded && flashRedOnHit)
				{
					StartCoroutine(FlashRed());
					if ((bool)playerEntity)
					{
						// The camera flash strength is 1 minus a ratio clamped to 0.525–1, so it
						// stays between 0 and 0.475.
						CameraController.cameraHurtEffect.FlashRed(playerEntity.playerID, 1f - Mathf.Clamp(currentAtkInfo.damage / healthStat.ModifiedValue * 5.5f, 0.525f, 1f));
					}
				}
			}
		}
		// Runs for every hit that reaches this point, including invulnerable, guarded and shielded
		// ones.
		AnnounceTakeDamageEvent(currentAtkInfo, attackEntity);
		lastAttack = currentAtkInfo;
		if (invulnerable)
		{
			return false;
		}
		if (attackGuarded)
		{
			// Guards from facing direction can happen at zero count, so the count is decremented
			// only when positive.
			if (CurrentGuardCountValue > 0)
			{
				CurrentGuardCountValue--;
			}
			AnnounceGuardEvent(currentAtkInfo);
			return false;
		}
		if (attackShielded)
		{
			CurrentShieldValue -= currentAtkInfo.damage;
			// Shield absorption always spends shield, but the shield event fires only for attacks
			// that can cause hit stun.
			if (currentAtkInfo.canHitStun)
			{
				AnnounceShieldEvent(currentAtkInfo);
			}
			return false;
		}
		// Reduces the reported damage to the health actually removed, so 45 damage at 30 health
		// reports 30 to handlers, stats and overdrive.
		if (CurrentHealthValue < currentAtkInfo.damage)
		{
			currentAtkInfo.damage = CurrentHealthValue;
		}
		CurrentHealthValue -= currentAtkInfo.damage;
		if (deathProof.CurrentValue && CurrentHealthValue <= 0)
		{
			CurrentHealthValue = 1;
		}
		AnnounceTakeDamageActual(currentAtkInfo, attackEntity);
		if (!ignoreOverdriveProgress)
		{
			HandleOverdriveProgress(currentAtkInfo);
		}
		// Player damage to enemies counts as Inflicted. Damage to a player counts as Taken only
		// when skillCategory contains "Enemy".
		if (!ignorePlayerEndStats)
		{
			if (enemyEntity != null && attackEntity != null && attackEntity is Player)
			{
				(attackEntity as Player).stats.ModifyValue(PlayerEndStats.Stat.Inflicted, currentAtkInfo.damage);
			}
			else if (playerEntity != null && currentAtkInfo.skillCategory.Contains("Enemy"))
			{
				playerEntity.stats.ModifyValue(PlayerEndStats.Stat.Taken, currentAtkInfo.damage);
			}
		}
		if ((bool)entityScript && parentFSM != null)
		{
			// Death is taken only if the state machine has a Dead state. Facing, status effects
			// and Hurt are then skipped.
			if (CurrentHealthValue <= 0 && parentFSM.HasState("Dead"))
			{
				parentFSM.QueueChangeState("Dead");
				AnnounceDeathEvent(entityScript);
				return true;
			}
			if (faceHurtDirection && currentAtkInfo.canHitStun && currentAtkInfo.showDamageEffect)
			{
				SetHurtDirection(currentAtkInfo);
			}
			statusElementType = ElementType.Neutral;
			// The attack's own element gets the first proc roll. A proc also makes that element
			// the status element.
			if (entityScript.dotManager != null)
			{
				entityElement = entityScript.element;
				switch (currentAtkInfo.elementType)
				{
				case ElementType.Earth:
					if (HandleEarthStatusEffect(currentAtkInfo, attackEntity))
					{
						statusElementType = ElementType.Earth;
					}
					break;
				case ElementType.Fire:
					if (HandleFireStatusEffect(currentAtkInfo, attackEntity))
					{
						statusElementType = ElementType.Fire;
					}
					break;
				case ElementType.Air:
					if (HandleAirStatusEffect(currentAtkInfo, attackEntity))
					{
						statusElementType = ElementType.Air;
					}
					break;
				case ElementType.Water:
					if (HandleWaterStatusEffect(currentAtkInfo, lastAttackEnd))
					{
						statusElementType = ElementType.Water;
					}
					break;
				case ElementType.Lightning:
					if (HandleLightningStatusEffect(currentAtkInfo, attackEntity))
					{
						statusElementType = ElementType.Lightning;
					}
					break;
				}
				// Unless the entity froze, the other procs are tried in a fixed order, water,
				// lightning, fire, earth, then air, skipping the attack's own element, and the
				// first success wins. This chain runs even after a primary proc succeeded, so a
				// second effect can be added and its element replaces the status element.
				if (statusElementType != ElementType.Water)
				{
					if (currentAtkInfo.elementType != ElementType.Water && HandleWaterStatusEffect(currentAtkInfo, lastAttackEnd))
					{
						statusElementType = ElementType.Water;
					}
					else if (currentAtkInfo.elementType != ElementType.Lightning && HandleLightningStatusEffect(currentAtkInfo, attackEntity))
					{
						statusElementType = ElementType.Lightning;
					}
					else if (currentAtkInfo.elementType != ElementType.Fire && HandleFireStatusEffect(currentAtkInfo, attackEntity))
					{
						statusElementType = ElementType.Fire;
					}
					else if (currentAtkInfo.elementType != ElementType.Earth && HandleEarthStatusEffect(currentAtkInfo, attackEntity))
					{
						statusElementType = ElementType.Earth;
					}
					else if (currentAtkInfo.elementType != ElementType.Air && HandleAirStatusEffect(currentAtkInfo, attackEntity))
					{
						statusElementType = ElementType.Air;
					}
					// The floating status visual appears only when the winning proc differs from
					// the attack's own element.
					if (statusElementType != ElementType.Neutral && statusElementType != currentAtkInfo.elementType)
					{
						ElementalStatusEffect component = UnityEngine.Object.Instantiate(ElementalStatusEffect.Prefab, entityScript.hurtBoxTransform.position, Quaternion.identity).GetComponent<ElementalStatusEffect>();
						component.followTrans = entityScript.hurtBoxTransform;
						component.element = statusElementType;
					}
					// Root is rolled independently on every hit that reaches here, and its result
					// is ignored.
					HandleRootStatusEffect(currentAtkInfo, attackEntity);
				}
			}
			lastAttackEnd = currentAtkInfo;
			// A freeze ends processing so the queued Frozen state is not replaced by Hurt.
			if (statusElementType == ElementType.Water)
			{
				return false;
			}
			if (!IgnoreHurtState && currentAtkInfo.canHitStun && parentFSM.HasState("Hurt") && !parentFSM.currentStateName.Contains("Fall"))
			{
				if (!ignoreHitStunDurationModifier)
				{
					entityScript.hitStunDurationModifier = currentAtkInfo.hitStunDurationModifier;
				}
				parentFSM.ChangeState("Hurt");
				return false;
			}
			// A hit that did not cause Hurt knocks a frozen entity back to its default state.
			if (parentFSM.currentStateName.Contains("Frozen"))
			{
				parentFSM.QueueChangeState(parentFSM.defaultStateName);
				return false;
			}
		}
		return false;
	}
	public void AnnounceEvadeEvent()
	{
		if (evadeEventHandlers != null)
		{
			evadeEventHandlers();
		}
	}
	public void AnnounceGuardEvent(AttackInfo givenAtkInfo)
	{
		if (guardEventHandlers != null)
		{
			guardEventHandlers(givenAtkInfo);
		}
	}
	public void AnnouncePreShieldEvent(AttackInfo givenAtkInfo, Entity attackEntity = null)
	{
		if (preShieldEventHandlers != null)
		{
			preShieldEventHandlers(givenAtkInfo, attackEntity);
		}
	}
	public void AnnounceShieldEvent(AttackInfo givenAtkInfo)
	{
		if (shieldEventHandlers != null)
		{
			shieldEventHandlers(givenAtkInfo, givenAtkInfo.damage);
		}
	}
	public void AnnounceTakeDamageEnter(AttackInfo givenAtkInfo, Entity attackEntity)
	{
		if (takeDamageEnterHandlers != null)
		{
			takeDamageEnterHandlers(givenAtkInfo, attackEntity);
		}
		if (takeDamageEnterHandlersWithHurtEntity != null)
		{
			takeDamageEnterHandlersWithHurtEntity(givenAtkInfo, attackEntity, entityScript);
		}
		if (globalTakeDamageEnterHandlers != null)
		{
			globalTakeDamageEnterHandlers(givenAtkInfo, attackEntity, entityScript);
		}
	}
	public void AnnounceTakeDamageEvent(AttackInfo givenAtkInfo, Entity attackEntity)
	{
		if (takeDamageEventHandlers != null)
		{
			takeDamageEventHandlers(givenAtkInfo, attackEntity);
		}
	}
	public void AnnounceTakeDamageActual(AttackInfo givenAtkInfo, Entity attackEntity)
	{
		if (takeDamageActualHandlers != null)
		{
			takeDamageActualHandlers(givenAtkInfo, attackEntity);
		}
		if (globalTakeDamageActualHandlers != null)
		{
			globalTakeDamageActualHandlers(givenAtkInfo, attackEntity, entityScript);
		}
	}
	public void AnnounceDeathEvent(Entity entity)
	{
		if (deathEventHandlers != null)
		{
			deathEventHandlers(entity);
		}
	}
	/// <summary>
	/// Neutral damage is always ×1. Otherwise the wheel score is converted to 1 + score ×
	/// baseEleBoostValue. A Fire defender hit by Water scores +2 for ×1.2, a Water defender hit by
	/// Fire scores -1 for ×0.9, and a same-element hit scores -2 for ×0.8.
	/// </summary>
	private float GetElementalDamageModifier(ElementType damageType)
	{
		if (damageType == ElementType.Neutral)
		{
			return 1f;
		}
		eleDmgModVal = 0;
		if ((bool)entityScript)
		{
			tempEleType = entityScript.element;
			if (tempEleType == damageType)
			{
				eleDmgModVal = -2;
			}
			else if (eleWheelDict.ContainsKey(tempEleType) && eleWheelDict[tempEleType] == damageType)
			{
				eleDmgModVal = 2;
			}
			if (eleWheelDict.ContainsKey(damageType) && eleWheelDict[damageType] == tempEleType)
			{
				eleDmgModVal--;
			}
		}
		return 1f + (float)eleDmgModVal * baseEleBoostValue;
	}
	/// <summary>
	/// Credits overdrive only to a Player attacker that is not using an ultimate and is not already
	/// ready. A repeat from the same attack object and key is skipped if odSingleIncrease is set or
	/// the hit time matches. The table entry is written before the amount is known.
	/// </summary>
	public void HandleOverdriveProgress(AttackInfo givenInfo)
	{
		if (givenInfo.isUltimate || givenInfo.entity == null || !(givenInfo.entity is Player))
		{
			return;
		}
		if ((givenInfo.entity as Player).overdriveReady)
		{
			return;
		}
		if (atkObjIDDict.ContainsKey(givenInfo.atkObjID) && atkObjIDDict[givenInfo.atkObjID].First == givenInfo.attackInfoKey && (givenInfo.odSingleIncrease || atkObjIDDict[givenInfo.atkObjID].Second == givenInfo.time))
		{
			return;
		}
		atkObjIDDict[givenInfo.atkObjID] = new Tuple<string, float>(givenInfo.attackInfoKey, givenInfo.time);
		tempODIncAmount = 0f;
		if (enemyEntity != null)
		{
			// 40 damage with a multiplier of 1 adds 0.25 × 40 = 10 progress. A player target also
			// applies the PvP factor, and any other target adds nothing.
			tempODIncAmount = 0.25f * (float)givenInfo.damage * givenInfo.odProgMultiplier;
		}
		else if (playerEntity != null)
		{
			tempODIncAmount = 0.25f * (float)givenInfo.damage * givenInfo.odProgMultiplier * PvpController.pvpOverdriveIncrementModifier;
		}
		if (tempODIncAmount != 0f)
		{
			(givenInfo.entity as Player).OverdriveProgress += tempODIncAmount;
		}
	}
	public bool HandleEarthStatusEffect(AttackInfo givenInfo, Entity atkEnt = null)
	{
		// Procs when the chance exceeds a uniform roll, unless burn, poison, shock or slow is
		// ignored or the target shares the element. The matching damage-over-time effect then goes
		// to the entity's dotManager.
		if (!ignorePoison && entityElement != ElementType.Earth && givenInfo.poisonChance > 0f && givenInfo.poisonChance > UnityEngine.Random.value)
		{
			entityScript.dotManager.Add(new PoisonDotEffect(givenInfo.skillCategory, "PoisonStatus", givenInfo.poisonLevel, entityScript, atkEnt));
			return true;
		}
		return false;
	}
	public bool HandleFireStatusEffect(AttackInfo givenInfo, Entity atkEnt = null)
	{
		if (!ignoreBurn && entityElement != ElementType.Fire && givenInfo.burnChance > 0f && givenInfo.burnChance > UnityEngine.Random.value)
		{
			entityScript.dotManager.Add(new BurnDoTEffect(givenInfo.skillCategory, "BurnStatus", givenInfo.burnLevel, entityScript, atkEnt));
			return true;
		}
		return false;
	}
	public bool HandleAirStatusEffect(AttackInfo givenInfo, Entity atkEnt = null)
	{
		if (!ignoreSlow && entityElement != ElementType.Air && givenInfo.slowChance > 0f && givenInfo.slowChance > UnityEngine.Random.value)
		{
			entityScript.dotManager.Add(new SlowDotEffect(givenInfo.skillCategory, "SlowStatus", givenInfo.slowLevel, entityScript, atkEnt));
			return true;
		}
		return false;
	}
	/// <summary>
	/// Unlike the other handlers, freezing changes state rather than adding a damage-over-time
	/// effect, and the previous hit is passed for the re-freeze check.
	/// </summary>
	public bool HandleWaterStatusEffect(AttackInfo givenInfo, AttackInfo prevAtk)
	{
		if (CheckFreezeChance(givenInfo, prevAtk))
		{
			parentFSM.QueueChangeState("Frozen");
			return true;
		}
		return false;
	}
	public bool HandleLightningStatusEffect(AttackInfo givenInfo, Entity atkEnt = null)
	{
		if (!ignoreShock && entityElement != ElementType.Lightning && givenInfo.shockChance > 0f && givenInfo.shockChance > UnityEngine.Random.value)
		{
			entityScript.dotManager.Add(new ShockDotEffect(givenInfo.skillCategory, "ShockStatus", givenInfo.shockLevel, entityScript, atkEnt));
			return true;
		}
		return false;
	}
	public bool HandleRootStatusEffect(AttackInfo givenInfo, Entity atkEnt = null)
	{
		if (!ignoreGrab && givenInfo.rootChance > 0f && givenInfo.rootChance > UnityEngine.Random.value)
		{
			entityScript.dotManager.Add(new RootDotEffect(givenInfo.skillCategory, "RootStatus", givenInfo.skillLevel, entityScript, atkEnt, true, givenInfo.rootDuration));
			return true;
		}
		return false;
	}
	public bool CheckFreezeChance(AttackInfo curAtk, AttackInfo lastAtk)
	{
		// Reads lastAttack, which TakeDamage has already set to the current hit. Entities that
		// ignore freezing, lack a Frozen state or are Water element never freeze.
		if (ignoreFrozenState || lastAttack.freezeChance == 0f || !parentFSM.HasState("Frozen") || entityElement == ElementType.Water)
		{
			return false;
		}
		// An enemy already frozen and hit again by the same attack key re-freezes without a roll,
		// except for level-1 skills whose ID contains "Basic".
		if (enemyEntity != null && parentFSM.currentStateName.Contains("Frozen") && curAtk.freezeChance > 0f && lastAtk != null && curAtk.attackInfoKey == lastAtk.attackInfoKey)
		{
			return !curAtk.skillID.Contains("Basic") || curAtk.skillLevel != 1;
		}
		return UnityEngine.Random.value < lastAttack.freezeChance;
	}
	public void SetHurtDirection(AttackInfo givenAtkInfo)
	{
		if (!entityScript)
		{
			return;
		}
		entityScript.FaceTarget(givenAtkInfo.attackVec, (!entityScript.multiAnimHurt) ? 2 : 4);
	}
	/// <summary>
	/// The heal is either the gap to the maximum health or the amount scaled by healModifierStat,
	/// rounded up. Non-full heals may be doubled as criticals, and enter handlers can then rewrite
	/// it by reference. With 90 of 100 health and a 15-point heal, overheal is ceil(90 + 15 - 100)
	/// = 5.
	/// </summary>
	public void RestoreHealth(int restoredHealth, bool showDisplayText = true, bool playSound = true, bool fullyRestoreHealth = false, bool useHealEnterEvent = true)
	{
		healRestoreAmount = Mathf.CeilToInt(fullyRestoreHealth ? (healthStat.ModifiedValue - CurrentHealthValue) : (healModifierStat.CurrentValue * restoredHealth));
		bool criticalHeal = !fullyRestoreHealth && UnityEngine.Random.value < criticalHealChance;
		if (criticalHeal)
		{
			healRestoreAmount *= 2;
		}
		if (useHealEnterEvent && healEnterEventHandlers != null)
		{
			healEnterEventHandlers(ref healRestoreAmount);
		}
		int overheal = Mathf.Max(0, Mathf.CeilToInt((float)CurrentHealthValue + healRestoreAmount - healthStat.ModifiedValue));
		CurrentHealthValue += healRestoreAmount;
		if (healEventHandlers != null)
		{
			healEventHandlers(healRestoreAmount, overheal);
		}
		// Heal handlers still run for zero or negative amounts, but text and sound are skipped.
		if (healRestoreAmount <= 0)
		{
			return;
		}
		if (showDisplayText)
		{
			Transform hurtBoxTransform = entityScript.hurtBoxTransform;
			OverheadNumberPool.DisplayOverheadNumber(healRestoreAmount.ToString(), hurtBoxTransform.position, healColor, OverheadNumber.defaultBorderColor, hurtBoxTransform.position, hurtBoxTransform, criticalHeal ? 2f : 1f, criticalHeal, OverheadNumberIcon.None, criticalHeal ? CritType.Heal : CritType.Default);
		}
		if (playSound && !LoadingScreen.loading)
		{
			SoundManager.PlayAudio("Heal", 1f, false, -1f, criticalHeal ? 1.25f : 1f);
		}
	}
	public void SetInvulnerabilityDuration(float duration, bool showMsg = true)
	{
		StartCoroutine(SetInvulnerable(duration, showMsg));
	}
	public void StopInvulnerabilityCoroutine()
	{
		ChaosStopwatch.Stop(invulnerabilityStopwatchID);
	}
	/// <summary>
	/// A call made while another is running only extends the running stopwatch, and that call ends
	/// at once. When the timer finishes, the invulnerable flag and message setting return to the
	/// values they had before.
	/// </summary>
	public IEnumerator SetInvulnerable(float duration, bool showMsg)
	{
		if (invulnerableCoroutineActive)
		{
			ChaosStopwatch.AddToRemaingTime(invulnerabilityStopwatchID, duration);
			yield break;
		}
		invulnerableCoroutineActive = true;
		bool originalInvulStatus = invulnerable;
		bool originalInvulMsgStatus = showInvulnerableMsg;
		invulnerable = true;
		showInvulnerableMsg = showMsg;
		invulnerabilityStopwatchID = ChaosStopwatch.Begin(duration);
		while (!ChaosStopwatch.Check(invulnerabilityStopwatchID))
		{
			yield return null;
		}
		invulnerable = originalInvulStatus;
		showInvulnerableMsg = originalInvulMsgStatus;
		invulnerableCoroutineActive = false;
	}
	/// <summary>
	/// Sets full flash on every tracked sprite, with a dark red flash color only on sprites named
	/// with "Player". It waits 0.1 seconds, clears the flash, then prunes renderers that were
	/// destroyed meanwhile.
	/// </summary>
	public IEnumerator FlashRed()
	{
		if (entitySprites.Count == 0)
		{
			yield break;
		}
		for (int k = 0; k < entitySprites.Count; k++)
		{
			if ((bool)entitySprites[k])
			{
				if (entitySprites[k].name.Contains("Player"))
				{
					entitySprites[k].material.SetVector("_FlashColor", new Vector4(0.6f, 0.1f, 0.1f, 1f));
				}
				entitySprites[k].material.SetFloat("_FlashAmount", 1f);
			}
		}
		yield return waitForFlashDelay;
		for (int i = 0; i < entitySprites.Count; i++)
		{
			if ((bool)entitySprites[i])
			{
				entitySprites[i].material.SetFloat("_FlashAmount", 0f);
			}
		}
		entitySprites = entitySprites.Where((SpriteRenderer y) => y != null).ToList();
	}
	/// <summary>
	/// Heals healAmount in steps of regenRate × timePerTick, so the defaults give 4 per 0.2
	/// seconds. It stops early once health is full or at zero. An initialHealAmount is applied at
	/// once and delays the first tick by one interval.
	/// </summary>
	public IEnumerator RegenHealth(float healAmount, float regenRate = 20f, float timePerTick = 0.2f, float initialHealAmount = 0f)
	{
		float totalRegenAmount = healAmount;
		float healthPerTick = regenRate * timePerTick;
		bool healthPerTickIsInt = true;
		bool roundedUp = true;
		int tickStopwatchID = -1;
		if (initialHealAmount > 0f)
		{
			RestoreHealth((int)initialHealAmount, true, true, false, true);
			tickStopwatchID = ChaosStopwatch.Begin(timePerTick);
		}
		if (healthPerTick != Mathf.Ceil(healthPerTick))
		{
			healthPerTickIsInt = false;
		}
		while (totalRegenAmount > 0f)
		{
			if (CurrentHealthValue >= healthStat.ModifiedValue || CurrentHealthValue <= 0)
			{
				totalRegenAmount = 0f;
				yield break;
			}
			if (ChaosStopwatch.Check(tickStopwatchID))
			{
				tickStopwatchID = ChaosStopwatch.Begin(timePerTick);
				// Fractional tick amounts alternate rounding up and down, so 3.5 per tick heals 4,
				// 3, 4, 3, and the last step is limited to what remains.
				if (!healthPerTickIsInt)
				{
					int roundedHealPerTick;
					if (roundedUp)
					{
						roundedHealPerTick = Mathf.CeilToInt(healthPerTick);
						roundedUp = false;
					}
					else
					{
						roundedHealPerTick = Mathf.FloorToInt(healthPerTick);
						roundedUp = true;
					}
					if ((float)roundedHealPerTick > totalRegenAmount)
					{
						roundedHealPerTick = (int)totalRegenAmount;
					}
					RestoreHealth(roundedHealPerTick, true, true, false, true);
					totalRegenAmount -= (float)roundedHealPerTick;
				}
				else
				{
					RestoreHealth((int)healthPerTick);
					totalRegenAmount -= healthPerTick;
				}
			}
			yield return null;
		}
	}
	/// <summary>
	/// Keeps hurt-facing in step with the stat, so entities that ignore hurt also stop turning
	/// toward attackers.
	/// </summary>
	public void ToggleIgnoreHurt(BoolVarStatMod givenMod, bool givenStatus = true)
	{
		ignoreHurtVarStat.Modify(givenMod, givenStatus);
		faceHurtDirection = !ignoreHurtVarStat.CurrentValue;
	}
	static Health()
	{
		globalDamageTakenModifier = 1f;
		criticalHealChance = 0.01f;
		atkObjIDDict = new Dictionary<int, Tuple<string, float>>();
		baseEleBoostValue = 0.1f;
		// Each key element maps to one other element, forming a five-element cycle used by
		// GetElementalDamageModifier.
		eleWheelDict = new Dictionary<ElementType, ElementType>
		{
			{
				ElementType.Fire,
				ElementType.Water
			},
			{
				ElementType.Air,
				ElementType.Fire
			},
			{
				ElementType.Earth,
				ElementType.Air
			},
			{
				ElementType.Lightning,
				ElementType.Earth
			},
			{
				ElementType.Water,
				ElementType.Lightning
			}
		};
		skillIgnoreMod = new BoolVarStatMod("skillIgnoreMod", true, 10);
		baseIgnoreMod = new BoolVarStatMod("baseIgnoreMod", true, 0);
		playerHurtColor = new Color(0.6f, 0f, 0f, 0.5f);
		criticalColor = new Color(1f, 9f, 0f, 0.5f);
		healColor = new Color(0f, 0.8f, 0f, 1f);
		boostedDmgColor = new Color(1f, 0.7f, 0.2f);
		reducedDmgColor = new Color(0.2f, 0.7f, 1f);
		shieldedColor = new Color(0f, 1f, 1f, 0.6f);
	}
	public delegate void DeathEventHandler(Entity entity);
	public delegate void EvadeEventHandler();
	public delegate void GlobalOnTakeDamageHandler(AttackInfo givenAtkInfo, Entity attackEntity = null, Entity hurtEntity = null);
	public delegate void GuardEventHandler(AttackInfo givenAtkInfo);
	/// <summary>
	/// Called by reference before the heal is applied, so subscribers can raise, lower or cancel
	/// the amount.
	/// </summary>
	public delegate void HealEnterEventHandler(ref int healAmount);
	public delegate void HealEventHandler(int givenValue, int overhealAmount = 0);
	public enum HitMaterial
	{
		Default = 0,
		Stone = 1
	}
	public delegate void OnTakeDamageHandler(AttackInfo givenAtkInfo, Entity attackEntity = null);
	public delegate void OnTakeDamageHandlerWithHurtEntity(AttackInfo givenAtkInfo, Entity attackEntity = null, Entity hurtEntity = null);
	/// <summary>
	/// shieldExpended is the hit's damage after the global modifier, which equals the shield
	/// removed.
	/// </summary>
	public delegate void ShieldEventHandler(AttackInfo givenAtkInfo, int shieldExpended);
	public delegate void ShieldGainEventHandler(int shieldGained);
}
