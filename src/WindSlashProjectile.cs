/*
 * A slash projectile whose reset takes two phases: the first call stops it and plays its Break
 * animation. Later calls return early until that animation has played, then the base reset runs.
 */
using Chaos.AnimatorExtensions;
using UnityEngine;

public class WindSlashProjectile : Projectile {

    private static GameObject _prefab;
    private bool movementStopped;

    public static GameObject Prefab
    {
        get
        {
            if (_prefab == null)
            {
                _prefab = ChaosBundle.Get(@"Assets/Prefabs/Projectiles/WindSlash.prefab");
            }
            return _prefab;
        }
    }

    public override void ResetProjectile()
    {
        if(!movementStopped)
        {
            moveVector = Vector3.zero;
            rigidbody2D.velocity = Vector3.zero;
            anim.Play("Break");
            movementStopped = true;
        } 
        else if (!anim.AnimPlayed())
        {
            return;
        }
        else
        {
            // Clearing the flag lets a reused instance start again from the stopping phase.
            movementStopped = false;
            base.ResetProjectile();
        }
    }
}
