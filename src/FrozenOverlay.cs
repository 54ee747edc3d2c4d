/*
 * Ice overlay that stays on a target for lifeTime seconds. Freeze shows the sprite and light,
 * enables the component and starts the life stopwatch. LateUpdate keeps the overlay on the target
 * and calls LetItGo when time is up. LetItGo plays an icicle-break burst and sound unless refreeze
 * is set, then hides and disables everything. Start hides an overlay that has not been frozen yet.
 */
using UnityEngine;

public class FrozenOverlay : MonoBehaviour
{
	int lifeStopwatchID = -1;
	public float lifeTime;

    bool startCalled = false;
    Transform frozenTargetTransform;
	
	Light light;
	SpriteRenderer sprite;
	
	void Awake()
	{
		sprite = GetComponent<SpriteRenderer>();
		light = transform.Find("FrozenLight").GetComponent<Light>();
	}
    void Start()
    {
        startCalled = true;
        if(lifeStopwatchID == -1)
        {
            // An overlay with no freeze running when Start is called is hidden at once.
            LetItGo();
        }
    }

	public void Freeze(Transform targetTransform)
	{
		sprite.enabled = true;
		light.enabled = true;
		enabled = true;
		
		lifeStopwatchID = ChaosStopwatch.Begin(lifeTime);
		
		frozenTargetTransform = targetTransform;
	}
	
	public void LateUpdate()
	{
		if(frozenTargetTransform != null)
		{
			transform.position = frozenTargetTransform.position;
		}
		
		if(ChaosStopwatch.Check(lifeStopwatchID) && lifeStopwatchID != -1)
		{
			LetItGo();
		}
	}
	
	public static ParticleSystemOverride pEffectOverrides = new ParticleSystemOverride()
	{
		startSpeed = 15,
		startLifetime = .33f
	};



	public void LetItGo(bool refreeze = false)
	{
		// Before Start has run, LetItGo returns without hiding anything.
		if(!startCalled) {
			return;
		}
		// The break effect plays only when a freeze was active and still had a target, and never
		// on refreeze.
		if(!refreeze && lifeStopwatchID != -1 && frozenTargetTransform != null)
		{
			Vector3 effectPos = frozenTargetTransform.position + new Vector3(0, 0.5f, 0);
			
			PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(15, effectPos, pEffectOverrides);
			
			SoundManager.PlayAudioWithDistance("IceBreak", effectPos);
		}

		sprite.enabled = false;
		light.enabled = false;
		enabled = false;
		
		lifeStopwatchID = -1;
		
		frozenTargetTransform = null;
	}
}
