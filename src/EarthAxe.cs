/*
 * A spinning thrown axe. On landing it creates an earth burst from its stored skill data and
 * attackRadius, along with dust, a floor crack and a crater; the large sprite variant gives a
 * bigger crater and a stronger camera shake. ThrowToTargetVector sets the spin direction according
 * to whether the target lies to the right, and adds rotationCount full turns to the end angle.
 * FixedUpdate then lerps the sprite's rotation between those angles across the flight.
 * HandleRotateSprite plays a spin sound whenever the audio stopwatch is not running, and restarts
 * the stopwatch when it does.
 */
using UnityEngine;

public class EarthAxe : ThrownItem
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/ThrownItems/EarthAxe.prefab")); }
    }

    /// <summary>
    /// Euler angles for the axe's two end poses; the throw direction decides which one is the start
    /// and which is the end.
    /// </summary>
    private static Vector3 leftRotation = new Vector3(0, 0, 135), rightRotation = new Vector3(0, 0, 225);
    public Sprite[] spriteVars;
    private bool isLarge;

    [HideInInspector]
    public Vector2 positionOffset;

    private Vector2 currentPosition;
    private string skillCategory = string.Empty;
    private string skillID = string.Empty;
    private int skillLevel;
    public float attackRadius = 2.5f;

    private ChaosQuickStopwatch audioStopwatch = new ChaosQuickStopwatch(1);

    // Fix sprite rotation
    public override void FixedUpdate()
    {
        base.FixedUpdate();
        spriteTrans.transform.localEulerAngles = Vector3.Lerp(startRotation, endRotation, PercentComplete);
    }

    /// <summary>
    /// Index 1 marks the axe as large, which changes its landing effects and lowers the pitch of
    /// its spin sound.
    /// </summary>
    public void SetSprite(int spriteIndex = 0)
    {
        spriteRenderer.sprite = spriteVars[spriteIndex];

        if (spriteIndex == 1)
        {
            isLarge = true;
        }
    }

    private void LateUpdate()
    {
        if (spriteRenderer != null)
        {
            // Above a height of 2 the sprite draws on the UI sorting layer so it appears over
            // actors; lower down it draws on Actor.
            spriteRenderer.sortingLayerName = heightLerpValue > 2f ? "UI" : "Actor";
        }
    }

    public override void OnLanding()
    {
        base.OnLanding();

        // Exit if target point is on a chasm
        currentPosition = transform.position;

        // A landing with a pit within 0.25 units does nothing more.
        if (!Globals.CheckCircle(currentPosition, 0.25f, ChaosCollisions.layerPit))
        {
            return;
        }

        EarthBurst.CreateBurst(currentPosition, skillCategory, skillID, skillLevel, attackRadius);
        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(100, 1, -1, -1, currentPosition);
        PoolManager.GetPoolItem<FloorCrackEffect>().Crack(currentPosition);

        if (isLarge)
        {
            CameraController.ShakeCamera(1f);
            PoolManager.GetPoolItem<ParticleEffect>("FloorCraterLarge").Emit(1, currentPosition);
        }
        else
        {
            CameraController.ShakeCamera(0.5f);
            PoolManager.GetPoolItem<ParticleEffect>("FloorCrater").Emit(1, currentPosition);
        }
    }

    public override void ThrowToTargetVector(Vector2 givenPosition)
    {
        base.ThrowToTargetVector(givenPosition);
        // The interval between spin sounds is the flight time divided by the number of turns plus
        // one. For example, a 1.2 s flight with 2 rotations gives 0.4 s.
        audioStopwatch.SetDelay(calcFlightTime / (rotationCount + 1), false, false);
        // Adding the offset after the base call shifts the landing point that the flight uses.
        targetPosition += positionOffset;
        reverseRotation = givenPosition.x > transform.position.x;

        if (reverseRotation)
        {
            startRotation = leftRotation;
            endRotation = rightRotation;
            // Negating the count makes the added turns run the other way. For example, with 2
            // rotations a throw to the right ends at 225 + 360 * -2 = -495 degrees, and a throw to
            // the left ends at 135 + 720 = 855 degrees.
            rotationCount = -rotationCount;
        }
        else
        {
            startRotation = rightRotation;
            endRotation = leftRotation;
        }

        endRotation.z += 360f * rotationCount;
    }

    public override void HandleRotateSprite()
    {
        base.HandleRotateSprite();

        if (audioStopwatch.IsRunning)
        {
            return;
        }

        audioStopwatch.IsRunning = true;
        SoundManager.PlayAudioWithDistance("StandardSpinSingle", transform.position, null, 24f, -1f, isLarge ? Random.Range(0.7f, 0.75f) : SoundManager.StandardPitchRange);
    }

    public void SetSkillInfo(string givenCategory, string givenID, int givenLevel)
    {
        skillCategory = givenCategory;
        skillID = givenID;
        skillLevel = givenLevel;
    }
}
