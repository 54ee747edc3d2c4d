/*
 * Holds an angle offset vector field for the slicing barrage state.
 */
using UnityEngine;
using Chaos;

public partial class Player : Entity {
    public partial class UseSlicingBarrage : MeleeAttackState {
        #region Private Variables
        private Vector3 angleOffsetVector;
        #endregion
    }
}
