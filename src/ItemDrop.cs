/*
 * Shows a pooled pickup for the item named by itemID that can't be taken for a short time after
 * activation and fades out near the end of its lifetime. Activate restores the pickup for each
 * reuse, Update ends the delay, fades the visuals and enables the floor collider once movement
 * stops, and trigger contact or OnInteract moves the item into a player's inventory.
 */
using Chaos;
using UnityEngine;

public class ItemDrop : PickupItem
{
	public string itemID;

	private int enableStopwatchID;

	private float spawnEnableTime = 0.4f;

	private bool noPickUpMode = true;

	private SpriteRenderer itemIcon;

	private CircleCollider2D floorCollider;

	private Light itemLight;

	private float itemLightInitIntensity;

	private float fadeoutStartVal = 0.75f;

	private float lightFadeoutIncrement;

	private Color spriteColor;

	private float spriteInitAlpha;

	private float spriteAlphaFadeoutIncrement;

	private CompassIndicatorTrigger compassTrigger;

	public override void Awake()
	{
		base.Awake();
		autoPickupDelay = 0.3f;
		itemIcon = base.transform.Find("ItemIcon").GetComponent<SpriteRenderer>();
		floorCollider = base.transform.Find("ItemFloorCollider").GetComponent<CircleCollider2D>();
		floorCollider.enabled = false;
		// Turns the fraction into a remaining-time threshold: with lifeTime 20, fading begins once
		// LifeTimeRemaining drops below 15.
		fadeoutStartVal *= lifeTime;
		itemLight = base.transform.Find("ItemLight").GetComponent<Light>();
		itemLightInitIntensity = itemLight.intensity;
		// Per-second rate that takes off half the light's intensity over the fade window, while
		// the alpha rate below brings the sprite to zero over the same window.
		lightFadeoutIncrement = itemLightInitIntensity / fadeoutStartVal * 0.5f;
		spriteColor = itemIcon.color;
		spriteInitAlpha = spriteColor.a;
		spriteAlphaFadeoutIncrement = spriteInitAlpha / fadeoutStartVal;
		overheadPromptHeight = 1.25f;
		// A prefab with an itemID set activates at once; otherwise the drop stays reset until
		// ItemSpawner.SpawnItem assigns itemID and activates it.
		if (itemID != string.Empty)
		{
			Activate(false);
		}
		else
		{
			Reset();
		}
	}

	public override void Activate(bool disableActivationSFX = false)
	{
		base.Activate(disableActivationSFX);
		// Pickup stays off for spawnEnableTime (0.4 s) until Update sees this stopwatch finish.
		enableStopwatchID = ChaosStopwatch.Begin(spawnEnableTime);
		pickupCollider.enabled = false;
		noPickUpMode = true;
		// Light and alpha are restored because a previous lifetime's fade may have lowered them on
		// this pooled object.
		itemLight.intensity = itemLightInitIntensity;
		spriteColor.a = spriteInitAlpha;
		itemIcon.color = spriteColor;
		itemIcon.sprite = IconManager.GetItemIcon(itemID);
		if (compassTrigger == null)
		{
			compassTrigger = CompassIndicatorTrigger.Spawn(Compass.CompassIndicatorType.Relic, base.transform.position, base.transform, 8f);
		}
		compassTrigger.iconOverride = itemIcon.sprite;
	}

	public void Start()
	{
		// Unity calls Start once per object, so only the itemID set by then decides the cursed
		// look.
		if (Item.IsCursedItem(itemID))
		{
			CursedAura poolItem = PoolManager.GetPoolItem<CursedAura>("CursedAura");
			Transform parentTransform = base.transform;
			GameObject followedObjectOverwrite = base.gameObject;
			bool autoManageActive = false;
			Vector3? offset = new Vector3(0f, -0.25f, 0f);
			poolItem.Play(parentTransform, followedObjectOverwrite, autoManageActive, true, offset);
			itemLight.enabled = true;
			itemLight.color = new Color32(92, 0, 0, 255);
			itemLight.intensity = 4f;
			itemLight.range = 3f;
			itemLight.transform.position = new Vector3(itemLight.transform.position.x, itemLight.transform.position.y, -0.5f);
		}
	}

	public override void Update()
	{
		base.Update();
		if (!pickupCollider.enabled && ChaosStopwatch.Check(enableStopwatchID))
		{
			pickupCollider.enabled = true;
			noPickUpMode = false;
		}
		if (useLifeTime && LifeTimeRemaining < fadeoutStartVal)
		{
			itemLight.intensity -= lightFadeoutIncrement * Time.deltaTime;
			spriteColor.a -= spriteAlphaFadeoutIncrement * Time.deltaTime;
			itemIcon.color = spriteColor;
		}
		if (finishedMoving && !floorCollider.enabled)
		{
			floorCollider.enabled = true;
		}
	}

	private void OnTriggerStay2D(Collider2D col)
	{
		if (col.gameObject.tag == "Player" && !noPickUpMode)
		{
			// The Player component sits on the collider's parent; a player who already owns the
			// item is ignored.
			Player player = col.transform.parent.GetComponent<Player>();
			if (player == null || player.inventory.ContainsItem(itemID))
			{
				return;
			}
			// In interact mode the player is only prompted and registered; otherwise the drop is
			// disabled only if AddItem accepts the item.
			if (requireInteract)
			{
				CurrentOverheadPrompt.Initialize(base.transform, player.inputDevice.inputScheme, overheadPromptHeight);
				CurrentOverheadPrompt.DisplayPrompt("Interact");
				if (!players.Contains(player))
				{
					players.Add(player);
				}
			}
			else if (player.inventory.AddItem(itemID))
			{
				Disable();
			}
		}
	}

	private void OnTriggerExit2D(Collider2D col)
	{
		BaseOnTriggerExit2D(col);
	}

	public override void OnInteract(Player player)
	{
		if (player != null && player.inventory.AddItem(itemID))
		{
			base.OnInteract(player);
		}
	}
}
