/*
 * Keeps one OverlayEffects alive across scene loads and exposes its Animator and child Image rect
 * through Instance.
 */
using UnityEngine;

public class OverlayEffects : MonoBehaviour 
{
	#region Fields
	[HideInInspector] public Animator anim = null;
	[HideInInspector] public RectTransform imageTrans = null;
	#endregion
	
	#region Properties
	public static OverlayEffects Instance
	{
		get
		{
			return instance;
		}
	}
	#endregion
	
	#region MonoBehaviour Methods
	// Use this for initialization
	void Awake () 
	{
		// A later duplicate destroys its own gameObject and returns before any of the setup below.
		if( instance != null && instance != this )
		{
			Destroy(this.gameObject);
			return;
		}
		else
		{
			instance = this;
		}
		
		DontDestroyOnLoad(this.gameObject);
		anim = GetComponent<Animator>();
		imageTrans = (RectTransform)transform.Find("Image");
	}

	static OverlayEffects instance = null;
	#endregion
}
