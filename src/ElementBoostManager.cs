using UnityEngine;

/// <summary>
/// Holder of the player's element-boost effects, made once per player under playerObjTrans. It
/// keeps itself on followTrans (the player's hurt box) so the effects sit on the body.
/// </summary>
public class ElementBoostManager : MonoBehaviour
{
	private static GameObject prefab;
	public static GameObject Prefab
	{
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Player/ElementBoostManager.prefab")); }
	}

	[HideInInspector]
	public Transform followTrans;

	private void LateUpdate()
	{
		if (followTrans != null)
		{
			transform.position = followTrans.position;
		}
	}
}
