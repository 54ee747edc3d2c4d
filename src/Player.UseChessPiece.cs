/*
 * Implements a Geomance skill state that places a row of four pieces in front of the player along
 * the facing direction. On entry the skill stops the player's movement, snaps the aim to the
 * facing direction and finds a spawn centre. On execution it spreads four pieces across that
 * centre, each with its own landing point, side flags, tint and start delay, and plays dust and
 * sound effects. GetChessVars derives each piece's layout from the facing direction and the
 * piece's index.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public partial class Player : Entity
{
    
    #region Geomance

    /// <summary>
    /// Lays down four pieces in a row across the player's facing direction, each moving to its own
    /// landing point after a staggered delay.
    /// </summary>
    public class UseChessPiece : SkillState
    {
        public UseChessPiece(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasEmpowered = true;

            SetAnimTimes(0.1f, 0.2f, 0.3f, 0.8f, 0.9f, 1f);
        }

        public static string staticID = "StalwartDefenders";

        ChessPiece currentCP;
        Vector2 spawnCenter, perpendVec;
        ChessPieceVars[] cpVars = new ChessPieceVars[4];
        /// <summary>
        /// These are landing offsets for pieces 0 to 3 when facing up. Other facings negate or
        /// rotate them in GetChessVars.
        /// </summary>
        Vector2[] moveVectors = new Vector2[] { new Vector2(-1.5f, 3f), new Vector2(-3f, 1.5f), new Vector2(3f, 1.5f), new Vector2(1.5f, 3f) };
        static Color altColor = new Color(0.5f, 0.5f, 0.5f, 1f);

        /// <summary>
        /// This is the start delay per piece index, so the pieces go in the order 1, 3, 0, 2.
        /// </summary>
        float[] delayTimes = new float[] { 0.1875f, 0.0625f, 0.25f, 0.125f};
        const int spawnCount = 4;
        const float movementUnit = 1.5f;

        public override string OnEnterAnimStr
        {
            get
            {
                return parent.GSlamAnimStr;
            }
        }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.movement.EndMovement();

            // The aim is snapped to the facing direction, since GetChessVars works from the four
            // facing cases.
            inputVector = Entity.GetFacingDirectionVector(parent.facingDirection);
            // spawnCenter comes from Globals.GetLinecastVector over the segment from the player to
            // inputVector * movementUnit ahead, tested against walls and obstacles.
            spawnCenter = Globals.GetLinecastVector(parent.transform.position, inputVector * movementUnit + (Vector2)parent.transform.position, ChaosCollisions.layerAllWallAndObst);
            perpendVec = Globals.GetPerpendicular(inputVector) * movementUnit;
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();            

            SpawnChessPieces();

            var dustPUObj = PoolManager.GetPoolItem<DustEmitter>();
            dustPUObj.EmitCircle(100, 0.25f, emitPosition: parent.transform.position);
        }

        public void SpawnChessPieces()
        {
            // Shifts the centre back by 1.5 perpendicular vectors, so pieces at spawnCenter +
            // perpendVec * i sit at -1.5, -0.5, 0.5 and 1.5 perpendicular vectors around the point
            // found in OnEnter. The shift builds on itself, so this relies on OnEnter recomputing
            // spawnCenter before each call.
            spawnCenter -= (perpendVec * movementUnit);

            for (int i = 0; i < spawnCount; i++)
                CreateChessPiece(GetChessVars(parent.facingDirection, i), delayTimes[i]);

            SoundManager.PlayAudioWithDistance("ChessPiece", spawnCenter);
            SoundManager.PlayAudioWithDistance("RockForm", spawnCenter);
        }

        void CreateChessPiece(ChessPieceVars givenVars, float spawnDelay)
        {
            // A piece whose spawn point fails Globals.CheckCircle, with radius 0.125 against every
            // layer, is skipped. The others still spawn.
            if (!Globals.CheckCircle(givenVars.spawnVector, 0.125f, ChaosCollisions.layerAll))
                return;

            currentCP = this.ChaosInst<ChessPiece>(ChessPiece.Prefab, givenVars.spawnVector);
            currentCP.landingPosition = givenVars.endVector;
            currentCP.skillCategory = parent.skillCategory;
            currentCP.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
            currentCP.attack.knockbackOverwriteVector = inputVector;
            currentCP.startRight = givenVars.startRight;
            currentCP.endRight = givenVars.endRight;
            currentCP.spawnDelay = spawnDelay;

            if (givenVars.changeColor)
                currentCP.spriteRenderer.color = altColor;

            currentCP.isEmpowered = IsEmpowered;
        }

        /// <summary>
        /// Builds one piece's spawn point, landing point and side flags from the facing direction
        /// and index. The landing offset is converted to an absolute point at the end.
        /// </summary>
        ChessPieceVars GetChessVars(FacingDirection givenDir, int givenIndex)
        {
            ChessPieceVars cpVar = new ChessPieceVars();
            cpVar.spawnVector = spawnCenter + (perpendVec * givenIndex);
            cpVar.endVector = Vector2.zero;

            switch (givenDir)
            {
                case FacingDirection.Up:
                    cpVar.endVector = moveVectors[givenIndex];
                    // Facing up, pieces 0 and 1 start on the right and end on the left, and pieces
                    // 2 and 3 do the opposite. Facing down mirrors this.
                    cpVar.startRight = givenIndex < 2;
                    cpVar.endRight = !cpVar.startRight;
                    break;
                case FacingDirection.Down:
                    cpVar.endVector = -moveVectors[givenIndex];
                    cpVar.startRight = givenIndex >= 2;
                    cpVar.endRight = !cpVar.startRight;
                    break;
                // Sideways facings rotate the up offsets with GetPerpendicular, the two directions
                // differing by its second argument, and keep both side flags on the facing side.
                case FacingDirection.Left:
                    cpVar.endVector = Globals.GetPerpendicular(moveVectors[givenIndex]);
                    cpVar.startRight = false;
                    cpVar.endRight = false;
                    break;
                case FacingDirection.Right:
                    cpVar.endVector = Globals.GetPerpendicular(moveVectors[givenIndex], false);
                    cpVar.startRight = true;
                    cpVar.endRight =true;
                    break;
            }
            // The first two pieces are tinted grey (altColor), and the other two keep their sprite
            // colour.
            cpVar.changeColor = givenIndex < 2;
            // Example: facing up, piece 0 lands at its spawn point plus (-1.5, 3).
            cpVar.endVector += cpVar.spawnVector;

            return cpVar;
        }

        struct ChessPieceVars
        {
            public Vector2 spawnVector, endVector;
            public bool startRight, endRight, changeColor;
            
        }
    }

    #endregion



}
