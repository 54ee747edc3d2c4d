/*
 * Implements a teleport dash. OnEnter picks a target up to 6 units along the input, then hides the
 * player and turns off its hurt box, floor contact and fall transition. FixedUpdate moves the
 * rigidbody from start to target as the teleport stopwatch runs. DashFinished plays the arrival
 * effects and turns everything back on. If the target is blocked or has no path, it is pulled back
 * to a wall hit, and the player stays put when that leaves under one unit of travel. The empowered
 * flag is forced on, and SetEmpowered is overridden to do nothing.
 */
using UnityEngine;

public partial class Player
{
    public class ChaosDashState : BaseDashState
    {
        public static new string staticID = "ChaosDash";

        Vector2 startPosition;
        Vector2 endPosition;
        float teleLerpValue;
        float teleportRange = 6;

        /// <summary>
        /// Length of the move in seconds. Its TimePercentage is used directly as the lerp factor in
        /// FixedUpdate.
        /// </summary>
        ChaosQuickStopwatch teleportStopwatch = new ChaosQuickStopwatch(0.125f);
        public ChaosDashState(FSM fsm, Player parentPlayer)
        : base(staticID, fsm, parentPlayer)
        {
            hasEmpowered = true;
            showEffects = false;
            playSFX = false;
            // Set once here; the empty SetEmpowered override keeps it from being changed later.
            empoweredStat.CurrentValue = true;
        }
        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
            //prevent empowered state
        }

        public override void OnEnter()
        {
            base.OnEnter();
            startPosition = parent.transform.position;
            endPosition = startPosition + inputVector * teleportRange;
            // Falls back to a linecast when the circle check at the target fails or the pathfinder
            // returns no path to it.
            if (!Globals.CheckCircle(endPosition, 0.25f, ChaosCollisions.layerAllWallAndObst)
                || Pathfinder.GetPath(Pathfinder.connectedNodeMap, startPosition, endPosition, ChaosCollisions.layerAllWallAndObst) == null)
            {
                // Stops 0.3 units short of the linecast point, measured back along the input
                // direction.
                endPosition = Globals.GetLinecastVector(startPosition, endPosition, ChaosCollisions.layerAllWallAndObst) - inputVector * 0.3f;
                // A squared distance under 1 means less than one unit of travel. For example, a
                // wall 1.2 units away gives 0.9 units, so the player stays where it is.
                if (Vector2.SqrMagnitude(endPosition - startPosition) < 1)
                {
                    endPosition = startPosition;
                }
            }
            SpawnTeleportEffect(startPosition);
            SoundManager.PlayAudioWithDistance("ChaosBeamStart", startPosition, null, 24f, -1, SoundManager.StandardPitchRange);
            
            teleportStopwatch.IsRunning = true;
            // The player is hidden and intangible for the whole move; DashFinished calls this
            // again with true.
            ToggleColliders(false);
        }

        public override void FixedUpdate()
        {
            if (!finishedDashing)
            {
                teleLerpValue = teleportStopwatch.TimePercentage;
                // At 1 the exact endpoint is set and finishedDashing stops further moves, so the
                // lerp never overshoots.
                if (teleLerpValue >= 1)
                {
                    finishedDashing = true;
                    parent.rigidbody2D.MovePosition(endPosition);
                }
                else
                {
                    parent.rigidbody2D.MovePosition(Vector3.Lerp(startPosition, endPosition, teleLerpValue));
                }

            }
        }

        void SpawnTeleportEffect(Vector2 givenPosition, bool endTP = false)
        {
            // Effects are placed one unit above the given position.
            Vector3 effectPosition = givenPosition + Vector2.up;

            if (!endTP)
            {
                PoolManager.GetPoolItem<AnimEffect>("ChaosPortal").Play(effectPosition, "Depart", 0, Vector2.zero, 1, 1, new Vector3(0, 0, UnityEngine.Random.Range(0, 360f)));
            }
            else
            {
                // On arrival, a player facing up gets the portal raised by odPauseValue.
                PoolManager.GetPoolItem<AnimEffect>("ChaosPortal").Play(effectPosition + (parent.facingDirection == FacingDirection.Up ? Vector3.up * odPauseValue : Vector3.zero), "Spawn");
                ChaosBurst.Spawn(effectPosition, 3);
            }
            SoundManager.PlayAudioWithDistance("Teleport", givenPosition, null, 24f, 0.075f);
        }

        public override void DashFinished()
        {
            base.DashFinished();
            SpawnTeleportEffect(parent.transform.position, true);
            SoundManager.PlayAudioWithDistance("EnemyDead", parent.transform.position, null, 24f, 0.35f, UnityEngine.Random.Range(1.1f, 1.2f));
            ToggleColliders(true);
        }
        /// <summary>
        /// One switch covers the hurt box, floor contact, fall transition and visibility, so
        /// leaving and arriving stay symmetric.
        /// </summary>
        void ToggleColliders(bool status) {
            parent.hurtBoxObj.SetActive(status);
            parent.floorContact.SetActive(status);
            parent.fall.disableFallTransition = !status;

            if (status) { parent.Show(); }
            else { parent.Hide(); }
        }
    }
}
