using System.Collections;
using Chaos.TransformExtensions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The notice over a player's head naming what they just got (an arcana or a relic), with its
/// icon and, for an arcana, the button it went to. It follows parentTrans and hides after
/// displayTime seconds; a new notice replaces the one shown.
/// Children (optional): "Name" (Text), "Icon", "IconBG", "Button" (Image); an Animator on the root
/// plays "Show".
/// </summary>
public class NewItemNoticeUI : MonoBehaviour
{
	private static GameObject prefab;
	public static GameObject Prefab
	{
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/UI/NewItemNoticeUI.prefab")); }
	}

	public Transform parentTrans;
	public Vector3 offset = new Vector3(0f, 2f, 0f);
	public float displayTime = 2.5f;
	public Color signatureColor = new Color(1f, 0.8f, 0.2f, 1f);
	public Color empoweredColor = new Color(0f, 0.72f, 1f, 1f);

	private Animator anim;
	private Text nameText;
	private Image icon;
	private Image iconBG;
	private Image buttonImage;
	private Coroutine noticeRoutine;

	private void Awake()
	{
		anim = GetComponent<Animator>();
		nameText = transform.FindAndGet<Text>("Name");
		icon = transform.FindAndGet<Image>("Icon");
		iconBG = transform.FindAndGet<Image>("IconBG");
		buttonImage = transform.FindAndGet<Image>("Button");

		if (nameText != null)
		{
			TextManager.AddUIRef(string.Empty, nameText);
		}
		SetVisible(false);
	}

	private void LateUpdate()
	{
		if (parentTrans != null)
		{
			transform.position = parentTrans.position + offset;
		}
	}

	/// <summary>
	/// Shows the name and icon. An arcana (isSkill) gets a card background coloured for a
	/// signature or empowered arcana, and the button sprite when showButton is set.
	/// </summary>
	public void Display(string displayName, Sprite iconSprite, Sprite buttonSprite = null, bool isSkill = false, bool isSignature = false, bool isEmpowered = false, bool showButton = true)
	{
		if (nameText != null)
		{
			nameText.text = displayName;
		}
		if (icon != null)
		{
			icon.sprite = iconSprite;
		}
		if (iconBG != null)
		{
			iconBG.color = isSignature ? signatureColor : isEmpowered ? empoweredColor : Color.white;
		}

		SetVisible(true);
		if (iconBG != null)
		{
			iconBG.enabled = isSkill;
		}
		if (buttonImage != null)
		{
			buttonImage.sprite = buttonSprite;
			buttonImage.enabled = isSkill && showButton && buttonSprite != null;
		}

		if (anim != null)
		{
			anim.Play("Show", -1, 0f);
		}

		if (noticeRoutine != null)
		{
			StopCoroutine(noticeRoutine);
		}
		noticeRoutine = StartCoroutine(HideAfterDelay());
	}

	private IEnumerator HideAfterDelay()
	{
		yield return new WaitForSeconds(displayTime);
		SetVisible(false);
		noticeRoutine = null;
	}

	private void SetVisible(bool visible)
	{
		if (nameText != null)
		{
			nameText.enabled = visible;
		}
		if (icon != null)
		{
			icon.enabled = visible;
		}
		if (iconBG != null)
		{
			iconBG.enabled = visible;
		}
		if (buttonImage != null)
		{
			buttonImage.enabled = visible;
		}
	}
}
