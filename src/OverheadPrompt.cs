/*
 * Shows a button-prompt icon that follows a target each frame, with its sprite chosen from the
 * input scheme and button name. Initialize sets the target, scheme and offset. DisplayPrompt or
 * PlayShakeAnalog activates the prompt and drives its animator. HidePrompt deactivates it and
 * resets that state, and it also runs on every scene load.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Chaos;
using Chaos.AnimatorExtensions;

public class OverheadPrompt : MonoBehaviour
{
	#region Fields
	public const string prefabPath = "Assets/Prefabs/UI/OverheadPrompt.prefab";
	/// <summary>
	/// Loaded once from the bundle the first time Prefab is read, then reused.
	/// </summary>
	static GameObject prefab = null;
	Animator anim = null;
	[HideInInspector] public ChaosInputDevice.InputScheme inputScheme;
	Transform targetTransform = null;
	Image paramButtonImage = null;
	GameObject paramOption = null;
	bool promptPlayed = false;
	Vector3 offset = new Vector3();
	[HideInInspector] public string currentDisplayButtonName = null;
	#endregion

	#region Properties
	public static GameObject Prefab
	{
		get
		{
			return prefab ?? ( prefab = ChaosBundle.Get(prefabPath) );
		}
	}
	#endregion
	
	#region UI MonoBehaviour Methods
	void Awake()
	{
		anim = GetComponent<Animator>();
		paramOption = transform.Find("Canvas/ParamOption").gameObject;
		paramButtonImage = paramOption.transform.Find("Image").GetComponent<Image>();
		HidePrompt();
		
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	public void Initialize( Transform followTrans, ChaosInputDevice.InputScheme scheme, float height, float xOffset = 0f )
	{
		inputScheme = scheme;
		targetTransform = followTrans;
		offset = new Vector3( xOffset, height, 0f );
	}

	public void DisplayPrompt( string inputButtonName = "", bool loop = false, bool playIdle = false )
	{
		if( GameController.hideUI == true )
		{
			return;
		}
		
		// Remembered so that HidePrompt, when given a button name, hides only the prompt that
		// matches it.
		currentDisplayButtonName = inputButtonName;
		paramOption.SetActive(true);
		paramButtonImage.sprite = GameUI.GetInputSprite( inputScheme, inputButtonName );
		gameObject.SetActive(true);
		if( playIdle == true )
		{
			return;
		}
		
		anim.SetBool( "loopPrompt", loop );
		// promptPlayed stops repeated calls from restarting the Prompt animation; HidePrompt
		// clears it.
		if( promptPlayed == false )
		{
			promptPlayed = true;
			anim.Play("Prompt");
		}
	}
	
	void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	public void OnSceneLoaded( Scene scene, LoadSceneMode loadSceneMode )
	{
		HidePrompt();
	}

	/// <summary>
	/// Stops rendering the display prompt
	/// </summary>
	public void HidePrompt( string conditional = "" )
	{
		// An empty conditional always hides the prompt. Otherwise the name must equal the last one
		// shown, so HidePrompt("Attack") after DisplayPrompt("Jump") does nothing.
		if( conditional == string.Empty || conditional == currentDisplayButtonName )
		{
			promptPlayed = false;
			if( gameObject.activeSelf == true )
			{
				anim.Play("Idle");
			}
			// Undoes any speed that PlayShakeAnalog set.
			anim.speed = 1f;
			paramOption.SetActive(false);
			gameObject.SetActive(false);
		}
	}

	public void PlayShakeAnalog( float animSpeed = 1f )
	{
		if( GameController.hideUI == true )
		{
			return;
		}
		
		currentDisplayButtonName = "ShakeAnalog";
		gameObject.SetActive(true);
		paramOption.SetActive(true);
		anim.speed = animSpeed;
		anim.Play( "ShakeAnalog" );
	}

	public bool AnimationComplete( float animTime = 1f )
	{
		return anim.AnimPlayed( animTime );
	}

	void LateUpdate()
	{
		if( targetTransform == null )
		{
			return;
		}
		else
		{
			// The target's world position plus the offset goes into localPosition; a target at
			// (2,1,0) with height 1.5 and no xOffset gives (2,2.5,0).
			transform.localPosition = targetTransform.position + offset;
		}
	}
	#endregion
}
