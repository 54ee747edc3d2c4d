/*
 * Spawns a short wind blast. The prefab is loaded from ChaosBundle on first use. The child
 * AttackBox stays active until a stopwatch built with .25f stops running. A sound repeats on a
 * stopwatch interval checked in FixedUpdate, and the object destroys itself one second after
 * Start.
 */
using UnityEngine;

public class GaleBlast : MonoBehaviour
{
   private static GameObject prefab;

	public static GameObject Prefab
	{
		get
		{
			if (prefab == null)
			{
				prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/GaleBlast.prefab");
			}
			return prefab;
		}
	}
    
    [HideInInspector]
    public Attack attackBox; //connected when spawned by Attack
    ChaosQuickStopwatch attackStopwatch = new ChaosQuickStopwatch(.25f);
    bool attackActive = true;
    
    string sfxStr = "WindArrowEnd";
    /// <summary>
    /// Set once in Start, so every repeat of the sound shares one pitch.
    /// </summary>
    float sfxPitch;
    int sfxCount = 3;
    float sfxDelay = .0625f;
    int sfxStopwatchID;
    bool sfxCompleted;
    
    void Awake()
    {
       attackBox = transform.Find("AttackBox").GetComponent<Attack>(); 
    }

    void Start()
    {
        attackStopwatch.IsRunning = true;
        sfxPitch = SoundManager.StandardPitchRange;
        sfxStopwatchID = ChaosStopwatch.Begin(0, true, sfxDelay, sfxCount);
        
        Destroy(gameObject, 1);
    }

    void FixedUpdate()
    {
        //attack check
        if (attackActive && !attackStopwatch.IsRunning)
        {
            // The flag makes sure the box is switched off once, not on every fixed step.
            attackActive = false;
            attackBox.gameObject.SetActive(false);
        }
        
        //sfx check
        if (!sfxCompleted)
        {
            switch (ChaosStopwatch.CheckInterval(sfxStopwatchID))
            {
                case StopwatchState.Ready:
                    SoundManager.PlayAudioWithDistance(sfxStr, transform.position, null, 24f, -1f, sfxPitch);
                    break;
                case StopwatchState.Done:
                    // Once the interval stopwatch reports Done, it is no longer polled.
                    sfxCompleted = true;
                    break;
            }
        }
    }
}
