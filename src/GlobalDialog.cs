using System;
using System.Collections.Generic;
using Chaos.AnimatorExtensions;
using UnityEngine;
using UnityEngine.UI;

// Token: 0x020002A5 RID: 677
public class GlobalDialog : MonoBehaviour
{
	// Token: 0x1700028F RID: 655
	// (get) Token: 0x060013E2 RID: 5090 RVA: 0x0007C8AF File Offset: 0x0007ACAF
	public static GlobalDialog Instance
	{
		get
		{
			return GlobalDialog.instance;
		}
	}

	// Token: 0x060013E3 RID: 5091 RVA: 0x0007C8B8 File Offset: 0x0007ACB8
	private void Awake()
	{
		// Only the first instance is kept, and it survives scene loads. Later copies destroy
		// themselves.
		if (GlobalDialog.instance != null && GlobalDialog.instance != this)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		GlobalDialog.instance = this;
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		// The capacity of 10 is only an initial size, and the queue grows past it.
		this.noticeQueue = new Queue<GlobalDialog.GlobalNotice>(10);
		this.anim = base.GetComponent<Animator>();
		this.noticeTimer = new ChaosQuickStopwatch(1f);
	}

	// Token: 0x060013E4 RID: 5092 RVA: 0x0007C925 File Offset: 0x0007AD25
	public void Update()
	{
		// During a loading screen, a showing notice with nothing queued behind it is dropped at
		// once and the animator snaps to Idle.
		if (this.noticeActive && LoadingScreen.loading && this.noticeQueue.Count == 0)
		{
			this.Reset();
		}
	}

	// Token: 0x060013E5 RID: 5093 RVA: 0x0007C94B File Offset: 0x0007AD4B
	private void Reset()
	{
		this.noticeActive = false;
		this.anim.Play("Idle", -1, 0f);
		this.hideAnimPlaying = false;
		this.currentUITextID = string.Empty;
		this.noticeTimer.IsRunning = false;
	}

	// Token: 0x060013E6 RID: 5094 RVA: 0x0007C98F File Offset: 0x0007AD8F
	public void LateUpdate()
	{
		if (!this.noticeActive)
		{
			return;
		}
		if (!this.hideAnimPlaying)
		{
			// Hide starts only when AnimPlayed(1f) holds and the display timer has stopped.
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
			// After the hide animation, the next queued notice shows straight away. Otherwise the
			// dialog goes idle.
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

	// Token: 0x060013E7 RID: 5095 RVA: 0x0007CA5C File Offset: 0x0007AE5C
	public void DisplayImmediate(string uiTextID, float duration = 1f, bool skipQueue = false, bool skipDuplicates = true)
	{
		// A notice stays up for its duration plus 0.5 s, so the default of 1 gives a 1.5 s timer.
		this.noticeTimer.SetDelay(duration + 0.5f, false, false);
		this.noticeTimer.IsRunning = true;
		this.noticeText.text = TextManager.GetUIText(uiTextID);
		this.noticeActive = true;
		this.anim.Play("Show");
		this.currentUITextID = uiTextID;
	}

	// Token: 0x060013E8 RID: 5096 RVA: 0x0007CABC File Offset: 0x0007AEBC
	public static void Display(string uiTextID, float duration = 1f, bool skipDuplicates = true)
	{
		// Without an instance the notice is dropped silently.
		if (GlobalDialog.instance == null)
		{
			return;
		}
		if (GlobalDialog.instance.noticeActive)
		{
			if (skipDuplicates)
			{
				// Duplicates are checked against the showing ID and every queued ID. With
				// skipDuplicates false, the same ID can be queued many times.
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
			// When idle, the notice shows immediately and is not queued.
			GlobalDialog.instance.DisplayImmediate(uiTextID, duration, false, true);
		}
	}

	// Token: 0x040015CD RID: 5581
	private static GlobalDialog instance = null;

	// Token: 0x040015CE RID: 5582
	private Animator anim;

	// Token: 0x040015CF RID: 5583
	private bool noticeActive;

	// Token: 0x040015D0 RID: 5584
	private bool hideAnimPlaying;

	// Token: 0x040015D1 RID: 5585
	private ChaosQuickStopwatch noticeTimer;

	// Token: 0x040015D2 RID: 5586
	public Text noticeText;

	// Token: 0x040015D3 RID: 5587
	private Queue<GlobalDialog.GlobalNotice> noticeQueue;

	// Token: 0x040015D4 RID: 5588
	private string currentUITextID;

	// Token: 0x02000421 RID: 1057
	private class GlobalNotice
	{
		// Token: 0x06001A47 RID: 6727 RVA: 0x000A8F03 File Offset: 0x000A7303
		public GlobalNotice(string uiTextID, float duration)
		{
			this.uiTextID = uiTextID;
			this.duration = duration;
		}

		// Token: 0x04001C1B RID: 7195
		public string uiTextID;

		// Token: 0x04001C1C RID: 7196
		public float duration;
	}
}
