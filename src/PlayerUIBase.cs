using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for player panels that slide offscreen and back, instantly or over timeToHide seconds.
/// </summary>
public class PlayerUIBase : MonoBehaviour
{
#region Definitions
public delegate void ToggleEndEventHandler();
#endregion

#region Fields
// Since we only want one playerUI to be transitioning between appearing and disappearing so that they get a chance to
// react to player changes first, the transitionGroupID exists so only PlayerUIs with the same transitionGroupID will be
// blocked from transitioning while one in the group is busy
public string transitionGroupID = string.Empty;
/// <summary>
/// Per-group flag; while true, other panels in that group wait before starting their own slide.
/// </summary>
static Dictionary<string, bool> _transitionLocks = null;
public ToggleEndEventHandler toggleEndEventHandlers;

[HideInInspector] public RectTransform parentTrans = null;
[HideInInspector] public RectTransform rectTransform = null;
public Vector3 initialPos = new Vector3();
public Vector3 horHidePos = new Vector3();
public Vector3 vertHidePos = new Vector3();
public bool rightAligned = false;
float horOffscreenDist = 300f;
float vertOffscreenDist = 600f;

protected bool hidden = false;
// whether or not the hide offscreen animation is moving the the top
public bool enterFromTop = false;

public float timeToHide = 0f;	// if 0, there is no transition animation
ChaosQuickStopwatch hideStopwatch;
Coroutine toggleCoroutine = null;
bool holdingLock = false;

public bool hideHorizontal = true;
#endregion

#region Properties
public static Dictionary<string, bool> TransitionLocks
{
	get
	{
		if( _transitionLocks == null )
		{
			_transitionLocks = new Dictionary<string, bool>();
		}
		return _transitionLocks;
	}
}
#endregion

#region MonoBehaviour Methods
public virtual void Awake()
{
	rectTransform = (RectTransform)transform;
	parentTrans = rectTransform.parent as RectTransform;
}

public virtual void Start()
{
	initialPos = rectTransform.anchoredPosition;
	// Hide positions are 300 left (or right when right-aligned) and 600 down (or up with
	// enterFromTop) from the start position.
	horHidePos = initialPos - ( Vector3.right * horOffscreenDist);
	vertHidePos = initialPos - ( Vector3.up * vertOffscreenDist * (enterFromTop? -1f : 1f));
	// the corners are offscreenDist away
	if( parentTrans.anchorMin.x > 0f )
	{
		rightAligned = true;
		horHidePos = initialPos + ( Vector3.right * horOffscreenDist);
	}
	// Starts hidden with no animation; Toggle's early return means a repeat call with the same
	// state does nothing.
	Toggle(false, true);
}

void OnDisable()
{
	ReleaseHeldLock();
}

void ReleaseHeldLock()
{
	if( holdingLock == true )
	{
		holdingLock = false;
		SetLock( transitionGroupID, false );
	}
}

// show or hide the player ui
public void Toggle(bool show = true, bool forceInstant = false)
{
	// if the UI is currently shown and is set to show again, or if it's hidden and set to hide again, do nothing
	if( ( show == true && hidden == false ) || ( show == false && hidden == true ) )
	{
		return;
	}
	// cancel any coroutines
	if( toggleCoroutine != null )
	{
		StopCoroutine(toggleCoroutine);
		toggleCoroutine = null;
		ReleaseHeldLock();
	}

	// if the timeToHide is specified, call the timed toggle method
	if( timeToHide > 0f && forceInstant == false )
	{
		// we may need to show the ui it if wasn't already, but we let the coroutine close the UI afterwards
		gameObject.SetActive(true);
		// The object is activated first because a coroutine cannot run on an inactive object.
		toggleCoroutine = StartCoroutine( ToggleOverTime(show) );
	}
	else
	{
		gameObject.SetActive(show);
		if( show == true )
		{
			// when shown, set position to on screen position
			rectTransform.anchoredPosition = initialPos;
		}
		else
		{
			// hide the UI offscreen
			if( hideHorizontal == true )
			{
				rectTransform.anchoredPosition = horHidePos;
			}
			else
			{
				rectTransform.anchoredPosition = vertHidePos;
			}
		}
		hidden = !show;
	}
}

public virtual void PreToggleOverTime() {}

public virtual void PostToggleOverTime() {}

// moves the playerUI onscreen or offscreen over a specified amount of time
public IEnumerator ToggleOverTime(bool show = true)
{
	// before we start this, we wait until we find a lock that isn't being used
	while( TransitionLocks.ContainsKey(transitionGroupID) && TransitionLocks[transitionGroupID] == true )
	{
		yield return null;
	}
	// we place a lock on this transition until we're done with this
	SetLock( transitionGroupID, true );
	holdingLock = true;
	PreToggleOverTime();
	hideStopwatch = new ChaosQuickStopwatch();
	hideStopwatch.SetDelay( timeToHide );
	hideStopwatch.IsRunning = true;
	Vector3 startPos = rectTransform.anchoredPosition;
	Vector3 targetPos = ( show == true ? initialPos : ( hideHorizontal == true ? horHidePos : vertHidePos ) );
	while( hideStopwatch.IsRunning == true )
	{
		// lerp from start pos to target pos
		rectTransform.anchoredPosition = Vector3.Lerp( startPos, targetPos, hideStopwatch.TimePercentage);
		yield return null;
	}
	rectTransform.anchoredPosition = targetPos;
	hidden = !show;
	if( hidden == true )
	{
		gameObject.SetActive(false);
	}
	PostToggleOverTime();
	// Released before the end handlers run so a handler can start another slide in the same group.
	ReleaseHeldLock();
	if( toggleEndEventHandlers != null )
	{
		toggleEndEventHandlers();
	}
}

public static void SetLock(string transitionGroupID, bool setLock = true)
{
	if( transitionGroupID == string.Empty )
	{
		return;
	}
	// Writes the backing field directly, so TransitionLocks must have been read once before this
	// runs.
	_transitionLocks[transitionGroupID] = setLock;
}

#endregion
}
