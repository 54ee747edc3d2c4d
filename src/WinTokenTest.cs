/*
 * A floating token that plays a scripted sequence the first time the player's floor-contact
 * collider touches it, and then reloads the current level. The sequence runs as the StartAdventure
 * coroutine. Crackle sounds and lightning bursts step the top glass through glassSprites 0 to 2,
 * the bottom glass hides, shards burst out, and the token spins up and flashes. Rounds of light
 * beams follow, then a white fill spreads from the token's screen point and fades to black before
 * the reload. The triggered flag stops the sequence from starting twice.
 */
using Chaos;
using Chaos.AnimatorExtensions;
using UnityEngine;
using System.Collections;

public class WinTokenTest : MonoBehaviour
{
    private Animator anim;
    private ParticleSystemOverride pSysOverride;

    private string ChaosLightningCrackle = "ChaosLightningCrackle";
    private string DisplayGlassShatter = "DisplayGlassShatter";
    private string CrestSpinUp = "CrestSpinUp";
    private string LightBeamWindup = "LightBeamWindup";
    private string LightFillScreen = "LightFillScreen";

    private bool triggered;

    public Transform spriteTrans;
    public SpriteRenderer glassSpriteBot;
    public SpriteRenderer glassSpriteTop;
    /// <summary>
    /// At least three entries are needed, because StartAdventure reads indices 0, 1 and 2.
    /// </summary>
    public Sprite[] glassSprites;

    private void Awake()
    {
        anim = GetComponent<Animator>();

        // Every glass-break emission in the shatter step uses this same override.
        pSysOverride = new ParticleSystemOverride()
        {
            startColor = new Color(0.86f, 0.79f, 0.62f, 0.5f),
            startLifetime = 0.66f,
            radius = 2f
        };
    }

    private void Start()
    {
        anim.Play("Float");
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (triggered)
        {
            return;
        }

        // Both the collider name and the Player tag must match, so the token reacts only to the
        // player's floor contact.
        if (col.name == "AllyFloorContact" && col.CompareTag("Player"))
        {
            triggered = true;
            StartCoroutine(StartAdventure());
        }
    }

    public IEnumerator StartAdventure()
    {
        // Crystal breaks apart
        SoundManager.PlayAudioWithDistance(ChaosLightningCrackle, transform.position);
        PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(1, transform.position);
        glassSpriteTop.sprite = glassSprites[0];
        yield return new WaitForSeconds(0.5f);
        SoundManager.PlayAudioWithDistance(ChaosLightningCrackle, transform.position);
        PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(2, transform.position);
        glassSpriteTop.sprite = glassSprites[1];
        yield return new WaitForSeconds(0.15f);
        SoundManager.PlayAudioWithDistance(ChaosLightningCrackle, transform.position);
        PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(3, transform.position);
        yield return new WaitForSeconds(0.25f);

        // Flash
        anim.Play("Flash", -1, 0f);
        glassSpriteBot.enabled = false;
        yield return new WaitForSeconds(0.25f);

        // Shatter top
        SoundManager.PlayAudioWithDistance(ChaosLightningCrackle, transform.position);
        // The top glass flashes through its material's _FlashAmount value until the next step sets
        // it back to 0.
        glassSpriteTop.material.SetFloat("_FlashAmount", 1);
        PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(2, transform.position);
        PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(3, transform.position + Vector3.up);
        PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(2, transform.position - Vector3.up);
        yield return new WaitForSeconds(0.25f);

        // Hint of glass shatter audio
        SoundManager.PlayAudioWithDistance(DisplayGlassShatter, transform.position);
        glassSpriteTop.material.SetFloat("_FlashAmount", 0);
        glassSpriteTop.sprite = glassSprites[2];

        // Bigger breaks
        PoolManager.GetPoolItem<ParticleEffect>("GlassBreakEffect").Emit(8, transform.position + Vector3.up, pSysOverride);
        PoolManager.GetPoolItem<ParticleEffect>("GlassBreakEffectLarge").Emit(4, spriteTrans.position + Vector3.up, pSysOverride);
        PoolManager.GetPoolItem<ParticleEffect>("GlassBreakEffectLarge").Emit(8, spriteTrans.position, pSysOverride);
        PoolManager.GetPoolItem<ParticleEffect>("GlassBreakEffect").Emit(15, transform.position, pSysOverride);
        SoundManager.PlayAudioWithDistance("Shatter", spriteTrans.position);

        anim.Play("Float", -1, 0f);
        yield return new WaitForSeconds(1f);

        // Lucent Crest spin
        SoundManager.PlayAudioWithDistance(CrestSpinUp, transform.position);
        anim.Play("SpinUp", -1, 0f);
        // Waiting one frame gives the animator time to enter SpinUp before AnimPlayed is checked.
        yield return null;

        while (!anim.AnimPlayed(1f))
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.25f);
        // The token rises two units before the second flash.
        transform.position += Vector3.up * 2;
        anim.Play("Flash", -1, 0f);
        yield return new WaitForSeconds(0.25f);
        yield return new WaitForSeconds(0.2f);

        // Light beams and fill screen
        SoundManager.PlayAudioWithDistance(LightBeamWindup, transform.position);

        // There are three rounds of beams. The first round fires windupAmount beams, which is 3.
        // Later rounds use Random.Range(2, 3), and because the int overload excludes its upper
        // bound, that always returns 2.
        int windupAmount = 3;
        int beamCount = windupAmount;
        bool firstBeam = true;
        float angleOffset = 0;
        while (windupAmount > 0)
        {
            if (!firstBeam)
            {
                beamCount = Random.Range(2, 3);
            }
            else
            {
                firstBeam = false;
            }

            angleOffset = Random.Range(0f, 360f);

            for (int b = 0; b < beamCount; b++)
            {
                AnimEffect beamEffect = PoolManager.GetPoolItem<AnimEffect>("LightBeam");
                // Beams are spaced evenly from a random offset and then each is turned by up to 45
                // degrees either way. For example, an offset of 30 with 3 beams gives base angles
                // of 30, 150 and 270.
                float originalAngle = angleOffset + (360f / beamCount) * b;
                float currentAngle = originalAngle;

                beamEffect.Play(
                    transform.position,
                    string.Empty,
                    Random.Range(0, 0.15f),
                    default(Vector2),
                    Random.Range(0.5f, 1.25f),
                    1f,
                    new Vector3(0, 0, Random.Range(currentAngle - 45, currentAngle + 45)));
            }

            yield return new WaitForSeconds(Random.Range(0.08f, 0.15f));

            windupAmount--;
        }

        yield return new WaitForSeconds(0.15f);
        SoundManager.PlayAudioWithDistance(LightFillScreen, transform.position);
        // The overlay pivot is set to the token's viewport point so the fill spreads from the
        // token; the loop below updates the pivot every frame while the fill plays.
        GameController.overlayEffects.imageTrans.pivot = Camera.main.WorldToViewportPoint(transform.position);
        GameController.overlayEffects.imageTrans.anchoredPosition = Vector3.zero;
        GameController.overlayEffects.anim.Play("HoriWhiteFill", -1, 0f);
        yield return null;
        while (!GameController.overlayEffects.anim.AnimPlayed(1.25f))
        {
            GameController.overlayEffects.imageTrans.pivot = Camera.main.WorldToViewportPoint(transform.position);
            yield return null;
        }

        GameController.overlayEffects.anim.Play("WhiteToBlack", -1, 0f);
        yield return new WaitForSeconds(1f);
        // Reloading the scene that is already loaded restarts the level.
        GameController.LoadLevel(Application.loadedLevelName);

        yield return null;
    }
}
