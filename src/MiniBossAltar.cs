/*
 * Drives an altar with a row of skull sprites and lights that can be lit or dimmed one by one,
 * then plays a timed break sequence. Awake caches each skull's renderer and light and subscribes
 * to level generation, where all skulls are relit and the altar becomes the static current altar.
 * Break starts a coroutine that replays the lit skulls one at a time, starts the Break animation
 * and emits debris. The rock emitter from that sequence is kept so BreakEndEffect can stop it when
 * it hides the altar and plays the final burst.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MiniBossAltar : MonoBehaviour
{
    /// <summary>
    /// Index 0 is shown with the skull's light on and index 1 with it off, so at least two sprites
    /// are needed.
    /// </summary>
    public Sprite[]         skullSprites;
	private SpriteRenderer[] skullRenderers;
	private Light[]			 skullLights;
    private bool[]           skullEnabledArray;
	public Animator         anim;
    public  bool            breakAnimStarted;
	private RockDebrisEmitter rockEmitter;
	/// <summary>
	/// Overwritten on every level generation by whichever altar handled the event, so with several
	/// altars the last handler wins.
	/// </summary>
	public static  MiniBossAltar         currentMiniBossAltar = null;
	       static  GameObject            _skullPrefab;
			  /// <summary>
			  /// Loaded from the bundle on first access and cached in the static field for later
			  /// calls.
			  /// </summary>
			  public  static  GameObject              SkullPrefab
    {
        get
        {
            if (_skullPrefab == null)
            {
				_skullPrefab = ChaosBundle.Get("Assets/Prefabs/Environment/MiniBoss/MiniBossAltarSkull.prefab");
            }

            return _skullPrefab;
        }
    }

    private void Awake()
    {
        anim = GetComponent<Animator>();
		Transform skulls = transform.Find("Skulls");
		// All three arrays use EnemyCounterBar.maxSkulls, so the hierarchy needs children Skull0
		// up to Skull(maxSkulls-1) under Skulls, each with Sprite and Light children.
		skullRenderers = new SpriteRenderer[EnemyCounterBar.maxSkulls];
		skullLights = new Light[EnemyCounterBar.maxSkulls];
		skullEnabledArray = new bool[EnemyCounterBar.maxSkulls];
		for(int i = 0; i < EnemyCounterBar.maxSkulls; ++ i)
		{
			Transform skull = skulls.Find("Skull" + i);
			skullRenderers[i] = skull.Find("Sprite").GetComponent<SpriteRenderer>();
            skullLights[i] = skull.Find("Light").GetComponent<Light>();
            skullEnabledArray[i] = true;
		}
		// The handler sits on a static event, so OnDestroy removes it; otherwise the event would
		// keep calling into a destroyed altar.
		LevelGenerator.levelGeneratedEventHandlers 	+= OnLevelGenerated;
    }

    /// <summary>
    /// Lighting takes priority: enableAll or a true entry lights the skull, otherwise disableAll or
    /// a false entry dims it. With no array and neither flag the call does nothing, and a given
    /// array is read at every index up to maxSkulls.
    /// </summary>
    public void SetSkullStates(bool[] skullStates = null, bool enableAll = false,
                               bool disableAll = false)
    {
        if (skullStates == null && enableAll == false && disableAll == false)
        {
            return;
        }

        for (int i = 0; i < EnemyCounterBar.maxSkulls; ++i)
        {
            if (enableAll || (skullStates != null && skullStates[i]))
            {
                skullRenderers[i].sprite = skullSprites[0];
                skullLights[i].enabled = true;
                skullEnabledArray[i] = true;
            }
			else if(disableAll || skullStates[i] == false)
            {
                skullRenderers[i].sprite = skullSprites[1];
                skullLights[i].enabled = false;
                skullEnabledArray[i] = false;
			}
		}
    }
    
    private void Reset()
    {
        SetSkullStates(null, true);
    }

    IEnumerator FlashSkulls()
    {
        SoundManager.PlayAudioWithDistance("EarthExplosion", transform.position);

        // Every skull is dimmed first, whatever its state, so the relighting below plays as a
        // sequence.
        for (int i = 0; i < skullEnabledArray.Length; i ++)
        {
            skullRenderers[i].sprite = skullSprites[1];
            skullLights[i].enabled = false;
        }
        yield return new WaitForSeconds(0.5f);

        for (int i = 0; i < skullEnabledArray.Length; ++i)
        {
            // Only skulls still marked enabled are relit, each with a slam and shake. With three
            // enabled skulls the Break animation starts 0.5 + 3 × 0.2 + 0.1 = 1.2 seconds after
            // Break.
            if (skullEnabledArray[i])
            {
                skullRenderers[i].sprite = skullSprites[0];
                skullLights[i].enabled = true;
                SoundManager.PlayAudioWithDistance("StandardSlam", transform.position);
                CameraController.ShakeCamera(0.3f);
                yield return new WaitForSeconds(0.2f);
            }
        }

        yield return new WaitForSeconds(0.1f);

        anim.Play("Break", -1, 0);
        breakAnimStarted = true;

        // Kept in a field so BreakEndEffect can stop this emitter.
        rockEmitter = PoolManager.GetPoolItem<RockDebrisEmitter>();
        rockEmitter.PlaySingle(RockDebrisType.Dark, 60,
                               transform.position + Vector3.up, RockDebrisEmitter.FloorExplosionOverride);

        DustEmitter dustEmitter = PoolManager.GetPoolItem<DustEmitter>();
        dustEmitter.EmitDirBurst(8, 0f, 0f, 4f,emitPosition: transform.position);
        dustEmitter.EmitDirBurst(4, 0f, 0f, 3f,emitPosition: transform.position - Vector3.right);
        dustEmitter.EmitDirBurst(4, 0f, 0f, 3f,emitPosition: transform.position + Vector3.right);
        dustEmitter = PoolManager.GetPoolItem<DustEmitter>();
        dustEmitter.EmitCircle(40, 0.01f, emitPosition: transform.position);

        PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(2,
            transform.position + Vector3.up * 1.5f);
        SoundManager.PlayAudioWithDistance("ChaosLightningCrackle", transform.position);

        yield return new WaitForSeconds(0.15f);

        PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(4, 
            transform.position + Vector3.up * 1.5f);
        SoundManager.PlayAudioWithDistance("ChaosLightningCrackle", transform.position);
    }

    public void Break()
    {
        StartCoroutine(FlashSkulls());
    }

    public void BreakEndEffect()
    {
	    gameObject.SetActive(false);
		if (rockEmitter != null)
		{
			rockEmitter.Stop();
		}

        PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(5, 
           transform.position + Vector3.up * 1.5f, ParticleEffectOverrides.RadiusOne);


        SoundManager.PlayAudioWithDistance("ChaosLightningCrackle", transform.position);

        // Emit debris.
        PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(RockDebrisType.Dark, 24,
            position: transform.position + Vector3.up * .25f, overrides: RockDebrisEmitter.FloorExplosionOverrideR2);

        PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(RockDebrisType.Dark, 10,
            position: transform.position + Vector3.up * 2f, overrides: RockDebrisEmitter.CircleExplosionOverride);

        PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(RockDebrisType.Dark, 7,
            position: transform.position + Vector3.up * 3.5f, overrides: RockDebrisEmitter.CircleExplosionOverride);

        PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(
            RockDebrisType.Dark, 10, 
            position: transform.position + Vector3.up * 4.0f, overrides: RockDebrisEmitter.CircleExplosionOverride);

        ParticleEffect teleArinsEmitEffect = PoolManager.GetPoolItem<ParticleEffect>("CursedAuraBurstEffect");
        teleArinsEmitEffect.Emit(10, transform.position + (Vector3.up * 2),
            ParticleEffectOverrides.StartColorBlackAlpha0p25);
        DustEmitter dustEmiter = PoolManager.GetPoolItem<DustEmitter>();
        dustEmiter.EmitCircle(80, 0.5f, emitPosition: transform.position);
    }

	private void OnLevelGenerated ()
	{
		Reset();
		// Set after Reset, so the altar is registered with all skulls lit.
		currentMiniBossAltar = this;
	}

	private void OnDestroy ()
	{
		LevelGenerator.levelGeneratedEventHandlers 	-= OnLevelGenerated;
	}
}
