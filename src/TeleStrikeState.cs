/*
 * Per-use state kept by TeleStrikeState: start and end positions, the target entity, object and
 * position, lists of targets in the area and for the ultimate, a history list, a computed strike
 * delay, a finish stopwatch ID, progress flags, attack start and end positions, the current attack
 * and an airborne stat modifier.
 */
using Chaos;
using System.Collections.Generic;
using UnityEngine;
using Chaos.AnimatorExtensions;

public partial class Player : Entity
{
    public partial class TeleStrikeState : SkillState
    {
        private bool playerMarkerStatus;
        private Vector2 startPosition;
        private Vector2 endPosition;
        private GameObject teleStrikePrefab;
        private Entity targetEntity;
        private Vector3 targetPosition;
        private List<GameObject> targetsInArea;
        private List<GameObject> ultTargets;
        private List<TeleStrikeHistoryObjectVars> teleStrikeHistoryList;
        private float calcStrikeDelay;
        /// <summary>
        /// ID of a stopwatch, kept so the state can check it later.
        /// </summary>
        private int finishStopwatchID;
        private bool strikeFinished;
        private bool returnedToStartPosition;
        /// <summary>
        /// Interpolation value kept between updates while the position moves.
        /// </summary>
        private float moveLerpValue;
        private GameObject targetObj;
        private bool attackStarted;
        private Vector2 attackStartPosition;
        private Vector2 attackEndPosition;
        private Attack currentAttack;
        private bool targetHit;
        /// <summary>
        /// A boolean stat modifier kept as a field so the same instance can be reused.
        /// </summary>
        private BoolVarStatMod airborneStatMod;
    }
}
