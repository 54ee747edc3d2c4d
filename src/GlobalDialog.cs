/*
 * Shows one localized notice at a time through an animator and queues later requests to play in
 * order. Display shows a notice at once if none is active. Otherwise it queues the notice,
 * skipping IDs that match the current or a queued one. DisplayImmediate sets the text, plays Show
 * and arms a timer. LateUpdate waits for both before playing Hide, then starts the next queued
 * notice or goes idle. Update clears everything when loading begins with nothing queued.
 */
using System;
using System.Collections.Generic;
using Chaos.AnimatorExtensions;
using UnityEngine;
using UnityEngine.UI;

public class GlobalDialog : MonoBehaviour
{
	public static GlobalDialog Instance
	{
		get
		{
			return GlobalDialog.instance;
		}
	}

	private void Awake()
	{
		// Only one instance is kept: a later copy destroys its own object, and the first one
		// survives scene loads.
		if (GlobalDialog.instance != null && GlobalDialog.instance != this)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		GlobalDialog.instance = this;
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		this.noticeQueue = new Queue<GlobalDialog.GlobalNotice>(10);
		this.anim = base.GetComponent<Animator>();
		this.noticeTimer = new ChaosQuickStopwatch(1f);
	}

	public void Update()
	{
		// Returns the dialog to Idle when a loading screen appears, but only once the queue is
		// empty, so queued notices are not lost.
		if (this.noticeActive && LoadingScreen.loading && this.noticeQueue.Count == 0)
		{
			this.Reset();
		}
	}

	private void Reset()
	{
		this.noticeActive = false;
		this.anim.Play("Idle", -1, 0f);
		this.hideAnimPlaying = false;
		this.currentUITextID = string.Empty;
		this.noticeTimer.IsRunning = false;
	}

	public void LateUpdate()
	{
		if (!this.noticeActive)
		{
			return;
		}
		if (!this.hideAnimPlaying)
		{
			// Hide starts only after the Show clip has played and the timer has stopped, so the
			// notice stays up for the longer of the two.
			if (!this.anim.AnimPlayed(1f) || this.noticeTimer.IsRunning)
			{
				return;
			}
			this.anim.Play("Hide", -1, 0f);
			this.hideAnimPlaying = true;
			return;
		}
		else if (this.anim.AnimPlayed(0.75f))
		{
			this.hideAnimPlaying = false;
			if (this.noticeQueue.Count > 0)
			{
				GlobalDialog.GlobalNotice globalNotice = this.noticeQueue.Dequeue();
				this.DisplayImmediate(globalNotice.uiTextID, globalNotice.duration, false, true);
				return;
			}
			this.noticeActive = false;
			this.currentUITextID = string.Empty;
		}
	}

	public void DisplayImmediate(string uiTextID, float duration = 1f, bool skipQueue = false, bool skipDuplicates = true)
	{
		// Half a second is added to the requested time, so the default duration of 1 keeps the
		// timer running for 1.5 seconds.
		this.noticeTimer.SetDelay(duration + 0.5f, false, false);
		this.noticeTimer.IsRunning = true;
		this.noticeText.text = TextManager.GetUIText(uiTextID);
		this.noticeActive = true;
		this.anim.Play("Show");
		this.currentUITextID = uiTextID;
	}

	public static void Display(string uiTextID, float duration = 1f, bool skipDuplicates = true)
	{
		if (GlobalDialog.instance == null)
		{
			return;
		}
		if (GlobalDialog.instance.noticeActive)
		{
			if (skipDuplicates)
			{
				if (GlobalDialog.instance.currentUITextID == uiTextID)
				{
					return;
				}
				using (Queue<GlobalDialog.GlobalNotice>.Enumerator enumerator = GlobalDialog.instance.noticeQueue.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						if (enumerator.Current.uiTextID == uiTextID)
						{
							return;
						}
					}
				}
			}
			GlobalDialog.instance.noticeQueue.Enqueue(new GlobalDialog.GlobalNotice(uiTextID, duration));
		}
		else
		{
			GlobalDialog.instance.DisplayImmediate(uiTextID, duration, false, true);
		}
	}

	private static GlobalDialog instance = null;

	private Animator anim;

	private bool noticeActive;

	private bool hideAnimPlaying;

	private ChaosQuickStopwatch noticeTimer;

	public Text noticeText;

	private Queue<GlobalDialog.GlobalNotice> noticeQueue;

	private string currentUITextID;

	private class GlobalNotice
	{
		public GlobalNotice(string uiTextID, float duration)
		{
			this.uiTextID = uiTextID;
			this.duration = duration;
		}

		public string uiTextID;

		public float duration;
	}
}
