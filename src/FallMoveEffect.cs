/*
 * Visual effect that follows a transform and has child objects named Sprite, Light and Trail.
 * Awake looks these children up by name, so the prefab needs all three. Reset detaches the effect
 * from its target, hides the sprite and light, and destroys the object one second later.
 */
using UnityEngine;

public class FallMoveEffect : FollowTransform
{	
	static GameObject prefab;
	public static GameObject Prefab
	{
		get
		{
			return prefab ?? (prefab = ChaosBundle.Get(Constants.Effects+"FallMoveEffect.prefab"));
		}
	}
	
	SpriteRenderer effectSprite;
	Light effectLight;
	
    private void Awake() {
        effectSprite = transform.Find("Sprite").GetComponent<SpriteRenderer>();
        effectLight = transform.Find("Light").GetComponent<Light>();
		// The trail is moved onto the UI sorting layer.
		transform.Find("Trail").GetComponent<TrailRenderer>().sortingLayerName = "UI";
    }
	
	//=========================================================================
	// Reset
	//=========================================================================
	public void Reset()
	{			
		followTransform = null;
		effectSprite.enabled = false;
		effectLight.enabled = false;
		// The trail is not disabled here, so it stays until the object is destroyed one second
		// later.
		Destroy(this.gameObject, 1);
	}
}
