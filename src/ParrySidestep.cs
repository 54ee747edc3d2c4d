/*
 * Turns a hit into a sidestep parry when the player holds input within 45 degrees of the direction
 * opposite the hit's knockback. The player must be idle, sliding, dashing, or running while
 * parryAllowed is set. A parry adds a guard count, gains overdrive equal to half the damage and
 * emits a large hit spark. It then slides the player mostly sideways from the attack, with a
 * camera shake and a short slow-down.
 */
using UnityEngine;

public class ParrySidestep : OnTakeDamageItem
{
    public static string staticID = "ParrySidestep";

    private float maxAngleDiff = 45f;
    private float odGainMultiplier = 0.5f;

    string currentStateName;
    Vector2 inputVector;
    Vector2 guardVector;
    Player.BaseDashState dashState;
    Vector3 hitSparkPos;

    public ParrySidestep()
    {
        ID = staticID;
        category = Item.Category.Defense;
        activateOnEnter = true;
    }

    public override void OnTakeDamageEnter(AttackInfo givenAtkInfo, Entity givenEnt)
    {
        if(!SetParentAsPlayer())
        {
            return;
        }
        inputVector = parentPlayer.GetInputVector(false);

        guardVector = -givenAtkInfo.knockbackVector;
        // Input aimed more than 45 degrees away from the guard direction leaves the hit to land
        // normally.
        if(Vector2.Angle(guardVector,inputVector) > maxAngleDiff)
        {
            return;
        }

        dashState = parentPlayer.fsm.currentState as Player.BaseDashState;
        currentStateName = parentPlayer.fsm.currentStateName;
        // Because && binds tighter than ||, parryAllowed gates only the Run state; Idle,
        // PlayerSlide and any dash state can always parry.
        if(currentStateName == "Idle" || currentStateName == "PlayerSlide" ||
            currentStateName == "Run" && parentPlayer.parryAllowed ||
            dashState != null)
        {
            parentPlayer.health.CurrentGuardCountValue++;
            parentPlayer.OverdriveProgress +=
                givenAtkInfo.damage * odGainMultiplier;

            hitSparkPos = parentPlayer.hurtBoxTransform.position +
                (Vector3)inputVector;
            PoolManager.GetPoolItem<HitSparkEmitter>().
                EmitSingle(HitSparkType.Large,hitSparkPos,hitSparkPos);

            // The slide direction is a random perpendicular plus a quarter of the guard direction,
            // normalized. For guard (1,0) and perpendicular (0,1), the result is (0.25,1)
            // normalized, about (0.24,0.97).
            guardVector = (guardVector * 0.25f +
                Globals.GetPerpendicular(guardVector,Globals.RandBool)).
                normalized;
            parentPlayer.FaceTarget(parentPlayer.transform.position +
                (Vector3)guardVector,4,false);
            parentPlayer.movement.dashVector = guardVector;
            parentPlayer.fsm.ChangeState("PlayerSlide",true);

            CameraController.ShakeCamera(0.125f,false);
            TimeScaleController.SetTimeScaleDelayOverRealTime(0.0825f,
                0.01f,true,true);
        }
    }
}
