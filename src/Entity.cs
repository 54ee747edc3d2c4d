using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;

// the most base class of an actor on the battlefield
// this class provides basic utilities and code to support
// state-handling, animation-playing, movement, etc.
public class Entity : MonoBehaviour
{
	// default/starting battlefield location
	[HideInInspector]
	public Vector3 myOrigin;
	// starting sprite rotation
	[HideInInspector]
	public Vector3 originalRotation;
	[HideInInspector]
	public Vector3 originalScale;

	// determines if entity behavior scripts should be disabled or not
	public bool paused;
	public bool isFacingRight = true;
	// needed to handle 4-way facing animation 
	public FacingDirection facingDirection;
	public FacingDirection previousFacingDirection;
	public ElementType element = ElementType.Neutral;

	// fsm containing all possible actor states
	public string currentStateName; // for debugging purposes
	public FSM fsm;

	public bool elementFromTileSet;

	// basic entity components
	[HideInInspector]
	public Rigidbody2D rigidbody2D;
	[HideInInspector]
	public Animator anim;
	[HideInInspector]
	public Movement movement;
	public bool MovementEnabled
	{
		get { return movement != null && movement.moveSpeedStat.CurrentValue > 0; }
	}
	[HideInInspector]
	public Health health;
	[HideInInspector]
	public Fall fall;
	[HideInInspector]
	public Attack attack;
	[HideInInspector]
	public string skillCategory = null; // actor must manage reset of this string

	// for determining where the hit location is
	[HideInInspector]
	public Transform hurtBoxTransform;
	[HideInInspector]
	public Collider2D hurtBoxCollider;

	[HideInInspector]
	public GameObject floorContact;
	[HideInInspector]
	public Collider2D floorCollider;
	[HideInInspector]
	public bool disablePreventFallCollider;
	// only used when an attack knocks an entity back to prevent them from falling ON the hole tile
	[HideInInspector]
	public CircleCollider2D preventFallCollider;

	[HideInInspector]
	public SpriteRenderer spriteRenderer;
	[HideInInspector]
	public SpriteRenderer shadowSprite;

	[HideInInspector]
	public AnimSpeedHandler animSpeedHandler;

	// by default, we only have 1 hurt animation per entity (which will play no matter the hit location)
	// but some entities (such as the Enemy_DanceDemon) can have multiple hurt animations to correspond with the direction 
	// the hit came at;
	// set this to true if that is the case
	[HideInInspector]
	public bool multiAnimHurt;
	[HideInInspector]
	public bool ignorePrevHitStunDuration;
	// for animations that have the head on separate transform,. relative to sprite 
	[HideInInspector]
	public HeadPosition headPosition;

	[HideInInspector]
	public DoTManager dotManager;

	// not all entities will have inventories
	[HideInInspector]
	public Inventory inventory;

	// for when this entity is affected by an environmental tile, we record the location (number)
	// of the last tile, if that changes, call the environmental event
	[HideInInspector]
	public int lastTileRow;
	[HideInInspector]
	public int lastTileCol;

	// to help determine which tile the entity is on
	// used by shooting hazards and other "projectiles" that don't appear in the world by default (in real-time)
	[HideInInspector]
	public static TileGrid worldTileGrid;
	[HideInInspector]
	public static Transform worldTransform;
	[HideInInspector]
	public bool worldInfoInitialized;

	// graphical quality for certain graphical effects; bonuses for high quality
	public int quality;
	// handles AI pathfinding
	[HideInInspector]
	public int lineOfSightLayerMask;
	private Pathfinder.PathObject foundPath;
	private int pathIndex;
	
	// this is here because in some states (such as when the entity is being thrown), the base class needs
	// to have a modifier to adjust its duration (helps prevent whatever is carrying or throwing the entity from
	// just slamming them back down which will look weird and cut a high quality anim early)
	[HideInInspector]
	public float hitStunDurationModifier = 1;
	[HideInInspector]
	public BoolVarStat airborneStat = new BoolVarStat(false);

	// some states are able to get various properties from the entity
	#region Classes
	public class FallState : State<Entity>
	{
		protected float fallDuration;
		protected int fallStopwatchID;
		protected int ia;

		// scale of fall animation
		private Vector3 fallScale = new Vector3(.75f, .75f, 1f);
		// values for lerping the falling anim
		private Vector3 targetRotation;
		private Vector3 originalPos;
		private Vector3 targetPos;
		// if false, then the entity is still ascending/descending along the y-axis
		public bool finishedFalling;
		protected float lerpPercentage;
		protected bool lerpRotation;
		protected bool lerpScale;
		protected bool lerpPosition;
		// once we start falling, wait a little bit before we start descending
		private bool finishedDelay;
		private float fallDelayTime = .1f;

		private string[] ogSortingLayers;
		private SpriteRenderer[] spriteRenderers;
		private bool sortingLayerChanged;
		private float sortingLayerChangePercentage = 0.5f;

		// don't collider with anything during the fall
		private List<Collider2D> alteredColliders;

		public FallState(string stateName, FSM parentFSM, Entity parentEntity) : base(stateName, parentFSM, parentEntity)
		{
			fallDuration = .3f;
			fallDelayTime = .05f;
			lerpRotation = false;
			lerpScale = true;
			lerpPosition = true;
			alteredColliders = new List<Collider2D>();

			spriteRenderers = parent.GetComponentsInChildren<SpriteRenderer>();
			ogSortingLayers = new string[spriteRenderers.Length];
			for (int i = 0; i < spriteRenderers.Length; i++)
				ogSortingLayers[i] = spriteRenderers[i].sortingLayerName;
		}

		public override void OnEnter()
		{
			SoundManager.PlayAudioWithDistance("Fall", parent.transform.position);

			sortingLayerChanged = false;
			finishedFalling = false;
			finishedDelay = false;
			// The descent waits for this short stopwatch before the fall timer starts, so the
			// entity pauses briefly at the edge of the hole.
			ia = ChaosStopwatch.Begin(fallDelayTime, false);

			// localEulerAngles for effect on local scale (effect is transform is a child of something else)
			targetRotation = parent.originalRotation + new Vector3(0, 0, 360);
			originalPos = parent.spriteRenderer.transform.localPosition;
			targetPos = originalPos + (Vector3.down * 3);

			if (parent.movement != null)
				parent.movement.EndMovement();

			// Only colliders that were enabled here are recorded, so OnExit turns back on exactly
			// those and leaves disabled ones alone.
			alteredColliders.Clear();
			// disable all colliders in case of inadvertent hits while moving down
			Collider2D[] cols = parent.gameObject.GetComponentsInChildren<Collider2D>();
			foreach (Collider2D col in cols)
			{
				if (col.enabled)
				{
					col.enabled = false;
					alteredColliders.Add(col);
				}
			}

			// change sorting layers if there are no holes behind this hole (or a maximum of 1)
			int holesInFront = 0;
			int holesBehind = 0;
			// With no tile grid both counts stay 0, which takes the 40% branch below.
			if (worldTileGrid != null)
			{
				// Rows shrink toward the top of the grid, so row - i is a tile behind this hole on
				// screen.
				for (int i = 1; i < 4; i++)
				{
					if (!worldTileGrid.IsValidTile(parent.lastTileRow - i, parent.lastTileCol))
						break;
					if (worldTileGrid[parent.lastTileRow - i, parent.lastTileCol].terrain == Tile.TerrainType.Pit)
						holesBehind++;
					else
						break;
				}
				for (int i = 1; i < 4; i++)
				{
					if (!worldTileGrid.IsValidTile(parent.lastTileRow + i, parent.lastTileCol))
						break;
					if (worldTileGrid[parent.lastTileRow + i, parent.lastTileCol].terrain == Tile.TerrainType.Pit)
						holesInFront++;
					else
						break;
				}
			}
			// The point in the fall at which the sprites move to the SubFloor layer: 40% for a
			// lone hole with at most one pit in front, right away when pits lie only behind, and
			// halfway when pits lie both behind and in front.
			if (holesBehind == 0 && holesInFront <= 1)
				sortingLayerChangePercentage = .4f;
			else if (holesInFront == 0)
				sortingLayerChangePercentage = 0;
			else
				sortingLayerChangePercentage = .5f;

			parent.TogglePreventFallCollider(false);
		}

		public override void Update()
		{
			// wait... wait a bit before we start falling
			if (!finishedDelay)
			{
				if (ChaosStopwatch.Check(ia))
				{
					finishedDelay = true;
					fallStopwatchID = ChaosStopwatch.Begin(fallDuration);
				}
				else // still waiting... don't do anything
					return;
			}

			// finishedFalling is a flag that's used by entities that need to check the fall
			// because it's possible entities will still be enemies, allies, or the player that
			// will need this fall state for any number of reasons
			if (ChaosStopwatch.Check(fallStopwatchID))
			{
				finishedFalling = true;

				// maintain the ending values
				if (lerpScale)
					parent.transform.localScale = Vector3.zero;
				if (lerpRotation)
					parent.transform.eulerAngles = Vector3.zero;
				return;
			}

			// transition fall
			lerpPercentage = ChaosStopwatch.GetTimePercentage(fallStopwatchID);

			// change sorting layer to the subfloor to give depth effect during the fall
			if (!sortingLayerChanged && lerpPercentage >= sortingLayerChangePercentage)
			{
				sortingLayerChanged = true;
				for (int i = 0; i < spriteRenderers.Length; i++)
				{
					if (spriteRenderers[i] != null)
						spriteRenderers[i].sortingLayerName = "SubFloor";
				}
			}

			if (lerpScale)
				parent.transform.localScale = Vector3.Lerp(parent.originalScale, fallScale, lerpPercentage);
			if (lerpRotation)
				parent.transform.eulerAngles = Vector3.Lerp(parent.originalRotation, targetRotation, lerpPercentage);
			if (lerpPosition)
				parent.spriteRenderer.transform.localPosition = Vector3.Lerp(originalPos, targetPos, lerpPercentage);
		}

		public override void OnExit()
		{
			// reset changed values
			parent.transform.localScale = parent.originalScale;
			parent.transform.eulerAngles = parent.originalRotation;
			parent.spriteRenderer.transform.localPosition = originalPos;

			// A collider destroyed during the fall is skipped.
			foreach (Collider2D col in alteredColliders)
			{
				if (col != null)
					col.enabled = true;
			}

			for (int i = 0; i < spriteRenderers.Length; i++)
				spriteRenderers[i].sortingLayerName = ogSortingLayers[i];

			// Passing true only turns the pit detector on if the entity is not already over a pit,
			// as TogglePreventFallCollider also checks.
			parent.TogglePreventFallCollider(true);
		}
	}

	public class DeadState : State<Entity>
	{
		protected bool animPlayed;
		protected bool firstFrame;

		public DeadState(string stateName, FSM parentFSM, Entity parentEntity) : base(stateName, parentFSM, parentEntity)
		{
		}

		public override void OnEnter()
		{
			parent.anim.PlayDirectional(name);
			animPlayed = false;
			firstFrame = true;

			if (parent.health != null)
				// apply knockback from current attack
				parent.ApplyKnockback(parent.health.lastAttack);
		}

		public override void Update()
		{
			// to prevent 1 frame deaths
			if (firstFrame)
			{
				firstFrame = false;
				return;
			}

			// Once set, animPlayed stays true; there is no transition out of this state here.
			if (!animPlayed)
				animPlayed = parent.anim.AnimPlayed();
			// remain in dead state
		}
	}

	public class FrozenState : State<Entity>
	{
		public float freezeDuration;
		public int freezeStopwatchID;
		public FrozenOverlay frozenOverlay;
		public float durationMultiplier = 1.5f;

		public FrozenState(string stateName, FSM parentFSM, Entity parentEntity) : base(stateName, parentFSM, parentEntity)
		{
		}

		public override void OnEnter()
		{
			// Default freeze of 1 second, scaled by durationMultiplier below: 1 * 1.5 = 1.5
			// seconds unless the last attack gives its own freezeDuration.
			freezeDuration = 1;

			if (parent.anim != null && !parent.health.IgnoreHurtState)
				parent.anim.PlayDirectional("Hurt" + (parent.multiAnimHurt ? parent.facingDirection.ToString() : string.Empty));

			// The solidify sound plays only when the entity enters from another state, not when a
			// freeze refreezes it.
			if (fsm.previousState != this)
				SoundManager.PlayAudioWithDistance("IceSolidify", parent.transform.position);
			frozenOverlay = FrozenOverlayPool.GetFrozenOverlay();
			frozenOverlay.enabled = true;
			frozenOverlay.Freeze(parent.transform);

			// Without a last attack there is no knockback and the default duration is kept.
			if (parent.health.lastAttack != null)
			{
				parent.ApplyKnockback(parent.health.lastAttack);
				freezeDuration = parent.health.lastAttack.freezeDuration;
			}
			freezeStopwatchID = ChaosStopwatch.Begin(freezeDuration * durationMultiplier);

			parent.TogglePreventFallCollider(false);
		}

		public override void Update()
		{
			// timer is up, return to idle
			if (ChaosStopwatch.Check(freezeStopwatchID))
			{
				fsm.ChangeState(fsm.defaultStateName);
				return;
			}
		}

		public override void OnExit()
		{
			// only show breaking ice effect if the next state is not another frozen state for a smoother freeze progression
			frozenOverlay.LetItGo(fsm.nextStateName.Contains("Frozen"));

			parent.TogglePreventFallCollider(true);
		}
	}

	public class HurtState : State<Entity>
	{
		public float prevHitStunDuration;
		public bool exitHurtState;
		// to prevent exiting the state immediately without playing the hurt animation
		public bool firstFrame;
		// for visual representation of the hit stun (currently applied to enemies only)
		protected StunEffect stunEffect;
		public bool useStunRecoveryFX;

		public NumVarStatMod animSpeedMod;

		public bool playHurtAnim = true;

		private AnimationClip hurtAnimClip;
		private string hurtAnimStr;
		// hit stun duration
		private float hurtAnimDuration;
		// reset value
		private float animLength;

		public HurtState(string stateName, FSM parentFSM, Entity parentEntity) : base(stateName, parentFSM, parentEntity)
		{
			// prevHitStunDuration starts at the entity's modifier so the first hit has a baseline
			// to compare against.
			prevHitStunDuration = parent.hitStunDurationModifier;
			// Override mod with value 1, used to force normal anim speed during the hurt
			// animation.
			animSpeedMod = new NumVarStatMod("HurtState", 1, 0, VarStatModType.Override);
		}

		public bool IsStunned
		{
			get { return stunEffect != null; }
		}

		public override void OnEnter()
		{
			if (parent.health != null)
				// apply knockback from current attack
				parent.ApplyKnockback(parent.health.lastAttack);

			if (playHurtAnim)
			{
				// if 2 or more hit reactions occur in sequence
				if (fsm.previousStateName == name && !parent.ignorePrevHitStunDuration)
				{
					// subtract the time used for the previous hurt state
					prevHitStunDuration -= parent.anim.GetAnimTime();
					// however, we don't want to resolve the current hit stun too fast, in which case
					// we just use the current hit's hit stun duration
					if (prevHitStunDuration > parent.hitStunDurationModifier)
						parent.hitStunDurationModifier = prevHitStunDuration;
				}
				// Stored so the next chained hit can subtract from it.
				prevHitStunDuration = parent.hitStunDurationModifier;

				hurtAnimStr = "Hurt" + (parent.multiAnimHurt ? parent.facingDirection.ToString() : string.Empty);

				// The clip length is looked up only once per state and kept in animLength; if no
				// clip is found it stays 0 and the hurt duration below is 0.
				if (animLength == 0 && parent.anim != null)
				{
					// * to be safe, set the hit animation hit stun to the animation length
					// * if the animation is cut early (e.g. because the attack is lethal), then the hit animation will
					//   likely be cut in half, or earlier
					hurtAnimClip = parent.anim.GetAnimClip(hurtAnimStr);
					if (hurtAnimClip != null)
						animLength = hurtAnimClip.length;
				}

				// Stun duration in seconds; for example a 0.8 second clip with modifier 1.5 gives
				// 1.2 seconds.
				hurtAnimDuration = animLength * parent.hitStunDurationModifier;

				// if the current hurt state is replacing the last one, don't play the animation; instead, duration
				// will only be increased
				if (fsm.previousStateName == name && stunEffect != null)
					stunEffect.Readjust(hurtAnimDuration);
				// be sure hit stun duration was actually extended
				else if (parent.hitStunDurationModifier < 10 && hurtAnimDuration >= (10f/16f))
				{
					stunEffect = PoolManager.GetPoolItem<StunEffect>();
					stunEffect.duration = hurtAnimDuration;
					stunEffect.Play(-1, parent.transform, Vector3.up * 2.5f);
				}

				// must be anim speed handler so that the entity resume normal anim speed after the hurt state is over if
				// it was previously adjusted down (like when a player gets hit by an oil slick)
				if (parent.animSpeedHandler != null)
					parent.animSpeedHandler.Modify(animSpeedMod, true);

				parent.anim.PlayDirectional(hurtAnimStr);
			}

			// ignore flag only applies to the instance of a decision to prevent the entity defaulting back to idle expecting hurt
			parent.ignorePrevHitStunDuration = false;

			exitHurtState = false;
			firstFrame = true;

			parent.TogglePreventFallCollider(false);
		}

		public override void Update()
		{
			// to prevent 1 frame hits
			if (firstFrame)
			{
				firstFrame = false;
				return;
			}

			// this bool is applied when the hurt state is waiting out a timer (such as a hurt state caused by a throw)
			exitHurtState = !playHurtAnim || parent.anim.AnimPlayed(parent.hitStunDurationModifier);
			if (exitHurtState)
				ExitTransition();
		}

		public override void OnExit()
		{
			// When hurt re-enters itself the stun effect and anim speed mod are kept for the
			// chained hit.
			if (parent.fsm.nextStateName != name)
			{
				// now the effect is unnecessary (after the hurt anim is over, assuming the anim was played at all)
				if (stunEffect != null)
				{
					// The recovery effect is suppressed when the entity goes on to die or fall.
					stunEffect.Stop(useStunRecoveryFX && !fsm.nextStateName.Contains("Dead") && !fsm.nextStateName.Contains("Fall"));
					stunEffect = null;
				}

				if (parent.animSpeedHandler != null)
					parent.animSpeedHandler.Modify(animSpeedMod, false);
			}

			parent.TogglePreventFallCollider(true);
		}

		/// <summary>
		/// Override to leave hurt for a state other than the default one.
		/// </summary>
		public virtual void ExitTransition()
		{
			// resume at wait state
			fsm.ChangeState(fsm.defaultStateName);
		}
	}
	#endregion
	
	// reused raycasts and results
	private static RaycastHit2D[] losResults = new RaycastHit2D[1];

	public virtual void Awake()
	{
		// This sets a global physics setting, so triggers are hit by queries for every script.
		Physics2D.queriesHitTriggers = true;
		lineOfSightLayerMask = ChaosCollisions.layerAll;
		// remember the initial position and rotation of this entity
		myOrigin = transform.position;
		originalRotation = transform.eulerAngles;
		originalScale = transform.localScale;
		paused = false;
		isFacingRight = true;
		facingDirection = FacingDirection.Down;

		// automatically get certain components
		InitComponents();

		// Removing before adding keeps a single subscription if Awake runs again on this object.
		LevelGenerator.levelGeneratedEventHandlers -= OnLevelGenerated;
		LevelGenerator.levelGeneratedEventHandlers += OnLevelGenerated;
    }

    public virtual void Start()
	{
		if (elementFromTileSet)
			element = Level.element;
	}

	/// <summary>
	/// Forces RecordTilePos to look for the world transform again after a scene load.
	/// </summary>
	private void OnLevelWasLoaded(int level)
	{
		worldInfoInitialized = false;
	}

	/// <summary>
	/// Same reset after a new level is generated.
	/// </summary>
	public void OnLevelGenerated()
	{
		worldInfoInitialized = false;
	}

	public virtual void OnEvade()
	{}

	// by default, gets the components present in the main game object (and not the child game objects)
	public virtual void InitComponents()
	{
		// should be attached to the same object this script is attached to
		rigidbody2D = GetComponent<Rigidbody2D>();
		anim = GetComponent<Animator>();
		if (anim != null)
			animSpeedHandler = new AnimSpeedHandler(anim);
		health = GetComponent<Health>();
		if (health != null)
			health.evadeEventHandlers += OnEvade;
		movement = GetComponent<Movement>();

		// some components will only be present on child objects
		hurtBoxTransform = null;
		floorContact = null;
		
		// The search includes this object itself; if several children match, the last one found
		// wins.
		Transform[] childComponents = GetComponentsInChildren<Transform>();
		foreach (Transform child in childComponents)
		{
			if (child.name.Contains("HurtBox"))
				hurtBoxTransform = child;
			if (child.name.Contains("FloorContact"))
				floorContact = child.gameObject;
			if (child.name == "ShadowSprite")
				shadowSprite = child.GetComponent<SpriteRenderer>();
		}

		// Falls back to the root transform, so hurtBoxTransform is never null after this;
		// hurtBoxCollider is then left unset.
		if (hurtBoxTransform == null)
			// just use the coordinates of the obj itself if it doesn't have a hit box
			hurtBoxTransform = transform;
		else
			hurtBoxCollider = hurtBoxTransform.GetComponent<Collider2D>();
		
		if (floorContact != null)
		{
			floorCollider = floorContact.GetComponent<Collider2D>();
		}
		fall = GetComponent<Fall>();
		attack = GetComponentInChildren<Attack>();
		dotManager = new DoTManager(this);
		inventory = new Inventory(this);

		// for non-player entities, we need a collider to detect pits to ensure all entities can fall in
		// player entities don't need this collider because all players hitboxes can pick up on pits regardless
		// of where the rest of their body is, but entities that have both a floorContact collider and a pitDetector
		// need to be on different layers
		if (preventFallCollider == null && !disablePreventFallCollider)
		{
			GameObject pitDetector = new GameObject("PreventFallCollider");
			pitDetector.layer = LayerMask.NameToLayer("PreventFall");
			pitDetector.transform.SetParent(this.transform);
			pitDetector.transform.localPosition = Vector3.zero;
			preventFallCollider = pitDetector.AddComponent<CircleCollider2D>();
			// A very small radius so only the entity's centre point can touch a pit.
			preventFallCollider.radius = .05f;
		}

		// most animations have only 1 sprite (parent), but some have child sprites for the head, or shadow
		Transform spriteObj = transform.Find("Sprite");
		if (spriteObj != null)
			spriteRenderer = spriteObj.GetComponent<SpriteRenderer>();
		else
			spriteRenderer = transform.GetComponentInChildren<SpriteRenderer>();

		headPosition = GetComponentInChildren<HeadPosition>();
	}

	public virtual void Update()
	{
		if (fsm != null)
		{
			// When an any-state transition handles this frame, the current state's Update is
			// skipped.
			if (!fsm.AnyStateUpdate())
				fsm.currentState.Update();
			currentStateName = fsm.currentState.name;
		}

		// flip the sprite to match the facing direction
		SetXScale();

		// dotManager is created in InitComponents, so a subclass that overrides it without calling
		// the base must create one too.
		dotManager.Update();

		RecordTilePos();
	}

	public virtual void FixedUpdate()
	{}

	public virtual void LateUpdate()
	{
		if (fsm != null)
			// various late update methods are required
			fsm.currentState.LateUpdate();
	}

	public virtual void Flip()
	{
		Vector3 tempScale = transform.localScale;
		tempScale.x *= -1;
		transform.localScale = tempScale;
	}

	public virtual void InitDecorations()
	{}

	/// <summary>
	/// Tracks the tile under the entity and runs terrain effects only when that tile changes.
	/// </summary>
	public void RecordTilePos()
	{
		// only applies to entities in the world 
		if (!worldInfoInitialized && worldTransform == null)
		{
			// when loading from a save file, we use the level container object and the grid stored within, as this data is
			// only initialized AFTER everything has been spawned (this would cause enemies to react as if they were outside 
			// a valid room when loading a save file
			if (Level.levelContainer != null)
			{
				worldTransform = Level.levelContainer.transform;
				worldTileGrid = Level.tileGrid;
			}
			// normally, we grab the room transform to generate the level as the player goes along (new content is spawned
			// and more importantly, the tileGrid is constructed as the player moves along the map)
			else
			{
				GameObject[] rooms = GameObject.FindGameObjectsWithTag("Room");

				// The first active, enabled Room found is used.
				for (int i = 0; i < rooms.Length; i++)
				{
					Room room = rooms[i].GetComponent<Room>();
					if (room == null || !room.gameObject.activeSelf || !room.enabled)
						continue;
					worldTransform = rooms[i].transform;
					worldTileGrid = room.tileGrid;
					break;
				}
			}
			// Set even when nothing was found, so the costly room search is not repeated every
			// frame.
			worldInfoInitialized = true;
		}

		// if not found, don't delay, just set as invalid
		if (worldTransform == null || worldTileGrid == null)
		{
			// -1 marks an unknown tile, which also forces the next valid reading to count as a
			// change.
			lastTileRow = -1;
			lastTileCol = -1;
			return;
		}

		// distance from top of grid
		int nextTileRow = (int)Mathf.Floor(worldTransform.position.y - transform.position.y);
		// world has right side flipped, but tile grid is not, so we need to flip x-axis distance
		int nextTileCol = -(int)Mathf.Floor(worldTransform.position.x - transform.position.x) - 1;

		// Negative last values count as a change, so the first valid tile after -1 always triggers
		// terrain handling.
		if (lastTileRow < 0 || lastTileCol < 0 || nextTileRow != lastTileRow || nextTileCol != lastTileCol)
		{
			lastTileRow = nextTileRow;
			lastTileCol = nextTileCol;

			HandleTerrainInteraction();
		}
	}

	public void HandleTerrainInteraction()
	{
		// sometimes this might not be initialized if the generation/world info is not fully finished
		if (worldTileGrid == null)
			return;
		if (!worldTileGrid.IsValidTile(lastTileRow, lastTileCol))
			return;

		// Terrain effects apply only while the fall component's contact and fall collider are
		// active, so a disabled floor contact means no splash.
		if (fall == null || fall.floorContact == null || fall.fallCol == null || !fall.fallCol.enabled || !fall.floorContact.activeSelf)
			return;

		Tile.TerrainMaterial terrainMaterial = worldTileGrid[lastTileRow, lastTileCol].terrainMaterial;
		// play different sounds and effects depending on the surface the character is walking on
		switch (terrainMaterial)
		{
			case Tile.TerrainMaterial.Water:
				Vector3 vel = Vector3.zero;
				if (rigidbody2D != null)
					vel = rigidbody2D.velocity;
				
				Vector3 dropletPos = transform.position;
				Vector3 dropletVel = vel;

				// Droplets take the rigidbody velocity, or zero when there is no rigidbody.
				WaterSplashPool.Splash(dropletPos, 1, 4, dropletVel);
				break;
		}
	}

	public void SetXScale()
	{
		// set now so we can have entities flip if they need to face ANY direction in the future
		isFacingRight = facingDirection != FacingDirection.Left;

		// either left or right, for now that's all we use on the 2d plane
		if ((isFacingRight == false && transform.localScale.x > 0) || (isFacingRight == true && transform.localScale.x < 0))
			Flip();
	}

	// Sys 1: immunity to hit reaction
	public virtual void Endure(bool ignoreKnockback = false, bool ignoreHurtState = false, bool faceHurtDirection = true)
	{
		// should only be called when actor can use a movement system
		if (health == null)
		{
			return;
		}

		// BUG: this works fine with knockback, but sometimes if the player iframe's in the middle of a multihit attack set to anim,
		//      the hitboxes don't ever come out and the player feels like they were frozen, using either type of sys 1
		health.ignoreKnockbackVarStat.Modify(Health.baseIgnoreMod, ignoreKnockback);
		health.ignoreHurtVarStat.Modify(Health.baseIgnoreMod, ignoreHurtState);
		health.faceHurtDirection = faceHurtDirection;
	}

	// knock back the entity if the necessary components are present (a rigidbody 2d, a given attack, etc.)
	// we send the attack as a parameter just in case there is a possibility of us accidentally calling
	// this method with a null attack
	public virtual bool ApplyKnockback(AttackInfo atkInfo)
	{
		// Players don't have a Rigidbody2d, we don't need to knock them back
		// sometimes enemies or players can have ZERO knockback as an attack;
		if (rigidbody2D == null
		    || rigidbody2D.bodyType != RigidbodyType2D.Dynamic
		    || health == null
		    || health.IgnoreKnockback
		    || atkInfo == null
		    || !atkInfo.canHitStun
		    || atkInfo.knockbackVector == Vector2.zero)
		{
			return false;
		}

		// Velocity is replaced, not added to, so earlier motion is dropped.
		if (!rigidbody2D.isKinematic && rigidbody2D.bodyType != RigidbodyType2D.Static)
			rigidbody2D.velocity = atkInfo.knockbackVector;
		return true;
	}

	// set the public facing direction of a given entity by the direction given in the state name (facingDirection AnimState)
	public void SetDirectionByStateName(string direction)
	{
		// Only the end of the string is checked; a name without one of these endings leaves the
		// facing unchanged.
		if (direction.EndsWith("Up"))
			facingDirection = FacingDirection.Up;
		else if (direction.EndsWith("Right"))
			facingDirection = FacingDirection.Right;
		else if (direction.EndsWith("Down"))
			facingDirection = FacingDirection.Down;
		else if (direction.EndsWith("Left"))
			facingDirection = FacingDirection.Left;
	}

	// turns the entity towards the given position and returns the resulting facing direction
	public FacingDirection FaceTarget(Vector3 targetPosition, int validAxisCount = 4, bool useHurtBox = false)
	{
		// determine the best direction the entity should be facing, the longest valid 
		// distance becomes the direction this entity is facing
		// default to 4-way
		Vector3 startPosition = useHurtBox ? this.hurtBoxTransform.position : this.transform.position;
		Vector2 distVec = targetPosition - startPosition;

		// horizontal facing (always used for 2-way)
		if (Mathf.Abs(distVec.x) > Mathf.Abs(distVec.y) || validAxisCount == 2)
		{
			// A target directly above or below counts as right.
			isFacingRight = targetPosition.x >= startPosition.x;
			facingDirection = isFacingRight ? FacingDirection.Right : FacingDirection.Left;
		}
		// vertical facing
		else
		{
			// these states don't have any special side animations
			isFacingRight = true;
			// Zero vertical distance gives Down.
			facingDirection = distVec.y > 0 ? FacingDirection.Up : FacingDirection.Down;
		}

		return facingDirection;
	}
	
	// assumes 4-way directional animation
	public static Vector2 GetFacingDirectionVector(FacingDirection facingDir)
	{
		switch (facingDir)
		{
			case FacingDirection.Up:   	  return Vector2.up;
			case FacingDirection.Right:   return Vector2.right;
			case FacingDirection.Down:    return Vector2.down;
			case FacingDirection.Left:    return Vector2.left;
			// Any other value gives a zero vector.
			default:					  return Vector2.zero;
		}
	}
	
	// this can be used for long ranged monsters; the target and actor should have line of sight
	// lightweight solution that calculates line-of-sight between 2 valid points assuming they are in range
	// of ea.
	public static bool HasLineOfSight(Vector2 position, Vector2 targetPosition, float maxRange, int layerMask, bool adjustToRange = false)
	{
		// Out of range either fails, or when adjustToRange is set, the target is moved along the
		// same line to exactly maxRange away.
		if (Vector2.Distance(position, targetPosition) > maxRange)
		{
			if (!adjustToRange)
				return false;
			targetPosition = ((targetPosition - position).normalized * maxRange) + position;
		}
			
		int hits = Physics2D.LinecastNonAlloc(position, targetPosition, losResults, layerMask);
		// Any collider on the mask along the line blocks sight, including colliders of the two
		// ends themselves if they are on the mask.
		return hits <= 0;
	}

	private static bool TargetInRange(Vector3 position, Vector3 targetPosition, float range, bool requireLOS = false, int LOSLayerMask = 0)
	{
		return Vector2.Distance(position, targetPosition) <= range
		       && (!requireLOS || HasLineOfSight(position, targetPosition, range, LOSLayerMask, false));
	}

	public static List<GameObject> GetAllTargetsInRange(
		List<GameObject> targetList, Vector3 originatorPosition, float range, bool playerTagOnly = false,
		List<GameObject> excludeList = null, GameObject excludeTarget = null, bool requireLOS = false,
		int LOSLayerMask = 0)
	{
		// build the result list
		List<GameObject> results = new List<GameObject>();

		foreach (GameObject obj in targetList)
		{
			if (obj == null || obj == excludeTarget
			    || (excludeList != null && excludeList.Contains(obj)))
				continue;

            if (TargetInRange(originatorPosition, obj.transform.position, range, requireLOS, LOSLayerMask))
            {
				if (!playerTagOnly || obj.tag == "Player")
					results.Add(obj);
			}
		}

		// In PvP the allies list is also searched, unless it was the list given.
		if (GameController.pvpOn && targetList != GameController.allies)
		{
			// need to set as a variable
			targetList = GameController.allies;
			foreach (GameObject obj in targetList)
			{
				if (obj == null || obj == excludeTarget
				                || (excludeList != null && excludeList.Contains(obj)))
					continue;

				if (TargetInRange(originatorPosition, obj.transform.position, range, requireLOS, LOSLayerMask))
				{
					if (!playerTagOnly || obj.tag == "Player")
						results.Add(obj);
				}
			}
		}

		return results;
	}
	
	// if enemy list and ally list are the same (pvp) then this will calculate the closest target in
	// both lsits at the same time (likely wrong/undesired behavior)
	public static TargetInfo GetClosestTarget(
		List<GameObject> targetList, Vector3 originatorPosition, float range, bool playerTagOnly = false,
		List<GameObject> excludeList = null, GameObject excludeTarget = null, bool requireLOS = false,
		int LOSLayerMask = 0)
	{
		// Targets 9999 or more away can never be chosen, whatever the range.
		float shortestDistance = 9999;
		float curDistance = 0;
		GameObject closestObj = null;

		foreach (GameObject obj in targetList)
		{
			if (obj == null || obj == excludeTarget
			    || (excludeList != null && excludeList.Contains(obj)))
				continue;

			curDistance = Vector2.Distance(obj.transform.position, originatorPosition);

			// Strictly less than, so of two targets at the same distance the first one found is
			// kept.
			if (curDistance < shortestDistance && curDistance <= range)
			{
				if (!requireLOS || HasLineOfSight(originatorPosition, obj.transform.position, range, LOSLayerMask, false))
				{
					if (!playerTagOnly || obj.tag == "Player")
					{
						shortestDistance = curDistance;
						closestObj = obj;
					}

				}
			}
		}

		if (GameController.pvpOn && targetList != GameController.allies)
		{
			// need to set as a variable
			targetList = GameController.allies;
			foreach (GameObject obj in targetList)
			{
				if (obj == null || obj == excludeTarget
				                || (excludeList != null && excludeList.Contains(obj)))
					continue;

				curDistance = Vector2.Distance(obj.transform.position, originatorPosition);

				if (curDistance < shortestDistance && curDistance <= range)
				{
					if (!requireLOS || HasLineOfSight(originatorPosition, obj.transform.position, range, LOSLayerMask, false))
					{
						if (!playerTagOnly || obj.tag == "Player")
						{
							shortestDistance = curDistance;
							closestObj = obj;
						}
					}
				}
			}
		}

		// The returned distance is the real distance to the chosen target.
		return closestObj == null ? null : GetTargetInfoFromObject(closestObj, shortestDistance);
	}

	public static TargetInfo GetTargetInfoFromObject(GameObject givenObj, float givenDist = 0)
	{
		// some objects are children of themselves, just get the component from there
		Entity ent = givenObj.GetComponent<Entity>();
		if (ent == null && givenObj.transform.parent != null)
			ent = givenObj.transform.parent.GetComponent<Entity>();

		TargetInfo newTarget = new TargetInfo(
			givenDist,
			givenObj.transform.position,
			givenObj.transform.position,
			ent, givenObj.transform, givenObj.transform, givenObj);

		// Without an Entity or hurt box, the hurt box fields use the object's own transform and
		// position.
		if (ent != null && ent.hurtBoxTransform != null)
		{
			newTarget.hurtBoxTransform = ent.hurtBoxTransform;
			newTarget.hurtBoxPosition = ent.hurtBoxTransform.position;
		}

		return newTarget;
	}

	public void PlayAnimOnFaceDirChange(string animName, Vector3 targetPosition, int validAxisCount = 4, bool appendFacingDirection = true, float animStartTime = 0)
	{
		previousFacingDirection = facingDirection;
		FaceTarget(targetPosition, validAxisCount);
		// The animation restarts only when the facing changes, so calling this each frame does not
		// reset it.
		if (previousFacingDirection != facingDirection)
			anim.PlayDirectional(appendFacingDirection ? animName + facingDirection : animName, -1, animStartTime);
	}

	/// <summary>
	/// Returns -1 with no movement or path, 0 while moving toward the next point, and 1 once the
	/// last point is reached.
	/// </summary>
	public int FindAndTraversePath(Dictionary<Vector2, Node> map, Vector2 start, Vector2 end, float boundRadius = 1, string animationName = "", 
		bool appendFacingDirection = true, int validAxisCount = 2, bool startNew = false)
	{
		if (movement == null)
			return -1;

		// A new path is computed when asked, when none is kept, or when the index has run past the
		// end.
		if (startNew || foundPath == null || pathIndex > foundPath.pathVecList.Count - 1)
		{
			foundPath = Pathfinder.GetPath(map, start, end, lineOfSightLayerMask);
			pathIndex = 0;

			// no path available, continue with previous action,
			if (foundPath == null)
			{
				return -1;
			}
		}

		// animation stuff
		if (animationName != string.Empty)
			PlayAnimOnFaceDirChange(animationName, foundPath.pathVecList[pathIndex], validAxisCount, appendFacingDirection);

		// Only reaching the current point moves the index on; otherwise the same point is aimed at
		// again next call.
		if (movement.MoveToTarget(foundPath.pathVecList[pathIndex], boundRadius, 0, false, true))
		{
			if (pathIndex < foundPath.pathVecList.Count - 1)
			{
				++pathIndex;
				return 0;
			}
			else
			{
				// Clearing the path makes the next call search again.
				foundPath = null;
				// last x,y reached, done
				return 1;
			}
		}
		return 0;
	}

	// uses rigidbody casting (layer collision) instead of tile grid
	public static bool IsPathObstructed(Vector2 origin, Vector2 dir, float dist = 1, int layerMask = -1)
	{
		// -1 means every collision layer.
		if (layerMask == -1)
			layerMask = ChaosCollisions.layerAll;

		RaycastHit2D hit = Physics2D.Raycast(origin, dir, dist, layerMask);
		return hit.collider != null;
	}

	public static Vector2 GetAvailableNearbyLocation(Vector2 origin, bool excludeOrigin = false, bool randomize = true)
	{
		List<Vector2> locations = GetAvailableNearbyLocations(origin, excludeOrigin);
		// Returns Vector2.zero when no spot is free, so a caller cannot tell that apart from a
		// free spot at the origin of the world.
		return locations.Count == 0 
			? Vector2.zero
			: (randomize ? locations[UnityEngine.Random.Range(0, locations.Count)] : locations[0]);
	}

	// used mostly for when the player might be stuck in a wall, get all locations around the player the fit into the given layer mask
	public static List<Vector2> GetAvailableNearbyLocations(Vector2 origin, bool excludeOrigin = false)
	{
		List<Vector2> locations = new List<Vector2>();
		// Each spot is a circle of radius 0.25 at the origin and at each offset in
		// Globals.Vector2DirectionalArray.
		if (!excludeOrigin && Globals.CheckCircle(origin, .25f, ChaosCollisions.layerAll))
			locations.Add(origin);
		foreach (Vector2 dirToCheck in Globals.Vector2DirectionalArray)
		{
			if (Globals.CheckCircle(origin + dirToCheck, .25f, ChaosCollisions.layerAll))
				locations.Add(dirToCheck + origin);
		}
		return locations;
	}

	// prevents entities that can slightly fall, that have not yet fallen, from falling in. for example
	// a pulling attack or knock back may move the entity "onto" the pit but they are still in this intermediary state,
	// when they are doing this, we want to prevent them from falling on occasion that their pit detection collider collides
	// with the pit, so we disable it during this state.
	public void TogglePreventFallCollider(bool status)
	{
		// Turning on is refused while fall.CheckForFall() is true, and with no Fall component the
		// detector is always turned off.
		if (!disablePreventFallCollider && preventFallCollider != null)
			preventFallCollider.enabled = status && fall != null && !fall.CheckForFall();
	}

	public IEnumerator flashInOutline(Color color, Color? color2 = null)
	{
		// The outline flash runs for 0.08 seconds; the + .5 makes alpha start at half and reach
		// full halfway through.
		ChaosQuickStopwatch fadeInTimer = new ChaosQuickStopwatch(.08f);
		fadeInTimer.IsRunning = true;

		while (fadeInTimer.IsRunning)
		{
			// bug: some enemies can be killed while in a slow down animation speed so they will still flash
			//      out slowly even though they are dead
			if (fsm != null && fsm.currentStateName.Contains("Dead"))
			{
				spriteRenderer.material.SetColor("_OutlineColor", Color.clear);
				spriteRenderer.material.SetColor("_OutlineColor2", Color.clear);
				yield break;
			}
			// sometimes they can be a recycled entity that no longer has a valid renderer
			if (spriteRenderer == null)
				break;
			
			spriteRenderer.material.SetColor("_OutlineColor", new Color(1, 1, 1, Mathf.Lerp(0, 1.0f, fadeInTimer.TimePercentage + .5f)));
			spriteRenderer.material.SetColor("_OutlineColor2", new Color(1, 1, 1, Mathf.Lerp(0, .3f, fadeInTimer.TimePercentage + .5f)));
			yield return null;
		}
		
		// The given colors are set when the flash ends; the second color is set only when one is
		// passed.
		if (spriteRenderer != null)
		{
			spriteRenderer.material.SetColor("_OutlineColor", color);
			if (color2.HasValue)
				spriteRenderer.material.SetColor("_OutlineColor2", color2.Value);
		}
    }
}
