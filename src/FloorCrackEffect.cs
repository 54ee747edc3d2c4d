/*
 * Floor crack animation with a crack phase and a fade phase. Crack places the effect, mirrors it
 * at random, chooses the clip by type, plays it over the requested duration and can schedule Fade
 * with Invoke. Fade plays the matching fade clip. Idle and Reset cancel any fade still pending.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public class FloorCrackEffect : MonoBehaviour
{
	Animator anim;
	
	private string animName = string.Empty;
	private float defaultCrackDuration = .683f;
	
	private float defaultFadeDuration = .833f;
	private float currentFadeDuration;
	
	public bool useSmallVersion = false;
	FloorCrackEffectType effectType;
	
	void Awake()
	{
		anim = GetComponent<Animator>();
		currentFadeDuration = defaultFadeDuration;
	}
	
	void SetAnimName(bool crackMode = true)
	{
		// Clip names are built from a prefix and a phase: Medium with crack gives "MedCrack",
		// Small with fade gives "SmallFade", and Default gives a bare "Crack" or "Fade".
		string newName = string.Empty;
		
		switch(effectType)
		{
			case FloorCrackEffectType.Medium:
				newName += "Med";
				break;
			case FloorCrackEffectType.Small:
				newName += "Small";
				break;
		}
		
		if(crackMode)
		{
			newName += "Crack";
		} else
		{
			newName += "Fade";
		}
		
		animName = newName;
	}
	
	public void Crack(Vector3 position, float animDuration = -1, float autoFadeTime = .75f, float fadeDuration = .5f, FloorCrackEffectType effectType = FloorCrackEffectType.Default)
	{
		transform.position = position;
		if(Random.value > .5f)
		{
			// Flipping the sign of x mirrors the sprite horizontally about half the time.
			transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
		}
		
		if(animDuration == -1)
		{
			animDuration = defaultCrackDuration;
		}
		
		this.effectType = effectType;
		SetAnimName();
		
		if(animDuration == 0)
		{
			// A duration of 0 jumps straight to the end of the clip by playing it at normalized
			// time 1.
			anim.Play(animName, -1, 1);
		} else
		{
			anim.AdjustAnimSpeed(animName, animDuration);
			anim.Play(animName);
		}
		
		// An autoFadeTime of -1 turns auto-fade off. Otherwise Fade runs once the crack clip plus
		// autoFadeTime has passed, for example 0.683 + 0.75 = 1.433 s with the defaults.
		if(autoFadeTime != -1)
		{
			if(fadeDuration != -1)
			{
				currentFadeDuration = fadeDuration;
			} else
			{
				currentFadeDuration = defaultFadeDuration;
			}
			Invoke("Fade", animDuration + autoFadeTime);
		}
	}
	
	/// <summary>
	/// Invoke can only call a method without arguments, so this overload exists for the scheduled
	/// fade and passes on the duration stored by Crack.
	/// </summary>
	public void Fade()
	{
		Fade(currentFadeDuration);
	}
	
	public void Fade(float fadeDuration = -1)
	{
		if(fadeDuration == -1)
		{
			fadeDuration = defaultFadeDuration;
		}
		
		if(fadeDuration == 0)
		{
			Idle();
		}
		SetAnimName(false);
		anim.AdjustAnimSpeed(animName, fadeDuration);
		anim.Play(animName);
		
		// Cancelling here stops a scheduled fade from replaying after a manual Fade call.
		CancelInvoke("Fade");
	}
	
	public void Idle()
	{
		anim.speed = 1;
		anim.Play("Idle");
		CancelInvoke("Fade");
	}
	
	public void Reset()
	{
		Idle();
		currentFadeDuration = defaultFadeDuration;
		anim.speed = 1;
		useSmallVersion = false;
		transform.localEulerAngles = Vector3.zero;
	}
}
