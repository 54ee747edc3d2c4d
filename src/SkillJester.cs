/*
 * Declares an empty MonoBehaviour, SkillJester, with no fields or methods; its region markers
 * enclose nothing, so it adds no behaviour.
 */
using UnityEngine;

public class SkillJester : MonoBehaviour
{
    #region Members
    #region Animation Variables

    #endregion

    #region Pertinent Components

    #endregion

    #region Movement and Pathfinding Variables

    #endregion

    #region Miscellaneous Variables

    #endregion
    #endregion // /Members

    #region Unity Methods
    #endregion // /Unity Specific

    #region Public Methods
    #endregion // /Public Methods

    #region Protected / Private Methods
    #endregion // /Protected/Private Methods
    
}
