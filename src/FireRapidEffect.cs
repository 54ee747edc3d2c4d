/*
 * Looping fire particle effect. Reset stops emission, detaches the effect from its parent and
 * destroys it after destroyDelay seconds, and destroyQueued makes any later Reset calls do
 * nothing.
 */
using UnityEngine;

public class FireRapidEffect : MonoBehaviour
{
	protected ParticleSystem partSys;
	protected float destroyDelay = 1f;
	protected bool destroyQueued = false;
	
	private static GameObject prefab;
	public static GameObject Prefab
	{
		get
		{
			return prefab ?? (prefab = ChaosBundle.Get(Constants.Effects+"FireRapidEffect.prefab"));
		}
	}
	
	public void Awake()
	{
		partSys = this.GetComponent<ParticleSystem>();
	}
	
	public void Reset()
	{
		if (destroyQueued)
			return;
		
		destroyQueued = true;
		partSys.Stop();
		transform.parent = null;
		GameObject.Destroy(this.gameObject, destroyDelay);
	}
}
