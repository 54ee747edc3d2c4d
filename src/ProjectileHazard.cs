/*
 * Fires volleys of projectiles from a fixed point toward a TargetPosition child or, when
 * configured, a collider in its trigger. FireType picks when: on a cooldown from Update, while a
 * named player collider stays in the trigger, or not at all, and ShootProjectile fires on request.
 * ShootProj runs one volley at a time, guarded by attackReady: an optional charge-up with a
 * visible target line, one projectile per interval tick, then a fresh cooldown stopwatch. Every
 * fired projectile is parented under one static container shared by all hazards.
 */
using System.Collections;
using UnityEngine;

public class ProjectileHazard : MonoBehaviour
{
	
	public FireType fireType;
	public enum FireType
	{
		Disable,
		OnTime,
		OnTrigger,
	}
	public string 				prefabPath = "Assets/Prefabs/Projectiles/ArrowHazard.prefab";
	public static Transform 	projectileHazardContainer;
	private GameObject 			projectilePrefab;
	public string 				projectileSkillCategory = "EnemyScaled";
	public string 				projectileSkillID;
	public float 				attackChargeUpTime = 0.25f;
	private int 				chargeUpStopwatchID;
	public float 				attackCooldown = 0.5f;
	/// <summary>
	/// Awake starts the first cooldown with this value, so an OnTime hazard waits this long before
	/// its first volley instead of attackCooldown.
	/// </summary>
	public float 				initAttackCooldown;
	private int 				attackStopwatchID = -1;
	private bool 				attackReady = true;
	public int 					shotCount = 1;
	public float 				shotDelay = 0.1f;
	public float 				spreadModifier;
	private Vector3 			spreadVector;
	private int 				shotDelayStopwatchID = -1;
	/// <summary>
	/// Matched against the colliding object's name; Start switches it to AllyFloorContact when
	/// targetHurtBox is false.
	/// </summary>
	private string 				targetTransName = "AllyHurtBox";
	public bool 				targetHurtBox = true;
	public bool 				targetTriggerCollider;
	public bool 				lockOnToTriggerCollider;
	public bool 				alwaysShowTargetLine;
	public bool 				showTargetLineOnChargeUp;
	private Transform 			targetPosTrans;
	private Vector3 			originalTargetTransPos;
	private LineRenderer 		targetLine;
	private Vector3 			targetPosition;
	private SpriteRenderer 		baseSprite;
	private SpriteRenderer 		downSprite;
	private SpriteRenderer 		rightSprite;
	public float 				targetLineWidth = 1;
	public string 				shootAudioID = string.Empty;
	public string				triggeredAudioID = string.Empty;
	
	// Use this for initialization
    private void Awake()
    {
		targetPosTrans = transform.Find("TargetPosition");
		targetLine = transform.Find("TargetLine").GetComponent<LineRenderer>();
		attackStopwatchID = ChaosStopwatch.Begin(initAttackCooldown, false);

		baseSprite = transform.Find("BaseSprite").GetComponent<SpriteRenderer>();
		downSprite = transform.Find("DownBaseSprite").GetComponent<SpriteRenderer>();
		rightSprite = transform.Find("RightBaseSprite").GetComponent<SpriteRenderer>();
    }
	private void Start () 
	{
		if(projectileHazardContainer == null)
		{
			projectileHazardContainer = new GameObject().transform;
			projectileHazardContainer.gameObject.name = "FiredProjectilesContainer";
		}
		// Widths below 0.0625 are raised to it, so the line is never thinner.
		float newWidth = Mathf.Clamp(targetLineWidth, .0625f, 9999);
		targetLine.SetWidth(newWidth, newWidth);
		targetLine.sortingLayerName = "TargetLineAir";
		targetLine.enabled = alwaysShowTargetLine;
		projectilePrefab 		= ChaosBundle.Get(prefabPath);
		originalTargetTransPos 	= targetPosTrans.position;
		if(!targetHurtBox)
		{
			targetTransName = "AllyFloorContact";
		}
		
		// Set base image.
		baseSprite.enabled = false;
		// Facing comes from the direction toward TargetPosition: Down and Right enable their
		// sprite, Left reuses the right sprite mirrored by negating its x scale, and the switch
		// enables nothing for any other direction.
		Vector3 newVector 	= (targetPosTrans.position - transform.position).normalized;
		FacingDirection facingDirection = Globals.GetPrimaryDirection(newVector);
		switch(facingDirection)
		{
			case FacingDirection.Down:
				downSprite.enabled = true;
			break;
			case FacingDirection.Right:
				rightSprite.enabled = true;
			break;
			case FacingDirection.Left:
				rightSprite.enabled = true;
				rightSprite.transform.localScale = new Vector3(
					-rightSprite.transform.localScale.x, rightSprite.transform.localScale.y,
						rightSprite.transform.localScale.z);
			break;
		}
	}
	
	// Update is called once per frame
	private void Update () 
	{
		// Disable only stops this loop and the trigger path; ShootProjectile still fires.
		if(fireType == FireType.Disable)
		{
			return;
		}
		
		if(targetLine.enabled == false)
		{
			targetLine.enabled = alwaysShowTargetLine;
		}
		
		if (targetLine.enabled)
		{
		    // Point 1 is set as the offset from the line's own transform to the target point.
		    targetLine.SetPosition(1, targetPosTrans.position - targetLine.transform.position);
		}

	    if (fireType == FireType.OnTime && attackReady)
	    {
		    if(ChaosStopwatch.Check(attackStopwatchID))
		    {
				StartCoroutine(ShootProj(targetPosTrans));
		    }
	    }
	}

    private void OnTriggerStay2D(Collider2D col)
    {
        if (fireType == FireType.OnTrigger && attackReady &&
            ChaosStopwatch.Check(attackStopwatchID) &&
            col.gameObject.name == targetTransName)
        {
            // With targetTriggerCollider the volley aims at the collider that entered rather than
            // the fixed target.
            Transform trans = targetTriggerCollider ? col.transform : targetPosTrans;
            StartCoroutine(ShootProj(trans));
            if (triggeredAudioID != string.Empty)
            {
                SoundManager.PlayAudioWithDistance(triggeredAudioID, transform.position);
            }
        }
    }

    public void ShootProjectile(Transform trans = null)
    {
        trans = trans != null ? trans : targetPosTrans;
        StartCoroutine(ShootProj(trans));
    }

	IEnumerator ShootProj (Transform targetTrans)
	{
		if(targetTrans == null)
		{
			yield break;
		}
		// A call while a volley is running returns here, so volleys never overlap.
		if(!attackReady)
		{
			yield break;
		}
		attackReady    			= false;
		chargeUpStopwatchID 	= ChaosStopwatch.Begin(attackChargeUpTime, false);
		// The charge-up wait only happens when showTargetLineOnChargeUp is set; otherwise the loop
		// is skipped and shooting begins at once.
		while(showTargetLineOnChargeUp && !ChaosStopwatch.Check(chargeUpStopwatchID))
		{
			// The target may be destroyed between frames; each such check abandons the volley but
			// still restarts the cooldown and sets attackReady so the hazard can fire again.
			if(targetTrans == null)
			{
				attackStopwatchID = ChaosStopwatch.Begin(attackCooldown, false);
				attackReady = true;
				yield break;
			}
			targetLine.enabled	= true;
			yield return null;
		}
		if(targetTrans == null)
		{
			attackStopwatchID = ChaosStopwatch.Begin(attackCooldown, false);
			attackReady = true;
			yield break;
		}
		targetLine.enabled	= alwaysShowTargetLine;
		// The aim is fixed here for the whole volley unless the hazard locks on to a trigger
		// collider, in which case each shot re-aims.
		targetPosition 			= (targetTrans.position - transform.position).normalized;
		shotDelayStopwatchID 	= ChaosStopwatch.Begin(0, true, shotDelay, shotCount);
        while (!attackReady)
        {
            if (targetTrans == null)
            {
                attackStopwatchID = ChaosStopwatch.Begin(attackCooldown, false);
                attackReady = true;
                yield break;
            }
            // Each Ready result fires one projectile, and Done ends the volley by starting the
            // cooldown that Update and OnTriggerStay2D wait on.
            switch (ChaosStopwatch.CheckInterval(shotDelayStopwatchID))
            {
                case StopwatchState.Ready:
                    if (targetTriggerCollider && lockOnToTriggerCollider)
                    {
                        targetPosition = (targetTrans.position - transform.position).normalized;
                    }
                    InstantiateProjectile(targetPosition);
                    break;

                case StopwatchState.Running:
                    break;

                case StopwatchState.Done:
                    attackStopwatchID = ChaosStopwatch.Begin(attackCooldown, false);
                    attackReady = true;
                    yield break;

                default:
                    yield break;
            }
            yield return null;
        }
    }

    private void InstantiateProjectile(Vector3 attackVector)
    {
        Projectile proj = (GameObject.Instantiate(projectilePrefab, transform.position,
                            Quaternion.identity) as GameObject).GetComponent<Projectile>();
        if (proj == null)
        {
            return;
        }
        proj.transform.SetParent(projectileHazardContainer);

        // Each spread component is random within plus or minus spreadModifier, and the sum is not
        // normalized. For direction (1, 0, 0) and a modifier of 0.2, x lands in [0.8, 1.2] and y
        // in [-0.2, 0.2].
        spreadVector = (spreadModifier > 0) ? new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f) * spreadModifier, 
            UnityEngine.Random.Range(-1.0f, 1.0f) * spreadModifier) : Vector3.zero;

        proj.parentObject = gameObject;
        proj.moveVector = attackVector + spreadVector;
        proj.attackBox.SetAttackInfo(projectileSkillCategory, projectileSkillID, 1, false);
        
        if (shootAudioID != string.Empty)
        {
            SoundManager.PlayAudioWithDistance(shootAudioID, transform.position);
        }
    }
}
