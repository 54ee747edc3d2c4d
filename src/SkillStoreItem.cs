using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Store slot that rolls a skill once a player comes within rollRadius, then prices it in coins or
/// platinum.
/// </summary>
public class SkillStoreItem
: StoreItem
{
	#region Static Members
	private static GameObject prefab;
	public delegate void SpawnEventHandler(SkillStoreItem item);
	public static SpawnEventHandler spawnEventHandlers;

	public static int empoweredBuyCount = 0;
	/// <summary>
	/// Shared by all slots until ResetSpawnedSkills clears it.
	/// </summary>
	private static List<string> currentSkillIDs = new List<string>();	// Prevents duplicates
	public static List<SkillStoreItem> currentSkills = new List<SkillStoreItem>();

	#endregion

	#region Fields

	private bool initialized;
	private const int signatureCost = 75;
	private const int empoweredBaseCost = 100;
	private const int empoweredCostIncrease = 25;
	private const float ownedEmpowerChance = 0.5F;
	private bool isOwnedEmpowered;
	public static bool tomiSpawned;
	private bool lockedSkillSelected;
	public float rollRadius;
	private bool inRange;

	public string skillID = string.Empty;
	public bool signatureOnly;
	public bool isEmpowered;
	public bool ignoreEmpoweredReqs;
	public SpriteRenderer standardSR;
	public SpriteRenderer empoweredSR;
	public SpriteRenderer sigSR;

	private Color newSkillColor = new Color(0F, 0.72F, 1f);
	private List<string> currentEmpoweredList = new List<string>();
	public static bool audioPlayed;

	#endregion

	#region Properties
	public static GameObject Prefab{
		// The prefab is loaded on first use and cached for later calls.
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Items/SkillStoreItem.prefab")); }
	}

	#endregion

	#region Methods

	// Clear lists
	public static void ResetSpawnedSkills(){
		currentSkillIDs.Clear();
		currentSkills.Clear();
		tomiSpawned = false;
		audioPlayed = false;
    }

	public override void Update(){
		base.Update();

		if(initialized){
			return;
        }

		// The skill is rolled only after a player first comes within rollRadius, not when the slot
		// is created.
		if(!inRange){
			foreach(Player player in GameController.activePlayers){
				if(rollRadius >= Vector2.Distance(transform.position, player.transform.position)){
					inRange = true;
					break;
                }
            }
        }else{
			// Check if skill has been chosen again, initialize if true
			if(skillID != string.Empty){
				Initialize();
				return;
			}

			// Platinum slots try for a locked skill first; if one is found, the coin roll below is
			// skipped.
			if(usePlatinumCost && SetSkillIDFromList(true)){
				lockedSkillSelected = true;
			}

			// Determine skill drop
			if(!lockedSkillSelected && SetSkillIDFromList()){
				isOnSale = Random.value < saleChance;
			}

			// Initialize skill if the result is true, hide and destroy if false
			if(skillID != string.Empty){
				Initialize();
			}else{
				// No skill was available, so the slot is marked as empty and removed.
				priceMarker.SetText("x");
				Destroy(gameObject);
			}
		}
	}

	// Returns true if skill is found, sets skillID in the process
	// NOTE*: This, locked, only signature, and isOwned empowered flags are set differently
	//	if isEmpowered flag is set
	private bool SetSkillIDFromList(bool locked = false){
		// Return random skill
		skillID = LootManager.GetSkillID(locked, signatureOnly);

		// If empowered and we don't ignore empowered requirements, check for owned
		// empowered skills.
		currentEmpoweredList.Clear();
		// When empowered and not ignoring requirements, half of the rolls (ownedEmpowerChance 0.5)
		// instead offer a skill a player owns that can still be empowered.
		if(isEmpowered && !ignoreEmpoweredReqs){
			// Get owned skills with empowered types (less than 4/4)
			foreach(Player player in GameController.activePlayers){
				if(player == null || player.assignedSkills == null) continue;

				foreach(Player.SkillState state in player.assignedSkills){
					if(state != null && state.hasEmpowered && !state.IsEmpowered){
						currentEmpoweredList.Add(state.skillID);
					}
				}
			}

			// Pick one
			if(currentEmpoweredList.Count > 0 && Random.value < ownedEmpowerChance){
				isOwnedEmpowered = true;
				skillID = currentEmpoweredList[Random.Range(0, currentEmpoweredList.Count)];
			}
		}

		// A signature-only slot that found nothing retries once for any locked skill and drops the
		// signature flag.
		if(signatureOnly && skillID == string.Empty){
			signatureOnly = false;
			skillID = LootManager.GetSkillID(true, false);
		}

		if(skillID != string.Empty){
			// The chosen ID is recorded so other slots can skip it.
			currentSkillIDs.Add(skillID);
			return true;
		}

		return false;
	}

	public override bool Buy(Player player){
		// Check if buying with platinum/ arcana cards
		if(usePlatinumCost){
			if(Player.platWallet.balance < Cost){
				SoundManager.PlayAudio("MenuError");
				if(parentNpc != null){
					parentNpc.PlayEmote(EmoteType.No);
				}
				return false;
            }

			Player.platWallet.Withdraw(Cost);
			SoundManager.PlayAudio("MenuBuy");
			CurrentOverheadPrompt = null;
			priceMarker.SetText("x");

			// Add ability to run
			player.HandleSkillUnlock(skillID, signatureOnly);

			// The spellbook NPC appears only on the first platinum purchase until
			// ResetSpawnedSkills runs.
			if(!tomiSpawned){
				tomiSpawned = true;
				SpawnTomi();
            }

			// Spawn another SkillStoreItem
			var newItem = Globals.ChaosInst<SkillStoreItem>(Prefab, transform.parent, transform.position);
			newItem.usePlatinumCost = true;
			newItem.signatureOnly = signatureOnly;
			newItem.parentNpc = parentNpc;
			Destroy(priceMarker.gameObject);
		// Coin Buy
		}else{
			if(!base.Buy(player)) return false;

			// Increment if owned empower wasn't bought
			if(isEmpowered && !ignoreEmpoweredReqs) empoweredBuyCount++;

			MomentsManager.ScreenShotPlayer(player, MomentType.Store);
			player.PickUpSkill(skillID, false, isEmpowered);
			RunData.reqSkillStoreFound = true;
		}

		// Play audio to one item
		if(!audioPlayed && !disablePriceMarker){
			audioPlayed = true;
			SoundManager.PlayAudio("Virtuoso0");
		}

		if(parentNpc != null){
			parentNpc.PlayDefaultEmote();
		}

		Destroy(gameObject);
		return true;
	}

	public void Initialize(){
		if(skillID == string.Empty) return;

		// Get skill icon sprite and static ability ref
		itemSpriteRenderer.sprite = IconManager.GetSkillIcon(skillID);
		itemText.text = TextManager.GetSkillName(skillID);

		// Mods
		if(isEmpowered){
			if(isOwnedEmpowered){
				// Player can choose which card they're owned empowered skill
				// goes onto, empowered cost is on the skills
				costStat.Initialize(empoweredBaseCost + empoweredCostIncrease
					* empoweredBuyCount, true);
			}else{
				// Skill is random, card is empowered
				costStat.Initialize(LootManager.GetPrice(skillID) + empoweredCostIncrease,
					true);
			}
			topText.text = TextManager.GetUIText("storeItem-skillEmpowered");
			topText.color = newSkillColor;
			overheadPromptHeight = 3.25f;
		}else if(isOnSale){
			costStat.Initialize(LootManager.GetPrice(skillID), true);
			costStat.AddMod(SaleMod);
			topText.text = TextManager.GetUIText("storeItem-sale");
			topText.color = saleColor;
			overheadPromptHeight = 3.25f;
		}else{
			costStat.Initialize(LootManager.GetPrice(skillID), true);
			topText.text = string.Empty;
			overheadPromptHeight = 3f;
		}

		// Platinum cost
		if(usePlatinumCost){
			// Initialize with platinum cost
			costStat.Initialize((signatureOnly) ? signatureCost
				: Mathf.Max(10, LootManager.GetPlatPrice(skillID)), true);

			// Kill if item isn't locked
			if(!lockedSkillSelected){
				CurrentOverheadPrompt = null;
				priceMarker.SetText("x");
				Destroy(gameObject);
				return;
			}
		}

		// Sprites
		SetCardSprite();
		priceMarker.SetText(Cost.ToString());

		// Setting initialized stops Update from rolling again; the slot is listed and announced so
		// discount items can apply to it.
		initialized = true;
		currentSkills.Add(this);
		AnnounceSpawnEvent();
	}

	private void SetCardSprite(){
		if(signatureOnly) sigSR.enabled = true;
		else if(isEmpowered) empoweredSR.enabled = true;
		else standardSR.enabled = true;
	}

	public void AnnounceSpawnEvent(){
		if(spawnEventHandlers != null)
			spawnEventHandlers(this);
	}

	private void SpawnTomi(){
		var spawnPosition = new Vector2(14f, 8f);
		PoolManager.GetPoolItem<AnimEffect>("TeleportEffect").Play(spawnPosition);
		Globals.ChaosInst<SpellBookNpc>(SpellBookNpc.Prefab, null, (Vector3)spawnPosition);
		var attack = Globals.ChaosInst<Attack>(Attack.CirclePrefab, null, (Vector3)spawnPosition);
		attack.SetAttackInfo("Player", Player.ShootFireball.staticID);
		attack.transform.localScale = Vector3.one * 2f;
		Destroy(attack.gameObject, 0.25f);
	}

	#endregion
}
