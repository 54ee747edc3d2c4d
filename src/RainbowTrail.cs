/*
 * Held item that parents one particle emitter to the holder's hurt box and another to its root
 * transform, and for a player also adds a run-speedup mod and plays a confetti burst with two
 * sounds. Deactivate removes the mod and destroys both emitters. The emitter prefab is loaded once
 * and shared by all instances through a static field.
 */
using UnityEngine;
using UnityEngine.Events;

public class RainbowTrail : Item
{
    //data
    static GameObject rainbowPrefab;
    public static string staticID = "RainbowTrail";

    //properties
    static GameObject RainbowPrefab => rainbowPrefab ?? (rainbowPrefab = ChaosBundle.Get ("Assets/Prefabs/PlayerSkills/RainbowTrailEmitter.prefab") );

    //data
    GameObject rbteBody;
    GameObject rbteFloor;
    NumVarStatMod delayMod;

    //init
    public RainbowTrail ()
    {
        ID = staticID;
        category = Category.Misc;
        delayMod = new NumVarStatMod (ID, -0.4f, 10, VarStatModType.Multiplicative, false, false);
    }

    //methods
    public override void Activate ()
    {
        if (parentEntity == null)
        {
            return;
        }

        // Each emitter is created only when missing, so repeated Activate calls don't stack
        // duplicates.
        if (rbteBody == null)
        {
            rbteBody = CreateTrail (parentEntity.hurtBoxTransform);
        }

        if (rbteFloor == null)
        {
            rbteFloor = CreateTrail (parentEntity.transform);
        }

        if (rbteBody != null)
        {
            var emitModule = rbteBody.GetComponent<ParticleSystem> ().emission;
            // Only the body emitter's rate is set, to a constant 15 per second; the floor emitter
            // keeps the prefab's rate.
            emitModule.rate = new ParticleSystem.MinMaxCurve (15);
        }
       
        if (SetParentAsPlayer ())
        {
            parentPlayer.runSpeedupStat.AddMod (delayMod);

            ConfettiEffect confetti = PoolManager.GetPoolItem<ConfettiEffect> ();
            confetti.EmitSingle (75, parentEntity.hurtBoxTransform.position);
            SoundManager.PlayAudio ("PopSnap");
            SoundManager.PlayAudio ("PartyHorn");
        }
    }

    public override void Deactivate ()
    {
        if (parentPlayer != null)
        {
            parentPlayer.runSpeedupStat.RemoveMod (delayMod);
        }

        if (rbteBody != null)
        {
            GameObject.Destroy (rbteBody);
        }

        if (rbteFloor != null)
        {
            GameObject.Destroy (rbteFloor);
        }
    }

    GameObject CreateTrail (Transform givenTrans)
    {
        // A null transform yields null, which the null checks in Activate and Deactivate then
        // skip; otherwise the instance is parented at that transform's position.
        return givenTrans == null ? null : GameObject.Instantiate(RainbowPrefab, givenTrans.position, Quaternion.identity, givenTrans);
    }
}
