/*
 * Keeps a fire aura dealing damage in pulses: each time the 0.5 s timer stops, the attack is
 * enabled for one frame and the timer restarts. Disable stops each assigned particle system and
 * destroys the object one second later.
 */
using UnityEngine;

public class FireAura : MonoBehaviour
{
    #region Static Properties
    private static GameObject prefab;
    #endregion

    #region Static Properties
    public static GameObject Prefab
    {
        get { return prefab == null ? prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/FireAura.prefab") : prefab; }
    }
    #endregion

    public bool enabled;
    public Attack attack;
    private ChaosQuickStopwatch hitTimer;
    public ParticleSystem pSys0;
    public ParticleSystem pSys1;
    public ParticleSystem pSys2;
    public FollowTransform followScript;
    private float hitInterval = 0.5f;

    void Start()
    {
        hitTimer = new ChaosQuickStopwatch(hitInterval);
        hitTimer.IsRunning = true;
        enabled = true;
    }

    public void Disable()
    {
        enabled = false;

        if (pSys0 != null)
        {
            pSys0.Stop();
        }
        if (pSys1 != null)
        {
            pSys1.Stop();
        }
        if (pSys2 != null)
        {
            pSys2.Stop();
        }

        Destroy(gameObject, 1);
    }

    void FixedUpdate()
    {
        if (!hitTimer.IsRunning)
        {
            // The timer restarts right after each pulse, so hits come once per hitInterval.
            attack.EnableForOneFrame(false, false);
            hitTimer.IsRunning = true;
        }
    }
}
