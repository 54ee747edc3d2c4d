/*
 * Short wind impact that plays a hit sound on Start. Once its quick stopwatch stops running, it
 * disables the attack collider and destroys itself half a second later.
 */
using UnityEngine;

public class WindSlam : MonoBehaviour {
	static GameObject prefab;
	public static GameObject Prefab {
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/WindSlam.prefab")); }
	}

	public Attack attack;
	public CircleCollider2D attackCol;

	bool destroyQueued;
	ChaosQuickStopwatch atkStopwatch = new ChaosQuickStopwatch(0.125F);

	void Start() {
		// Start the attackCol enabled delay
		atkStopwatch.IsRunning = true;
		SoundManager.PlayAudioWithDistance("WindArrowEnd", transform.position, overridePitch:Random.Range(0.7F, 0.75F));
	}

	void Update() {
		if (!destroyQueued && !atkStopwatch.IsRunning) {
			// destroyQueued makes the shutdown run only once even though Update keeps polling.
			destroyQueued = true;

			attackCol.enabled = false;
			Destroy(gameObject, 0.5F);
		}
	}
}
