using UnityEngine;

/// <summary>
/// Marks the arcana card that flies from the spell book's info page to the player page when a
/// spell is equipped; the book animates it through its Animator.
/// </summary>
public class SpellBookArcana : MonoBehaviour
{
}
