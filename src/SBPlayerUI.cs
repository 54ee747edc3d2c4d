using UnityEngine;

/// <summary>
/// Base of the spell book's pages. A page's timed slide is listed in the book's
/// pendingTransitions under transitionID while it runs, and the selection helpers give the
/// pages the book's navigation pace: one step at once, then repeats while the stick is held.
/// </summary>
public class SBPlayerUI : PlayerUIBase
{
	public string transitionID = string.Empty;

	private SpellBookUI spellBookUI;
	private bool initNavDelayReset = true;
	private ChaosQuickStopwatch navTimer = new ChaosQuickStopwatch(0.25f);
	private ChaosQuickStopwatch autoNavTimer = new ChaosQuickStopwatch(0.125f);

	private SpellBookUI ParentSpellBook
	{
		get
		{
			if (spellBookUI == null)
			{
				spellBookUI = GetComponentInParent<SpellBookUI>();
			}
			return spellBookUI;
		}
	}

	public override void PreToggleOverTime()
	{
		if (ParentSpellBook != null)
		{
			ParentSpellBook.pendingTransitions.Add(transitionID);
		}
	}

	public override void PostToggleOverTime()
	{
		if (ParentSpellBook != null)
		{
			ParentSpellBook.pendingTransitions.Remove(transitionID);
		}
	}

	/// <summary>
	/// True when the direction may move the selection this frame. Letting go of the stick re-arms
	/// the first step; while a step delay runs nothing moves.
	/// </summary>
	public bool PreHandleSelection(InputDirection givenInputDir)
	{
		if (givenInputDir == InputDirection.None)
		{
			initNavDelayReset = true;
			navTimer.IsRunning = false;
			autoNavTimer.IsRunning = false;
			return false;
		}

		return !navTimer.IsRunning && !autoNavTimer.IsRunning;
	}

	/// <summary>
	/// Called after the selection moved: plays the move sound and starts the step delay, the
	/// longer one for the first step of a held direction.
	/// </summary>
	public void PostHandleSelection()
	{
		SoundManager.PlayAudio("MenuMove");

		if (initNavDelayReset)
		{
			initNavDelayReset = false;
			navTimer.IsRunning = true;
		}
		else
		{
			autoNavTimer.IsRunning = true;
		}
	}
}
