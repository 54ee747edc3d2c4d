/*
 * Coil projectile that grabs dynamic entities on contact and carries them with it. Each one is
 * held at a fixed offset from the projectile. When boomerangReturning turns on, it halts for
 * delayStopwatchTime before moving again, and it then swaps to a larger collider and tip sprite.
 * On reset it clears its grabs, invokes resetEventHandler and spawns a burst.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;
using System.Collections.Generic;

public class MortalCoilProjectile : Projectile
{
	private static GameObject prefab;
	public Sprite[] tipSprites;
	private bool spriteChanged;
	private bool targetHit;
	private Entity targetEntity;
	[HideInInspector] public ChaosQuickStopwatch delayStopwatch;
	public float delayStopwatchTime = 0.125f;
	private bool delayStarted;
	public bool delayCompleted;
	public MortalCoilProjectile.ResetEventHandler resetEventHandler;
	
		private int hitCount;
		private Vector2 currentPosition;
		
/// <summary>
/// Kept parallel to hitPositionList: index i of each list belongs to the same grabbed entity.
/// </summary>
private List<Entity> hitTargetsList = new List<Entity>();
		private List<Vector2> hitPositionList = new List<Vector2>();
		
public static GameObject Prefab {
		get {
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/MortalCoilProjectile.prefab"));
		}
	}

	public override void Awake()
	{
		base.Awake();
		targetEntity = null;
		targetHit = false;
	}
	public override void Start()
	{
		// Set before base.Start so lifetime covers the return pause plus 1.25 seconds, e.g. 0.125
		// gives 1.375.
		lifeTime = delayStopwatchTime + 1.25f;
		base.Start();

		attackBox.entityCollisionEventHandlers += OnTargetHit;
		delayStopwatch = new ChaosQuickStopwatch(delayStopwatchTime);
		if (parentObject != null)
			SoundManager.PlayAudioWithDistance("MortalCoil", parentObject.transform.position, null, 24f, -1f, 1f);
	}
	public override void Update()
	{
		if (boomerangReturning) {
			// On the first returning frame the stopwatch starts and velocity updates stop, and
			// base Update is skipped until the stopwatch has stopped running.
			if (!delayCompleted) {
				if (!delayStarted) {
					delayStarted = true;
					delayStopwatch.IsRunning = true;
					updateVelocity = false;
					rigidbody2D.velocity = Vector2.zero;
				}
				if (!delayStopwatch.IsRunning) {
					delayCompleted = true;
					updateVelocity = true;
				}
				return;
			}

			// The collider and sprite change runs once, after the pause and after 80 percent of
			// the stopwatch time has passed.
			if (!spriteChanged && delayStopwatch.TimePercentage > 0.8f) {
				((CircleCollider2D)attackBox.collider).radius = 0.8125f;
				projectileSpriteRenderer.sprite = tipSprites[1];
				spriteChanged = true;
			}
		}
		base.Update();
		
		hitCount = hitTargetsList.Count;
		currentPosition = transform.position;
		
		for (int i = 0; i < hitCount; i++) {
			if (hitTargetsList[i] == null) continue;
			
			// Each held entity is moved to the projectile position plus its saved offset, so it
			// travels with the coil.
			hitTargetsList[i].rigidbody2D.MovePosition(currentPosition + hitPositionList[i]);
		}
	}
	public override void ResetProjectile()
	{
		base.ResetProjectile();
		if (resetEventHandler != null) resetEventHandler();
		hitTargetsList.Clear();
		hitPositionList.Clear();
		ChaosBurst.Spawn(transform.position, 5);
		SoundManager.PlayAudioWithDistance("EnemyDead", transform.position, null, 24f, -1f, Random.Range(1.1f, 1.2f));
	}

	private void OnTargetHit(Entity hitEntity)
	{
		// Destructibles, entities without a dynamic rigidbody and entities that ignore grabs are
		// never held.
		if (hitEntity == null || hitEntity is Destructible || hitEntity.rigidbody2D == null || hitEntity.rigidbody2D.bodyType != RigidbodyType2D.Dynamic || hitEntity.health.ignoreGrab)
			return;
		
		if (!hitTargetsList.Contains(hitEntity)) {
			hitTargetsList.Add(hitEntity);
			// The offset is half the sum of the move vector and the unit direction to the entity;
			// e.g. moveVector (1,0) with the entity straight above gives (0.5, 0.5).
			hitPositionList.Add(0.5f * ((Vector3)moveVector + (hitEntity.transform.position - transform.position).normalized));
		}
	}

	public delegate void ResetEventHandler();
}
