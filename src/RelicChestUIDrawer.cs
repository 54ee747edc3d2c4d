using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One category drawer on the relic chest's type page: the category's icon, name and unlocked
/// count, a "new" marker, and an Animator that slides it open or shut.
/// Children: "Icon" (Image), "Title" and "Counter" (Text), "NewMarker" (Image).
/// </summary>
public class RelicChestUIDrawer : MonoBehaviour
{
	/// <summary>
	/// Icons per category, indexed by the Item.Category value.
	/// </summary>
	public Sprite[] categorySprites;

	[HideInInspector]
	public Image newCatMarker;

	private Animator anim;
	private Image icon;
	private Text titleText;
	private Text counterText;
	private Graphic[] graphicComps;
	private bool isOpen;
	private bool stateSet;

	private void Awake()
	{
		anim = GetComponent<Animator>();
		icon = transform.Find("Icon").GetComponent<Image>();
		titleText = transform.Find("Title").GetComponent<Text>();
		counterText = transform.Find("Counter").GetComponent<Text>();
		newCatMarker = transform.Find("NewMarker").GetComponent<Image>();
		graphicComps = GetComponentsInChildren<Graphic>(true);

		TextManager.AddUIRef(string.Empty, titleText, true);
		TextManager.AddUIRef(string.Empty, counterText, true);
	}

	public void Initialize(Item.Category givenCategory, string countString)
	{
		if (categorySprites != null && (int)givenCategory < categorySprites.Length)
		{
			icon.sprite = categorySprites[(int)givenCategory];
		}
		titleText.text = TextManager.GetUIText("relicChestUI-type" + givenCategory.ToString());
		counterText.text = countString;
	}

	/// <summary>
	/// Plays the open animation from startTime (1 shows it fully open at once). Without
	/// forcePlay an open drawer is left as it is, so this can be called every frame.
	/// </summary>
	public void Open(float startTime = 0f, bool forcePlay = false)
	{
		SetState(true, "Open", startTime, forcePlay);
	}

	public void Close(float startTime = 0f, bool forcePlay = false)
	{
		SetState(false, "Close", startTime, forcePlay);
	}

	/// <summary>
	/// Hides or shows the whole drawer without touching which parts are enabled (the "new"
	/// marker keeps its own state).
	/// </summary>
	public void Show(bool show)
	{
		foreach (Graphic graphic in graphicComps)
		{
			graphic.canvasRenderer.SetAlpha(show ? 1f : 0f);
		}
	}

	private void SetState(bool open, string animName, float startTime, bool forcePlay)
	{
		if (stateSet && isOpen == open && !forcePlay)
		{
			return;
		}
		stateSet = true;
		isOpen = open;
		if (anim != null)
		{
			anim.Play(animName, -1, startTime);
		}
	}
}
