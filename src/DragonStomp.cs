/*
 * Extends the Wave spawner so each activated segment also moves a dragon head to the next spot,
 * plays a chomp clip, mirrors leftward waves and emits crack, dust and debris effects with a
 * camera shake. Start caches each pooled segment's SpriteRotator child and whether the wave heads
 * left. When movement is zeroed by the stop-layer check, the head is hidden and bursts into rock
 * debris once.
 */
using UnityEngine;

public class DragonStomp : Wave
{
	// VARIABLES

	// References
	private static GameObject wavePrefab;

	public static GameObject Prefab 
    {
		get => wavePrefab ?? 
        	(wavePrefab = ChaosBundle.Get ("Assets/Prefabs/AreaEffects/DragonStomp.prefab"));
    }

    // Animations
    private Animator anim;

    // Transforms
    private Transform dragonHeadTrans;
    private Transform[] spriteRotatorTrans;

    // Position tracking
    private Vector2 nextWavePosition;
    private float angleModifier = 0.5f;
    private bool headExploded;

    // Flipping
    private bool isFlipped;
    private Vector3 flipVector;


    // UNITY
    public override void Start()
    {
        base.Start();

        dragonHeadTrans = transform.Find("DragonHead");
        // Seeds the spacing step from the spawn point so the first head position is one spacing
        // along moveVector.
        lastWavePosition = transform.position;

        spriteRotatorTrans = new Transform[wavePoolSize];

        for (int a = 0; a < wavePoolSize; a++)
        {
            spriteRotatorTrans[a] = wavePoolTrans[a].Find("SpriteRotator");
        }

        // Decided once from the starting direction; later changes to moveVector do not alter it.
        isFlipped = moveVector.x < 0;
        anim = GetComponent<Animator>();
    }


    public override void StopWave(bool stop = true)
    {
        if (stop)
        {
            anim.Play("Hidden", -1, 0); 
            ExplodeHead();
        }
    }

    public void ExplodeHead()
    {
        // The flag keeps the debris burst to one, since both StopWave and a blocked advance call
        // this.
        if (headExploded) { return; }

        PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(
            1,
            wavePoolTrans[waveCount].transform.position,
            RockMedDebrisEmitter.SmallCircleExplosionOverride
            );

        PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(
            4,
            wavePoolTrans[waveCount].transform.position,
            RockDebrisEmitter.CircleExplosionOverride
            );

        headExploded = true;
    }

    public override void ActivateWave()
    {
        if (stopSpawning) { return; }

        nextWavePosition = lastWavePosition + (moveVector * calculatedSpacing);
        // If a stop-layer collider lies within 0.125 of the next spot, movement is zeroed.
        // This ends the advance and bursts the head.
        if (!Globals.CheckCircle(nextWavePosition, 0.125f, stopLayerMask))
        {
            moveVector = Vector2.zero;
        }

        base.ActivateWave();

        if (moveVector != Vector2.zero)
        {
            dragonHeadTrans.position = nextWavePosition;
            dragonHeadTrans.localEulerAngles = Globals.GetRotationVector(moveVector);
        
            // Mostly vertical motion uses the upward chomp clip; every other direction uses the
            // side clip.
            switch (Globals.GetPrimaryDirection(moveVector))
            {
                case FacingDirection.Up:
                case FacingDirection.Down:
                    anim.Play("ChompUp", -1, 0); 
                    break;
                default:
                    anim.Play("Chomp", -1, 0);
                    break;
            }
        }
        else
        {
            anim.Play("Hidden", -1, 0); 
            ExplodeHead();
        }
        

        if (isFlipped)
        {
            flipVector = wavePoolTrans[waveCount].localScale;
            // Leftward waves mirror the current segment and the head on x, starting from that
            // segment's own scale.
            flipVector.x *= -1;
            wavePoolTrans[waveCount].localScale = flipVector;
            dragonHeadTrans.localScale = flipVector;
        }

        PoolManager.GetPoolItem<FloorCrackEffect>().Crack(
            wavePoolTrans[waveCount].position,
            0,
            0.75f,
            0.5f
            );

        // Tilts the segment sprite between up and right by how horizontal the motion is: straight
        // right gives t = 0.5 and a 45 degree tilt, while vertical motion stays upright.
        spriteRotatorTrans[waveCount].localEulerAngles = Globals.GetRotationVector(
            Vector2.Lerp(Vector2.up, Vector2.right, Mathf.Abs(moveVector.x) * angleModifier)
            );

        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(
            30,
            scale: 0.75f,
            startSpeed: 5, 
            emitPosition: wavePoolTrans[waveCount].position
            );

        CameraController.ShakeCamera(0.25f);

        PoolManager.GetPoolItem<ParticleEffect>("EarthWaveEffect").Emit(
            particleCount: 1, 
            position: wavePoolTrans[waveCount].position
            ); 
    }
}
