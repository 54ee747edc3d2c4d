/*
 * Sets up a two-hit basic earth melee combo. It spawns EarthSpike objects that are not parented to
 * the player and stay after the state exits. The norm and emp fields hold paired final-hit cancel,
 * run and exit thresholds. The constructor starts from the normal set.
 */
using UnityEngine;

public partial class Player
{
    public partial class EarthSpikeBasic : MeleeAttackState
    {
        EarthSpike curEarthSpike;

        SortSpriteLayer spriteSorter;
        FacingDirection curFacingDir;

        //empowered stuff

        float normFinalCancel = 0.75f,
              empFinalCancel = 0.7f,

              normFinalRun = 1.05f,
              empFinalRun = 0.9f,

              normFinalExit = 1.15f,
              empFinalExit = 1;

        public EarthSpikeBasic(FSM parentFSM, Player parentEntity)
        : base(staticID, parentFSM, parentEntity)
        {
            isBasic = true;
            isMeleeSkill = true;
            hasEmpowered = true;

            attackPrefab = EarthSpike.Prefab;
            setParent = false;
            destroyAttackObjectOnExit = false;

            maxComboCount = 2;

            animStartTime = 0.15f;
            animExecTime = 0.2f;

            baseCancelThreshold = 0.7f;
            finalCancelThreshold = normFinalCancel;

            baseRunThreshold = 0.85f;
            finalRunThreshold = normFinalRun;

            baseExitThreshold = 1f;
            finalExitThreshold = normFinalExit;


            attackMoveSpeedMod = new NumVarStatMod(attackMoveModString, 32, 10, VarStatModType.OverrideWithMods);
            // The final hit shares the same modifier object, so both hits override move speed with
            // 32.
            finalAttackMoveSpeedMod = attackMoveSpeedMod;
        }
    }
}
