/*
 * Runs one purchasable item at a store stand. Awake finds its child visuals, Start spawns a price
 * marker, and Update hides the item while enemies are within disableRange and polls nearby players
 * for Interact. Players join the shoppers list through the trigger callbacks and leave when they
 * exit, die, walk away or the item hides. Buy raises the balance-check event, compares the shared
 * gold wallet with Cost, lets pre-buy handlers change the charge through a ref parameter,
 * withdraws it, marks the marker "x" and raises the buy events. The static event fields are shared
 * by every StoreItem.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class StoreItem : MonoBehaviour
{
	public Npc				    parentNpc;
	public SyncedNumVarStat		costStat;

	//platinum
	public bool					usePlatinumCost;

	// component references
	protected                   Transform   canvasTrans;
	protected                   Text	    topText;
	public Animator			    anim;

	// state
	[HideInInspector]   
	public bool			        isOnSale;
	protected Color		        saleColor = new Color(1, 0, 0.3f);
	protected float		        saleChance = 0.15f;
	private static NumVarStatMod			saleMod = null;
	protected static NumVarStatMod      SaleMod { get { return saleMod ?? (saleMod = new NumVarStatMod("StoreItemSale", -25, 10, VarStatModType.Additive)); } }
	private Player	            triggeringPlayer;
	protected List<Player>	    shoppers = new List<Player>();
	/// <summary>
	/// A negative value lets any player shop; SetAllowedPlayerID can restrict the item to one
	/// playerID, which PlayerIsValid enforces.
	/// </summary>
	protected int				allowedShopperID = -1;
	[HideInInspector]
	public SpriteRenderer       itemSpriteRenderer;
	[HideInInspector]
	public float                itemSpriteAlpha;
	[HideInInspector]
	public SpriteRenderer       itemBGSpriteRenderer;
	[HideInInspector]
	public float                itemBGAlpha;
	Color                       tempColor = new Color();
	[HideInInspector]
	public Light                itemLight;
	[HideInInspector]
	public float                itemLightIntensity;
	[HideInInspector]
	public Text                 itemText;
	bool                        visible;
	public float                disableRange = 7;
	[HideInInspector]
	public Collider2D           promptTrigger;

	// prefabs
	GameObject                  priceMarkerPrefab;

	// internal references
	public PriceMarker          priceMarker;
	/// <summary>
	/// Added to the item's y when the marker is placed: an item at y 3 gets its marker at y 1.5.
	/// </summary>
	public float                priceMarkerYOffset = -1.5f;
	public bool		            disablePriceMarker;
	[HideInInspector]
	public float overheadPromptHeight = 1.75f;

	// overhead prompt
	OverheadPrompt overHeadPrompt;
	/// <summary>
	/// The getter takes a prompt from the pool on first read and reuses it after that. The setter
	/// only reacts to null, hiding and dropping the prompt, and ignores any other value.
	/// </summary>
	public OverheadPrompt CurrentOverheadPrompt
	{
		get
		{
			// assign if first time
			return overHeadPrompt ?? (overHeadPrompt = PoolManager.GetPoolItem<OverheadPrompt>());
		}
		set
		{
			if(value == null && overHeadPrompt != null)
			{
				overHeadPrompt.HidePrompt(string.Empty);
				overHeadPrompt = null;
			}
			// or do nothing
		}
	}

	// delegates
	public delegate void BalanceCheckEvent(Player p, StoreItem storeItem);
	public static BalanceCheckEvent globalBalanceCheckEventHandlers;
	public delegate void BuyEventHandler(Player p, StoreItem storeItem);
	public BuyEventHandler buyEventHandlers;
	public static BuyEventHandler globalBuyEventHandlers;
	/// <summary>
	/// Every handler shares the same ref int, so each sees the value left by the one before, and
	/// Buy withdraws whatever remains.
	/// </summary>
	public delegate void GlobalPreBuyEvent(Player p, StoreItem storeItem, ref int finalCost);
	public static GlobalPreBuyEvent globalPreBuyEventHandlers;

	/// <summary>
	/// Requires children named ItemIcon, ItemSprite, ItemLight, ItemInteractTrigger and Canvas,
	/// with ItemName under Canvas. If one is missing, Find returns null and the GetComponent call
	/// throws. The alpha and intensity values read here become ShowSelf's fade targets.
	/// </summary>
	public virtual void Awake()
	{
		// grab component references
		anim = GetComponent<Animator>();
		itemSpriteRenderer = transform.Find("ItemIcon").GetComponent<SpriteRenderer>();
		itemSpriteAlpha = itemSpriteRenderer.color.a;
		itemBGSpriteRenderer = transform.Find("ItemSprite").GetComponent<SpriteRenderer>();
		itemBGAlpha = itemBGSpriteRenderer.color.a;
		itemLight = transform.Find("ItemLight").GetComponent<Light>();
		itemLightIntensity = itemLight.intensity;
		canvasTrans = transform.Find("Canvas");
		itemText = canvasTrans.Find("ItemName").GetComponent<Text>();
		TextManager.SetUITextByScale(itemText);

		// promptTrigger
		promptTrigger = transform.Find("ItemInteractTrigger").GetComponent<Collider2D>(); 

		// for only showing self and sprite when available
		visible = true;
		ToggleItemName(false);

		// get price marker prefab
		priceMarkerPrefab = ChaosBundle.Get("Assets/Prefabs/Environment/Store/PriceMarker.prefab");

		// optionals
		if(canvasTrans.Find("TopText") != null)
		{
			topText = canvasTrans.Find("TopText").GetComponent<Text>();
			TextManager.SetUITextByScale(topText);
		}
	}

	/// <summary>
	/// Does nothing before Start has created the marker or after Buy has marked it "x", so a sold
	/// item keeps showing as sold.
	/// </summary>
	public void UpdatePrice(string forceTopText = null)
	{
		if(priceMarker == null || priceMarker.GetText() == "x")
			return;

		if((topText != null) && (forceTopText != null))
			topText.text = forceTopText;

		priceMarker.SetText(Cost.ToString());
	}

	public virtual void Start()
	{
		Vector2 markPos = transform.position;
		markPos.y += priceMarkerYOffset;
		// The marker is parented to the item's parent, so it is not a child of this object and
		// HideSelf's collider and graphic loops don't reach it.
		priceMarker = Globals.ChaosInst<PriceMarker>(priceMarkerPrefab, transform.parent, (Vector3)markPos);
		priceMarker.SetText(Cost.ToString());
		priceMarker.PlatinumMarker = usePlatinumCost;

		// hide it, can turn on later
		if(disablePriceMarker)
		{
			priceMarker.gameObject.SetActive(false);
		}
	}

	public int Cost
	{
		get
		{
			// Floors rather than rounds: a CurrentValue of 49.9 costs 49.
			return Mathf.FloorToInt(costStat.CurrentValue); 
		}
	}

	/// <summary>
	/// Starts a fade only when the requested state differs, so the call Update makes every frame
	/// does nothing while the state holds.
	/// </summary>
	void ToggleVisibility(bool status = true)
	{
		if(visible == status)
			return;
		visible = !visible;

		if(visible)
			StartCoroutine(ShowSelf());
		else
			StartCoroutine(HideSelf());
	}

	/// <summary>
	/// Each frame raises both sprite alphas by deltaTime and the light by twice that, until each
	/// reaches the value recorded in Awake. The loop ends early if visibility flips back.
	/// </summary>
	IEnumerator ShowSelf()
	{
		foreach(Collider2D col in GetComponentsInChildren<Collider2D>())
			col.enabled = true;
		foreach(Graphic graphic in GetComponentsInChildren<Graphic>())
			graphic.CrossFadeAlpha(1, 1, false);

		bool transitionComplete = false;

		while(visible && !transitionComplete)
		{
			transitionComplete = true;
			// At one alpha unit per second, a recorded alpha of 0.8 is reached from 0 in about 0.8
			// seconds, and the else branch then sets it exactly.
			if(itemSpriteRenderer.color.a < itemSpriteAlpha)
			{
				tempColor = itemSpriteRenderer.color;
				tempColor.a += Time.deltaTime;
				itemSpriteRenderer.color = tempColor;
				transitionComplete = false;
			}
			else
			{
				tempColor = itemSpriteRenderer.color;
				tempColor.a = itemSpriteAlpha;
				itemSpriteRenderer.color = tempColor;
			}

			if(itemBGSpriteRenderer.color.a < itemBGAlpha)
			{
				tempColor = itemBGSpriteRenderer.color;
				tempColor.a += Time.deltaTime;
				itemBGSpriteRenderer.color = tempColor;
				transitionComplete = false;
			}
			else
			{
				tempColor = itemBGSpriteRenderer.color;
				tempColor.a = itemBGAlpha;
				itemBGSpriteRenderer.color = tempColor;
			}

			if(itemLight.intensity < itemLightIntensity)
			{
				itemLight.intensity += Time.deltaTime * 2;
				transitionComplete = false;
			}
			else
			{
				itemLight.intensity = itemLightIntensity;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Shoppers and the prompt are dropped first, and then every child collider is disabled, the
	/// interact trigger included, so no one can shop while the item fades out.
	/// </summary>
	IEnumerator HideSelf()
	{
		shoppers.Clear();
		CurrentOverheadPrompt = null;
		foreach(Collider2D col in GetComponentsInChildren<Collider2D>())
			col.enabled = false;
		foreach(Graphic graphic in GetComponentsInChildren<Graphic>())
			graphic.CrossFadeAlpha(0, 1, false);

		bool transitionComplete = false;

		while(!visible && !transitionComplete)
		{
			transitionComplete = true;
			if(itemSpriteRenderer.color.a > 0)
			{
				tempColor = itemSpriteRenderer.color;
				tempColor.a -= Time.deltaTime;
				itemSpriteRenderer.color = tempColor;
				transitionComplete = false;
			}
			if(itemBGSpriteRenderer.color.a > 0)
			{
				tempColor = itemBGSpriteRenderer.color;
				tempColor.a -= Time.deltaTime;
				itemBGSpriteRenderer.color = tempColor;
				transitionComplete = false;
			}

			if(itemLight.intensity > 0)
			{
				itemLight.intensity -= Time.deltaTime * 2;
				transitionComplete = false;
			}
			yield return null;
		}
	}

	public virtual void Update()
	{
		// mind those enemies nearby
		ToggleVisibility(Entity.GetAllTargetsInRange(GameController.enemies, transform.position, disableRange).Count == 0);

		if(shoppers.Count == 0)
			return;

		// Removals are collected and applied after the loop, because removing from a List inside a
		// foreach over it throws.
		List<Player> shoppersToRemove = new List<Player>();
		foreach(Player shopper in shoppers)
		{
			if(shopper == null)
			{
				shoppersToRemove.Add(shopper);
				continue;
			}
			if(shopper.inputDevice.GetButtonDown("Interact"))
			{
				if(shopper.fsm.currentStateName.Contains("Idle") || shopper.fsm.currentStateName.Contains("Run"))
				{
					shopper.fsm.QueueChangeState(shopper.fsm.defaultStateName, false);
					Buy(shopper);
					// After one purchase the loop ends, so later shoppers are not polled or
					// range-checked until the next frame.
					break;
				}
			}

			// Squared distance avoids a square root: a value above 10 means the player's hurt box
			// is more than about 3.16 units away.
			if(Vector2.SqrMagnitude(shopper.hurtBoxTransform.position - transform.position) > 10)
				shoppersToRemove.Add(shopper);
		}

		foreach(Player shopperRemove in shoppersToRemove)
			RemoveShopper(shopperRemove);
	}

	/// <summary>
	/// Returns false without charging when the wallet holds less than Cost. Otherwise it charges
	/// the possibly adjusted cost, marks the item sold and returns true.
	/// </summary>
	public virtual bool Buy(Player givenPlayer)
	{
		AnnounceBalanceCheckEvent(givenPlayer, this);

		// not enough loot
		if(Player.goldWallet.balance < Cost)
		{
			SoundManager.PlayAudio("MenuError");
			if(parentNpc != null)
				parentNpc.PlayEmote(EmoteType.No);
			return false;
		}

		// process custom pre buy mods
		int finalCost = Cost;
		// The funds check above used the unadjusted Cost. A handler that lowers finalCost to 0
		// makes the trade free and skips the buy sound and the spent stat.
		AnnouncePreBuyEvent(givenPlayer, this, ref finalCost);

		// only play audio if the trade cost loot
		Player.goldWallet.Withdraw(finalCost);
		if(finalCost > 0)
		{
			SoundManager.PlayAudio("MenuBuy");
			HandleGoldEndStat(givenPlayer);
		}

		CurrentOverheadPrompt = null;
		priceMarker.SetText("x");
		AnnounceBuyEvent(givenPlayer, this);

		if(parentNpc != null)
			parentNpc.PlayDefaultEmote();

		return true;
	}

	public void AnnounceBalanceCheckEvent(Player player, StoreItem storeItem)
	{
		if(globalBalanceCheckEventHandlers != null)
			globalBalanceCheckEventHandlers(player, storeItem);
	}
	public void AnnouncePreBuyEvent(Player player, StoreItem storeItem, ref int finalCost)
	{
		if(globalPreBuyEventHandlers != null)
			globalPreBuyEventHandlers(player, storeItem, ref finalCost);
	}
	public void AnnounceBuyEvent(Player player, StoreItem storeItem)
	{
		if(buyEventHandlers != null)
			buyEventHandlers(player, storeItem);
		if(globalBuyEventHandlers != null)
			globalBuyEventHandlers(player, storeItem);
	}

	public virtual void HandleGoldEndStat(Player givenPlayer = null)
	{
		// for ending stat
		if(givenPlayer != null)
			givenPlayer.stats.ModifyValue(PlayerEndStats.Stat.Spent, Cost);
	}

	/// <summary>
	/// Removing a player who is not in the list changes nothing. The prompt is released only when
	/// the last shopper leaves, but the item name is hidden on every call.
	/// </summary>
	public void RemoveShopper(Player shopper)
	{
		shoppers.Remove(shopper);
		if(shoppers.Count == 0)
			CurrentOverheadPrompt = null;
		ToggleItemName(false);
	}

	public void ToggleItemName(bool status = true)
	{
		itemText.enabled = status;
	}

	public void SetCanvasStatus(bool status)
	{
		if(canvasTrans != null)
			canvasTrans.gameObject.SetActive(status);
	}

	public void SetPriceMarkerStatus(bool status)
	{
		if(priceMarker != null)
			priceMarker.gameObject.SetActive(!status);
	}

	public void SetPromptTriggerStatus(bool status)
	{
		if(promptTrigger != null)
			promptTrigger.gameObject.SetActive(status);
	}

	public void SetLightStatus(bool status)
	{
		if(itemLight != null)
			itemLight.gameObject.SetActive(status);
	}

	public void SetAllowedPlayerID(int givenID)
	{
		allowedShopperID = givenID;
	}

	#region Trigger2D Functions
	/// <summary>
	/// Runs every physics step while a collider overlaps the trigger, so the prompt setup below
	/// repeats each step and follows whichever player triggered last.
	/// </summary>
	private void OnTriggerStay2D(Collider2D col)
	{
		if(Entity.GetAllTargetsInRange(GameController.enemies, transform.position, disableRange).Count > 0)
		{
			OnTriggerExit2D(col);
			return;
		}

		if(col.gameObject.name == "AllyFloorContact" && col.gameObject.tag == "Player")
		{
			triggeringPlayer = col.transform.parent.gameObject.GetComponent<Player>();
			if(!PlayerIsValid(triggeringPlayer))
				return;

			// player is in vicinity but is now dead
			if(triggeringPlayer.fsm.currentStateName.Contains("Dead"))
			{
				RemoveShopper(triggeringPlayer);
				return;
			}

			// A player is added only once, and the Level flags are ORed, so a store that has been
			// found stays found.
			if(!shoppers.Contains(triggeringPlayer))
			{
				shoppers.Add(triggeringPlayer);
				// A shopper at a stand has found its room, whose portal the exit then opens.
				Room room = GetComponentInParent<Room>();
				if(room != null)
				{
					Level.itemStoreFound |= room.type == RoomType.ItemStore;
					Level.skillStoreFound |= room.type == RoomType.SkillStore;
					Level.miscRoomFound |= room.type == RoomType.Misc;
				}
			}

			CurrentOverheadPrompt.Initialize(transform, triggeringPlayer.inputDevice.inputScheme, overheadPromptHeight, 0f);

			CurrentOverheadPrompt.DisplayPrompt("Interact", false, false);
			ToggleItemName();
		}
	}

	private void OnTriggerExit2D(Collider2D col)
	{
		if(col.gameObject.name == "AllyFloorContact" && col.gameObject.tag == "Player")
		{
			triggeringPlayer = col.transform.parent.gameObject.GetComponent<Player>();
			if(!PlayerIsValid(triggeringPlayer))
				return;

			RemoveShopper(triggeringPlayer);
		}
	}

	/// <summary>
	/// With allowedShopperID 1, player 1 passes and player 0 is rejected; with -1, any non-null
	/// player passes.
	/// </summary>
	private bool PlayerIsValid(Player givenPlayer)
	{
		return givenPlayer != null &&
			(allowedShopperID < 0 || givenPlayer.playerID == allowedShopperID);
	}
	#endregion
}
