/*
 * Shows unlock banners one at a time from a single notifier that survives scene loads. Notify
 * queues a notice and starts the ShowNotices coroutine unless the shared showing flag says one is
 * already running. The coroutine takes each queued notice in turn: SetNotice fills the texts and
 * icon, SetVisible shows them, then intro, a wait of displayTime, outro and transitionTime pass
 * before it hides the banner and loops until the queue is empty.
 */
using System.Collections;
using System.Collections.Generic;
using Chaos.TransformExtensions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Banner announcing a permanent unlock (an arcana, its signature variant, a relic or an outfit).
/// Notices queue up and show one at a time for displayTime seconds.
/// Children (optional): "Title", "Name" (Text), "Icon" (Image); an Animator on the root plays
/// "Intro" and "Outro".
/// </summary>
public class UnlockNotifier : MonoBehaviour
{
	public enum NoticeType
	{
		NewArcana,
		Signature,
		Relic,
		Outfit
	}

	private struct Notice
	{
		public string id;
		public NoticeType type;
	}

	private static UnlockNotifier instance;

	public float displayTime = 2.5f;
	public float transitionTime = 0.35f;

	private Animator anim;
	private Canvas canvas;
	private Text titleText;
	private Text nameText;
	private Image icon;
	private Queue<Notice> noticeQueue = new Queue<Notice>();
	private bool showing;

	private void Awake()
	{
		// Any later copy destroys itself before looking up its children, so notices gather on the
		// first notifier's queue.
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);

		anim = GetComponent<Animator>();
		canvas = GetComponent<Canvas>();
		titleText = transform.FindAndGet<Text>("Title");
		nameText = transform.FindAndGet<Text>("Name");
		icon = transform.FindAndGet<Image>("Icon");

		if (titleText != null)
		{
			TextManager.AddUIRef(string.Empty, titleText);
		}
		if (nameText != null)
		{
			TextManager.AddUIRef(string.Empty, nameText);
		}

		// The banner stays hidden until the first notice arrives.
		SetVisible(false);
	}

	public void Notify(string givenID, NoticeType givenType)
	{
		noticeQueue.Enqueue(new Notice { id = givenID, type = givenType });
		// StartCoroutine runs ShowNotices up to its first yield, setting showing at once, so a
		// second Notify in the same frame only enqueues and the running loop shows it next.
		if (!showing)
		{
			StartCoroutine(ShowNotices());
		}
	}

	private IEnumerator ShowNotices()
	{
		showing = true;
		while (noticeQueue.Count > 0)
		{
			Notice notice = noticeQueue.Dequeue();
			SetNotice(notice);
			SetVisible(true);
			if (anim != null)
			{
				anim.Play("Intro", -1, 0f);
			}
			SoundManager.PlayAudio("UnlockNotifierIntro");

			// Real-time waits keep the banner moving even when the time scale is slowed or zero.
			yield return new WaitForSecondsRealtime(displayTime);

			if (anim != null)
			{
				anim.Play("Outro", -1, 0f);
			}
			SoundManager.PlayAudio("UnlockNotifierOutro");

			yield return new WaitForSecondsRealtime(transitionTime);
			SetVisible(false);
		}
		showing = false;
	}

	private void SetNotice(Notice notice)
	{
		string displayName;
		Sprite iconSprite = null;

		switch (notice.type)
		{
			case NoticeType.Relic:
				displayName = TextManager.GetItemName(notice.id);
				iconSprite = IconManager.GetItemIcon(notice.id);
				break;
			case NoticeType.Outfit:
				displayName = TextManager.GetOutfitName(notice.id);
				break;
			// NewArcana and Signature both land here, named and iconed as skills.
			default:
				displayName = TextManager.GetSkillName(notice.id);
				iconSprite = IconManager.GetSkillIcon(notice.id);
				break;
		}

		// Title keys: "unlockNotifier-NewArcana", "-Signature", "-Relic", "-Outfit".
		if (titleText != null)
		{
			titleText.text = TextManager.GetUIText("unlockNotifier-" + notice.type.ToString());
		}
		if (nameText != null)
		{
			nameText.text = displayName;
		}
		if (icon != null)
		{
			icon.sprite = iconSprite;
			// Outfits have no icon of their own.
			icon.enabled = iconSprite != null;
		}
	}

	private void SetVisible(bool visible)
	{
		if (canvas != null)
		{
			canvas.enabled = visible;
		}
		if (titleText != null)
		{
			titleText.enabled = visible;
		}
		if (nameText != null)
		{
			nameText.enabled = visible;
		}
		// Showing leaves the icon to SetNotice, which enables it only when a sprite exists; hiding
		// always turns it off.
		if (icon != null && !visible)
		{
			icon.enabled = false;
		}
	}
}
