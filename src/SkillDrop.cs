/*
 * Shows a skill card on the floor and gives that skill to a player. Awake caches the child
 * renderers, colliders and light and works out the fade rates, then either activates at once or
 * clears the skill fields. Activate sets the icon, the card frame and the compass indicator, and
 * starts a short timer that keeps the pickup collider off. Update turns that collider on when the
 * timer ends, fades the light and icon near the end of the lifetime, and turns on the floor
 * collider once movement has finished. Touching the card either shows an Interact prompt or grants
 * the skill straight away.
 */
using UnityEngine;
using System;

public class SkillDrop
	: PickupItem
{
	#region Constructors

	public SkillDrop()
		: base()
	{
	}

	#endregion

	#region Fields

	public string skillID;
	public bool startActivated;
	private int enableStopwatchID;

	private SpriteRenderer skillIcon;
	private CircleCollider2D floorCollider;
	public SpriteRenderer standardSR;
	public SpriteRenderer empoweredSR;
	public SpriteRenderer sigSR;
	public bool isSignature;
	public bool isEmpowered;
	private Light itemLight;
	private float itemLightInitIntensity;
	private float lightFadeoutIncrement;
	private Color spriteColor;
	private float spriteInitAlpha;
	private float spriteAlphaFadeoutIncrement;
	private CompassIndicatorTrigger compassTrigger;

	// Determines interaction
	[HideInInspector] public bool lockedSkillSelected;

	// New Skill Indicator
	private GameObject newSkillIndicator;

	// Settable Fields //////////////////////////////////////////////////////////////
	private float spawnEnableTime = 0.25f; // How long until the pickup collider is enabled
	private bool noPickUpMode = true;
	private float fadeoutStartVal = 0.75f;
	#endregion

	public override void Awake(){
		base.Awake();
		overheadPromptHeight = 2.5f;
		autoPickupDelay = 0.3f;

		// Assign objects
		skillIcon = transform.Find("ItemIcon").GetComponent<SpriteRenderer>();
		floorCollider = transform.Find("ItemFloorCollider").GetComponent<CircleCollider2D>();
		floorCollider.enabled = false;
		newSkillIndicator = transform.Find("Canvas/TopText").gameObject;
		
		// Turns the fraction into seconds of remaining lifetime: with a lifeTime of 20, fading
		// starts once 15 seconds are left.
		fadeoutStartVal *= lifeTime;

		itemLight = transform.Find("ItemLight").GetComponent<Light>();
		itemLightInitIntensity = itemLight.intensity;
		// The light drops at half the rate that would empty it over the fade window: an intensity
		// of 4 and a window of 15 give about 0.13 per second, so it reaches about 2 by the end.
		lightFadeoutIncrement = itemLightInitIntensity / fadeoutStartVal * 0.5f;

		spriteColor = skillIcon.color;
		spriteInitAlpha = spriteColor.a;
		// The alpha rate would empty the icon over the whole window, but Update never lets it go
		// below 0.2.
		spriteAlphaFadeoutIncrement = spriteInitAlpha / fadeoutStartVal;

		// A drop with a skill already set and startActivated true shows up at once without the
		// activation sound; any other drop has its skill fields cleared by Reset.
		if(startActivated && skillID != string.Empty){
			Activate(false);

		}else{
			Reset();
		}
	}

	public override void Activate(bool disableActivationSFX = false){
		base.Activate(disableActivationSFX);

		skillIcon.sprite = IconManager.GetSkillIcon(skillID);

		// Pickup controls
		enableStopwatchID = ChaosStopwatch.Begin(spawnEnableTime);
		// The drop cannot be taken until Update sees the enable stopwatch finish, which also
		// clears noPickUpMode.
		pickupCollider.enabled = false;
		noPickUpMode = true;	// Cannot be picked up until spawn enabled

		// Reset sprite values
		itemLight.intensity = itemLightInitIntensity * (isEmpowered ? 2f : 1f);
		spriteColor.a = spriteInitAlpha;
		skillIcon.color = spriteColor;

		// Show new option indicator
		newSkillIndicator.SetActive(lockedSkillSelected);

		// Determine sign to use
		sigSR.enabled = false;
		empoweredSR.enabled = false;
		standardSR.enabled = false;
		// Only one frame shows, in this order of priority: signature, then empowered, then
		// standard.
		if (isSignature){
			sigSR.enabled = true;
		}
		else if(isEmpowered) {
			empoweredSR.enabled = true;
		}
		else {
			standardSR.enabled = true;
		}

		// Set and activate compass
		if (compassTrigger == null){
			// The compass trigger is created only once and reused on later activations; only its
			// icon is refreshed each time.
			compassTrigger = CompassIndicatorTrigger.Spawn(Compass.CompassIndicatorType.Arcana,
				transform.position, transform);
		}
		compassTrigger.iconOverride = skillIcon.sprite;
		compassTrigger.Activate(false);
	}

	/// <summary>
	/// The locked flag is cleared so a reused drop does not show the new-skill indicator unless it
	/// is set again before the next Activate.
	/// </summary>
	public override void Disable(){
		// Reset values
		lockedSkillSelected = false;

		base.Disable();
	}

	public override void Update(){
		base.Update();

		// Enable pickup collider
		if(!pickupCollider.enabled && ChaosStopwatch.Check(enableStopwatchID)){
			pickupCollider.enabled = true;	
			noPickUpMode = false;	// Can now be picked up
		}

		// Fade out
		if(useLifeTime && LifeTimeRemaining < fadeoutStartVal){
			itemLight.intensity -= lightFadeoutIncrement * Time.deltaTime;
			spriteColor.a -= spriteAlphaFadeoutIncrement * Time.deltaTime;
			// The 0.2 floor keeps the icon faintly visible, while the light has no such floor.
			spriteColor.a = Mathf.Max(spriteColor.a, 0.2f);
			skillIcon.color = spriteColor;
		}

		if(finishedMoving && !floorCollider.enabled){
			floorCollider.enabled = true;
		}
	}

	private void OnTriggerStay2D(Collider2D col){
		if(col.gameObject.tag == "Player" && !noPickUpMode){
			// The Player component sits on the parent of the tagged collider, so a tagged collider
			// without a Player parent is ignored.
			Player foundPlayer = col.transform.parent.GetComponent<Player>();
			if(foundPlayer == null) return;

			if(requireInteract){
				CurrentOverheadPrompt.Initialize(transform, foundPlayer.inputDevice.inputScheme,
					overheadPromptHeight, 0f);
				CurrentOverheadPrompt.DisplayPrompt("Interact", false);

				// OnTriggerStay2D runs on every physics step while the bodies overlap, so the
				// check keeps the player from being added again and again.
				if(!players.Contains(foundPlayer)) players.Add(foundPlayer);

			}else{
				// Without an interact requirement, the first overlap after the spawn delay grants
				// the skill.
				OnInteract(foundPlayer);
			}
		}
	}

	private void OnTriggerExit2D(Collider2D col){
		BaseOnTriggerExit2D(col);
	}

	public override void OnInteract(Player player){
		if(player == null) return;

		player.PickUpSkill(skillID, isSignature, isEmpowered);
		// Disable also clears lockedSkillSelected, so a drop that has been picked up keeps no
		// locked state.
		Disable();
	}

	public override void Reset(){
		base.Reset();

		// Reset values
		skillID = string.Empty;
		isSignature = false;
		isEmpowered = false;
		lockedSkillSelected = false;
	}
}
