/*
 * Base class for one-shot circular bursts. The attack child can hit for 0.125 s from Start and is
 * then deactivated, and the whole object is destroyed after destroyDelay seconds. The static
 * factories instantiate a prefab and set its attack info and scale. Start then applies that scale
 * as the collider radius.
 */
using UnityEngine;

public class ElementalBurst : MonoBehaviour {
	public Attack attack;
	private CircleCollider2D atkCollider;
    private ChaosQuickStopwatch atkStopwatch = new ChaosQuickStopwatch(0.125f);
    private bool atkCompleted = false;
    public float scaleValue = 1;
    public float destroyDelay = 1;

	public virtual void Awake(){
		attack = transform.Find("Attack").GetComponent<Attack>();
		atkCollider = attack.GetComponent<CircleCollider2D>();
	}

    public virtual void Start()
    {
        atkStopwatch.IsRunning = true;
        atkCollider.radius = scaleValue;
        Destroy(gameObject, destroyDelay);
    }

    public virtual void FixedUpdate()
    {
        // atkCompleted makes the deactivation happen only once.
        if (!atkCompleted && !atkStopwatch.IsRunning)
        {
            atkCompleted = true;
            attack.gameObject.SetActive(false);
        }
    }

    protected static ElementalBurst CreateBurst(GameObject givenPrefab, Vector2 givenPosition, string skillCategory = "", string skillID = "", int skillLevel = 1, float givenScale = 1)
    {
        ElementalBurst elemBurstScript = Globals.ChaosInst<ElementalBurst>(givenPrefab, null, givenPosition);
		elemBurstScript.attack.SetAttackInfo(skillCategory, skillID, skillLevel);
        elemBurstScript.scaleValue = givenScale;
		return elemBurstScript;
    }

    protected static ElementalBurst CreateBurst(GameObject givenPrefab, Vector2 givenPosition, AttackInfo givenAtkInfo, float givenScale = 1)
    {
        ElementalBurst elemBurstScript = Globals.ChaosInst<ElementalBurst>(givenPrefab, null, givenPosition);
		// A null AttackInfo leaves whatever attack info the prefab already carries.
		if (givenAtkInfo != null) {
			elemBurstScript.attack.SetAttackInfo(givenAtkInfo);
		}
        elemBurstScript.scaleValue = givenScale;
        return elemBurstScript;
    }
}
