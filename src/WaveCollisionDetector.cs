/*
 * Forwards every 2D trigger entry on its collider to the subscribed handlers, which is how a Wave
 * learns of hits from other waves; the shared prefab is loaded on first access and cached.
 */
using UnityEngine;

public class WaveCollisionDetector : MonoBehaviour {
	static GameObject prefab;
	public static GameObject Prefab {
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/WaveCollisionDetector.prefab")); }
	}

	public delegate void WaveCollisionEventHandler(Collider2D col);
	public WaveCollisionEventHandler waveCollisionEventHandler;

	[HideInInspector]
	public Wave parentWave;

	public void AnnounceCollisionEvent(Collider2D col) {
		if (waveCollisionEventHandler != null) {
			waveCollisionEventHandler(col);
		}
	}

	void OnTriggerEnter2D(Collider2D col) {
		AnnounceCollisionEvent(col);
	}
}
