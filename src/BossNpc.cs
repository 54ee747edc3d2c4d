using UnityEngine;

/// <summary>
/// Controls boss-specific NPC appearance and manages events.
/// </summary>
public class BossNpc : Npc
{
    /// <summary>
    /// Performs actions upon starting a conversation with this NPC.
    /// </summary>
    public override bool HandleConditionalInteraction()
    {
        // The pose only plays when the conversation is at its first line. Returning false is the
        // reply for every dialog ID.
        if (CurrentDialogIndex == 0)
        {
            switch (myDialogID)
            {
                case "FireBoss-Ending":
                    anim.Play("PointDown");
                    break;
                case "EarthBoss-Ending":
                    anim.Play("FlexDown");
                    break;
                case "IceBoss-Ending":
                    anim.Play("Laugh");
                    break;
                case "FinalBoss-Ending":
                    anim.Play("IdleArmsCrossed");
                    break;
            }
        }
        return false;
    }

    /// <summary>
    /// Performs conditional actions and reverts animation to idle state when 
    /// this conversation has ended.
    /// </summary>
    public override void Exiting()
    {
        // Idle is played before base.Exiting so this NPC always leaves a conversation in its idle
        // pose.
        anim.Play("Idle");
        base.Exiting();
    }

    /// <summary>
    /// Handles actions to take when the Ice boss icicles have shattered.
    /// </summary>
    public void Unfortify()
    {
        // Three bursts stacked upward, with 20, 15 and 12 particles at heights 0, 2 and 3.5,
        // spread the shatter effect over the NPC's height.
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(20, 
            transform.position, IceBoss.unfortifyEffectOverrides);
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(15, 
            transform.position + (Vector3.up * 2f), 
            IceBoss.unfortifyEffectOverrides);
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(12, 
            transform.position + (Vector3.up * 3.5f), 
            IceBoss.unfortifyEffectOverrides);
        SoundManager.PlayAudioWithDistance("Shatter", transform.position, 
            overrideVol: 0.5f);
    }

    /// <summary>
    /// Receives a fortify status given by the NPC's animation.
    /// </summary>
    public void FortifyStatus(int status)
    {}
}
