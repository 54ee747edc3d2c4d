/*
 * A Wave that grabs targetEntity. Each activation draws a floor rift from the previous point to
 * the new one and plays a rock sound on every other activation. Once an activation lands within
 * grabDistance of the target, it spawns a GraspingEarth there and stops. targetEntity has to be
 * set before Start, or the wave stops at once.
 */
using UnityEngine;

public class GraspingEarthWave : Wave
{
    private static GameObject prefab;
	public static GameObject Prefab
	{
		get
		{
			if (prefab == null)
			{
				prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/GraspingEarthWave.prefab");
			}
			return prefab;
		}
	}
    
    [HideInInspector]
    public Entity targetEntity;

    float grabDistance = 1f;
    bool targetHit;
    public bool isEmpowered;
    
    public override void Start()
    {
        base.Start();
     
        if (targetEntity == null)
        {
            StopWave(true);
        }
        else
        {
            targetTrans = targetEntity.transform;
        }
    }

    public override void ActivateWave()
    {
        base.ActivateWave();

        PoolManager.GetPoolItem<SectionedTrailEmitter>("FloorRift").Emit(activationPosition, activationPosition - moveVector, -1, false, -1f, true, -1f, 0f, null, true);
        
        // Only even counts play the sound: counts 2 and 4 do, 3 does not.
        if (waveCount % 2 == 0)
        {
            SoundManager.PlayAudioWithDistance("SummonRock", activationPosition, null, 24f, -1f, SoundManager.StandardPitchRange);
        }

        if (targetTrans != null && Vector2.Distance(activationPosition, targetTrans.position) < grabDistance)
        {
            GrabTarget(targetEntity);
            StopWave(true);
        }
    }

    void GrabTarget(Entity givenEntity)
    {
        // A second call, a null entity or an airborne target does nothing.
        if (targetHit || givenEntity == null || givenEntity.airborneStat.CurrentValue)
        {
            return;
        }
        targetHit = true;
        
        GameObject graspObj = Instantiate(GraspingEarth.Prefab, givenEntity.transform.position + GraspingEarth.SpawnOffset, Quaternion.identity);
        GraspingEarth graspEffect = graspObj.GetComponent<GraspingEarth>();
        
        // The new component's Awake has already fetched its Attack and its Start has not run yet,
        // so these values are in place when it reads them.
        graspEffect.attack.SetAttackInfo(waveSkillCategory, waveSkillID);
        graspEffect.targetEntity = givenEntity;
        graspEffect.isEmpowered = isEmpowered;
        
        SoundManager.PlayAudioWithDistance("BoulderShield", givenEntity.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
    }
}
