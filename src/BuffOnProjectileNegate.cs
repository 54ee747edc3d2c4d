/*
 * Adds overdrive progress to the owning player when a skill of the owner's skill category negates
 * or reflects a projectile, or holds its own in a projectile clash. Activate and Deactivate both
 * go through SetEventHandlers, which subscribes to three global static events. Each handler
 * compares the reported skill category with parentSkillCategory and passes a code to
 * AddSignatureCharge. That method maps the code to one of three gain fields.
 */
using UnityEngine;

public class BuffOnProjectileNegate : Item {

    public BuffOnProjectileNegate(){
        ID =  staticID;

        category = Item.Category.Misc;

    }

    public override void Activate(){

        SetEventHandlers(true);

    }

    public override void Deactivate(){
    
        SetEventHandlers(false);
    
    }

    private void SetEventHandlers(bool givenStatus){

        // Returns before touching any handler when the parent isn't a player, so nothing is
        // subscribed for other owners.
        if (SetParentAsPlayer() == false){return;}


        // Unsubscribing first means a repeated Activate cannot register a second copy of each
        // handler, which would double every gain.
        NegateProjectiles.globalNegateEventHandlers -= OnNegate;
        NegateProjectiles.globalReflectEventHandlers -= OnReflect;
        Projectile.globalProjectileCollisionEvents -= OnCollision;


        if (givenStatus == true){

            NegateProjectiles.globalNegateEventHandlers += OnNegate;
            NegateProjectiles.globalReflectEventHandlers += OnReflect;
            Projectile.globalProjectileCollisionEvents += OnCollision;

        }


    }

    bool IsParentsSkill(string givenCategory){

        return (givenCategory == parentSkillCategory);


    }

    void OnNegate(NegateProjectiles givenNeg, Collider2D givenCol, Projectile givenProj, string negateSkillCategory){


        if (IsParentsSkill(negateSkillCategory) == true){

            // Code 0 selects negateGain (6) in AddSignatureCharge.
            AddSignatureCharge(0);

        }

    }


    public void OnReflect(NegateProjectiles givenNeg, Collider2D givenCol, Projectile givenProj, string negateSkillCategory){

        if (IsParentsSkill(negateSkillCategory) == true){

            AddSignatureCharge(1);

        }
    }

    /// <summary>
    /// Amounts added to OverdriveProgress per event: 15 for a clash, 6 for a negate and 15 for a
    /// reflect.
    /// </summary>
    private int collisionGain = 15;
    private int negateGain = 6;
    private int reflectGain = 15;

    bool currentCheck;
    bool otherCheck;

    public void OnCollision(Projectile proj, Projectile otherProj){

        if (proj == null || otherProj == null){return;}

        currentCheck = IsParentsSkill(proj.attackBox.atkInfo.skillCategory);
        otherCheck = IsParentsSkill(otherProj.attackBox.atkInfo.skillCategory);

        if (currentCheck == true){

            // Charges when this projectile out-damages the other or the two are within 10; for
            // example, 40 against 48 differ by 8, so charge is added even though it lost.
            if (proj.calculatedDamage > otherProj.calculatedDamage || Mathf.Abs(proj.calculatedDamage - otherProj.calculatedDamage) <= 10){

                AddSignatureCharge(2);
                // Returning here makes a clash between two of the owner's own projectiles add
                // charge once, not twice.
                return;

            }

        }

        if (otherCheck == true){

            // Mirror of the check above, for when the owner's projectile is otherProj.
            if (proj.calculatedDamage < otherProj.calculatedDamage || Mathf.Abs(proj.calculatedDamage - otherProj.calculatedDamage) <= 10){

                AddSignatureCharge(2);
                return;

            }

        }

    }

    void AddSignatureCharge(int givenVal){

        if (parentPlayer == null){return;}

        // Any code other than 0, 1 or 2 adds nothing.
        switch (givenVal){

            case 0: 

                parentPlayer.OverdriveProgress += negateGain;

            break;

            case 1: 

                parentPlayer.OverdriveProgress += reflectGain;

            break;

            case 2:

                parentPlayer.OverdriveProgress += collisionGain;

            break;

        }

    }

    public static string staticID = "BuffOnProjectileNegate";
}
