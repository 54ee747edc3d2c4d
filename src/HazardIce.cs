/*
 * Runs an ice hazard that spawns Blizzard attacks and shows an enemy casting circle at its
 * position. Outside Direct mode, windup draws a dim circle over ccDrawTime, and activation spawns
 * a blizzard and swaps the drawing circle for a full-colour spinning one. In Direct mode,
 * FixedUpdate skips the base update and creates a blizzard whenever the recast stopwatch is not
 * running. Successive blizzards alternate between attack levels 2 and 1.
 */
using UnityEngine;

public class HazardIce : Hazard
{
    public GameObject snowEmitter;
    public GameObject areaSprite;
    public ParticleSystem windupEmitter;
    private Blizzard currentBL;
    private bool altLevel;
    private CastingCircle currentCC;
    public bool useCastingCircle = true;
    private ChaosQuickStopwatch recastStopwatch = new ChaosQuickStopwatch(2f);
    private float duration = 2f;
    private float ccDrawTime = 1f;
    private int maxHitCount = 8;

    public override void Awake()
    {
        base.Awake();
        // Chooses how long the windup circle takes to draw: 1 s for Global, 0.75 s for GlobalAlt
        // and GRapidAlt, windupTime for Local. Any other timer type keeps the field default of 1.
        switch (timerType)
        {
            case TimerType.Global:
                ccDrawTime = 1f;
                break;
            case TimerType.GlobalAlt:
                ccDrawTime = 0.75f;
                break;
            case TimerType.GRapidAlt:
                ccDrawTime = 0.75f;
                break;
            case TimerType.Local:
                ccDrawTime = windupTime;
                break;
        }
        // This runs after the switch, so Trigger activation always uses windupTime, whatever the
        // timer type.
        if (activationType == ActivationType.Trigger)
        {
            ccDrawTime = windupTime;
        }
    }

    public override void OnWindup()
    {
        windupEmitter.Play();
        SetCastingCircleStatus(true);
    }

    public override void OnActivated()
    {
        windupEmitter.Stop();
        CreateBlizzard();
        SetCastingCircleStatus(false);
        // The drawing circle is reset first, and then a spin circle replaces it in currentCC.
        SetCastingCircleStatus(true, true);
    }

    public override void OnDeactivated()
    {
        windupEmitter.Stop();
        SetCastingCircleStatus(false);
    }

    public override void FixedUpdate()
    {
        if (activationType == ActivationType.Direct)
        {
            // Each time the stopwatch is found not running, it is set running and a blizzard is
            // made. The return means base.FixedUpdate is never reached in Direct mode.
            if (!recastStopwatch.IsRunning)
            {
                recastStopwatch.IsRunning = true;
                CreateBlizzard();
            }
            return;
        }
        base.FixedUpdate();
    }

    private void CreateBlizzard()
    {
        // The flag is toggled before use, so the first blizzard gets level 2, the next level 1,
        // and so on.
        altLevel = !altLevel;
        currentBL = Globals.ChaosInst<Blizzard>(Blizzard.Prefab, transform, transform.position);
        currentBL.attackBox.SetAttackInfo(Hazard.hazardSkillCategory, skillID, altLevel ? 2 : 1);
        currentBL.duration = duration;
        currentBL.maxHitCount = maxHitCount;
        currentBL.showCastCircle = false;
    }

    private void SetCastingCircleStatus(bool givenStatus, bool spinMode = false)
    {
        if (useCastingCircle && givenStatus)
        {
            // spinMode picks the full-colour Spin circle with no draw time; otherwise the dim
            // DrawInsideOut circle is drawn over ccDrawTime. A false status only resets the held
            // circle and does not clear currentCC.
            currentCC = CastingCirclePool.Spawn(spinMode ? "Spin" : "DrawInsideOut", transform.position, true, gameObject, true, false, 0f, 4f, 0f, spinMode ? CastingCircle.enemyColor : CastingCircle.enemyColorDim, spinMode ? 0f : ccDrawTime);
            currentCC.autoSpinColor = spinMode ? CastingCircle.enemyColor : CastingCircle.enemyColorDim;
        }
        else if (currentCC != null)
        {
            currentCC.Reset(false);
        }
    }

    public override void Initialize()
    {
        // The visuals are turned on before base.Initialize and off before base.Disable.
        snowEmitter.SetActive(true);
        areaSprite.SetActive(true);
        base.Initialize();
    }

    public override void Disable()
    {
        snowEmitter.SetActive(false);
        areaSprite.SetActive(false);
        base.Disable();
    }
}
