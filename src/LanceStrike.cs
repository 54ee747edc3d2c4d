/*
 * A lance ground impact whose attack circle radius is copied from attackRadius in Start, so a
 * value set between instantiation and Start takes effect. OnImpact shakes the camera, emits a
 * 50-particle dust ring and plays a slam sound pitched between 1.15 and 1.25.
 */
using UnityEngine;
using Chaos;

public class LanceStrike : MonoBehaviour {
	private static GameObject prefab;
	public static GameObject Prefab {
		get {
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/LanceStrike.prefab"));
		}
	}
	public Attack attack;
	public CircleCollider2D attackCol;
	public float attackRadius = 1.5f;
	public SpriteRenderer lanceSprite;

	void Awake () {
		attack = transform.Find("AttackBox").GetComponent<Attack>();
		attackCol = attack.GetComponent<CircleCollider2D>();
	}

	void Start () {
		attackCol.radius = attackRadius;
	}

	public void OnImpact () {
		CameraController.ShakeCamera(0.125f);
		PoolManager.GetPoolItem<DustEmitter>().EmitCircle(50, 0.25f, -1, -1, transform.position);
		SoundManager.PlayAudioWithDistance("GroundSlam", transform.position, null, 24f, -1, UnityEngine.Random.Range(1.15f, 1.25f));
	}

	public void SetPaletteIndex (int paletteIndex) {
		// Uses .material, which gives this renderer its own copy, so other lances keep their
		// palette.
		lanceSprite.material.SetFloat("_PaletteIndex", paletteIndex);
	}
}
