/*
 * Creates a beam from this object to a fixed point or a tracked transform, which deals damage in
 * pulses. Start aims the attack box and starts an interval stopwatch. On each FixedUpdate, the box
 * is enabled while an interval runs. On each ready tick the box is disabled and re-aimed at the
 * moving target, and the tick emits a pooled trail and plays audio. When the stopwatch finishes,
 * the object destroys itself; StopAttack can stop the stopwatch early.
 */
using UnityEngine;

public class LightningStream : MonoBehaviour {
	
	private static GameObject prefab;
	public static GameObject Prefab{get{return (prefab)??(prefab=ChaosBundle.Get("Assets/Prefabs/AreaEffects/LightningStream.prefab"));}}
	
	public LightningStreamType streamType;
	
	[HideInInspector]
	public Transform targetTrans;
	[HideInInspector]
	public Vector2 targetLocation;
	[HideInInspector]
	public Attack attack;
	
	private BoxCollider2D attackCollider;
	private Vector2 attackVector;
	private float attackDistance;
	
	public float attackWidth = 0.75f;
	[HideInInspector]
	public int hitCount = 5;
	[HideInInspector]
	public float hitInterval = 0.1f;
	public bool flipStartEndPos;
	
	private int hitStopwatchID;
	
	public bool playAudio = true;
	public bool emitParticles = true;
	public bool useEndEmitter;
	
	void Awake () {
		// Awake caches the child AttackBox and its box collider, which SetAttackBoxVars resizes.
		attack = transform.Find("AttackBox").GetComponent<Attack>();
		attackCollider = attack.GetComponent<BoxCollider2D>();
	}
	
	void Start () {
		// A tracked transform takes priority over a preset targetLocation.
		if(targetTrans!=null) targetLocation = targetTrans.position;
		SetAttackBoxVars(targetLocation);
		// The stopwatch runs hitCount+1 intervals of hitInterval; with the defaults that is 6
		// intervals of 0.1 s.
		hitStopwatchID = ChaosStopwatch.Begin(0, true, hitInterval, hitCount+1);
	}
	
	void FixedUpdate () {
		switch(ChaosStopwatch.CheckInterval(hitStopwatchID, true)){
		case StopwatchState.Running:
			attackCollider.enabled = true;
			break;
			
		case StopwatchState.Ready:
			// Turning the box off on ready ticks and back on while running makes each interval a
			// separate pulse.
			attackCollider.enabled = false;
			
			if(targetTrans!=null) {
				targetLocation = targetTrans.position;
				SetAttackBoxVars(targetLocation);
			}
			if(emitParticles) {
				// flipStartEndPos swaps which end of the trail is the source.
				if(flipStartEndPos) GetEmitter(streamType).Emit(transform.position,targetLocation,-1,useEndEmitter:useEndEmitter);
				else GetEmitter(streamType).Emit(targetLocation,transform.position,-1,useEndEmitter:useEndEmitter);
			}
			
			if(playAudio) SoundManager.PlayAudioWithDistance("BoltRailBasic", transform.position);
			break;
			
		case StopwatchState.Done:
			Destroy(gameObject);
			break;
		}
	}
	
	/// <summary>
	/// Maps the stream type to a pool name; Default and any unlisted value use LightningLine.
	/// </summary>
	private SectionedTrailEmitter GetEmitter(LightningStreamType streamType = LightningStreamType.Default) {
		switch(streamType){
		case LightningStreamType.SectionedTrail: return PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningSectionedTrail");
		case LightningStreamType.CompactSectionedTrail: return PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningCompactTrail");
		default: return PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningLine");
		}
	}
	
	public void StopAttack() {
		hitCount = 0;
		ChaosStopwatch.Stop(hitStopwatchID);
	}
	
	private void SetAttackBoxVars (Vector2 givenLocation) {
		// The box extends along local Y from this object's origin to the target. For a target 4
		// units away, size is (0.75, 4) and offset is (0, 2).
		attackVector = givenLocation - (Vector2)transform.position;
		attackDistance = attackVector.magnitude;
		attackVector.Normalize();
		
		transform.localEulerAngles = Globals.GetRotationVector(attackVector);
		// Knockback pushes along the beam direction.
		attack.knockbackOverwriteVector = attackVector;
		
		attackCollider.size = new Vector2(attackWidth, attackDistance);
		attackCollider.offset = new Vector2(0, attackDistance*0.5f);
	}
}
public enum LightningStreamType{Default,CompactSectionedTrail,SectionedTrail}
