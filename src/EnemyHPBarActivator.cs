/*
 * Keeps a single persistent trigger collider that attaches a pooled health bar to each ordinary
 * enemy it touches. The first instance registers itself in a static field and survives scene
 * loads, and any later copy destroys itself. Each scene load switches the collider off and sets a
 * pending flag. Update then switches it back on once a tier scene is active.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class EnemyHPBarActivator : MonoBehaviour {
	private static GameObject _prefab;
	private static EnemyHPBarActivator instance;
	private bool enableOnNextFrame;

	public Collider2D collider2D;

	private bool enabled = true;

	public static GameObject Prefab {
		get {
			if(_prefab == null) {
				// Loaded from the bundle on first use, then cached for every later call.
				_prefab = ChaosBundle.Get("Assets/Prefabs/Items/EnemyHPBarActivator.prefab");
			}
			return _prefab;
		}
	}
	public EnemyHPBarActivator Instance {
		get {
			return instance;
		}
	}

	private void Awake() {
		// A second copy destroys itself; instance is shared by all objects, so later copies are
		// compared against the first one.
		if(instance != null && instance != this) {
			Destroy(gameObject);
		}
		else {
			instance = this;
			// Kept across scene loads, which is why OnSceneLoaded must re-arm the collider for
			// each new scene.
			DontDestroyOnLoad(gameObject);
		}
	}

	public void Toggle(bool enable = true) {
		collider2D.enabled = enable;
	}

	private void Start() {
		if(enabled && NextLevelLoader.InTierScene()) {
			Toggle(true);
		}

		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	public void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode) {
		Toggle(false);
		// Enabling is deferred to Update rather than done here, and it happens only once
		// InTierScene reports true.
		enableOnNextFrame = true;
	}

	public void Update() {
		if(!enabled) {
			return;
		}

		if (enableOnNextFrame && NextLevelLoader.InTierScene()) {
			Toggle(true);
			enableOnNextFrame = false;
		}
	}

	private void OnTriggerEnter2D(Collider2D col) {
		// Only an enemy's floor-contact or hurt-box child counts, and the Enemy component is
		// looked up on that child's parent.
		if(col.gameObject.name == "EnemyFloorContact" || col.gameObject.name == "EnemyHurtBox") {
			if(col.transform.parent == null) {
				return;
			}

			Enemy tempEnemy = col.transform.parent.GetComponent<Enemy>();

			// Mini-bosses, bosses and training dummies never get a bar from here.
			if(tempEnemy == null || tempEnemy is MiniBoss || tempEnemy is Boss || tempEnemy is TrainingDummy) {
				return;
			}

			HealthBar tempHPBar = PoolManager.GetPoolItem<HealthBar>();

			tempHPBar.parentTrans	= tempEnemy.transform;
			tempHPBar.parentHealth	= tempEnemy.health;

			tempHPBar.SetBarDimensions(0.44f,0.56f,0.45f,0.46f);

			tempHPBar.canvas.enabled = true;
		}
	}
}
