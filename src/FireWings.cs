using UnityEngine;

/// <summary>
/// Holds the fire wings prefab and looks up the Animator and FollowTransform on its own object in
/// Awake, so callers can use them.
/// </summary>
public class FireWings : MonoBehaviour
{
	static GameObject _prefab;
	public static GameObject Prefab
	{
		get {
			if(_prefab == null) {
				_prefab = ChaosBundle.Get(Constants.Effects + "Fire/FireWings.prefab");
			}
			return _prefab;
		}
	}

	public FollowTransform followTrans;
	public Animator anim;

	void Awake()
	{
		anim = GetComponent<Animator>();
		followTrans = GetComponent<FollowTransform>();
	}
}
