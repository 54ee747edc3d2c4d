/*
 * When the holder takes real damage, there is a 0.2 chance to apply a mind-control effect with
 * duration 7.0 to the entity passed with the hit. This only happens when that entity is an
 * ordinary enemy, not a Boss or MiniBoss. A hit that triggers the effect also plays a sound and
 * emits 10 heart particles at the entity's hurt box.
 */
using UnityEngine;

public class MindControlOnHurt : OnTakeDamageItem
{
    #region Statics.

    public static string staticID = "MindControlOnHurt";

    #endregion

    private float duration = 7.0f;
    private float charmChance = 0.2f;

    public MindControlOnHurt()
        : base()
    {
        ID = staticID;
        category = Item.Category.Defense;

        activateOnActual = true;
    }

    public override void OnTakeDamageActual(AttackInfo givenAtkInfo, Entity givenEnt)
    {
        // Random.value lies in 0 to 1, so the effect fires only when the roll is at most 0.2. The
        // roll comes first and is made on every hit.
        if (Random.value > charmChance || givenEnt == null || !(givenEnt is Enemy) || givenEnt is Boss || givenEnt is MiniBoss)
            return;

        givenEnt.dotManager.Add(new MindControlCloudDotEffect(givenEnt, duration));
        SoundManager.PlayAudioWithDistance("Charm", givenEnt.hurtBoxTransform.position);

        //Particle.
        PoolManager.GetPoolItem<ParticleEffect>("HeartEffect").Emit(10, givenEnt.hurtBoxTransform.position);
    }
}
