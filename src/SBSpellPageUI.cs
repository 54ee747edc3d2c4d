using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Spell page: a 3 by 4 grid of the chosen element's unlocked spells, filled page by page by the
/// spell book, with "new" markers on newly unlocked cards.
/// </summary>
public class SBSpellPageUI : SBPlayerUI {
	/// <summary>
	/// Cards on one page: 3 rows of 4, the grid the spell book navigates.
	/// </summary>
	public const int MaxSpellCount = 12;

	//UI refs
	[HideInInspector]
	public GameObject[] cardArray;
	[HideInInspector]
	public Image[] iconArray;
	[HideInInspector]
	public Image[] newCardMarkerArray;
	[HideInInspector]
	public Transform pageBG;

	public override void Awake () {
		base.Awake();

		//load animations
		transitionID = "SpellPageTransition";
		timeToHide = 0.18f;

		cardArray = new GameObject[MaxSpellCount];
		iconArray = new Image[MaxSpellCount];
		newCardMarkerArray = new Image[MaxSpellCount];

		//bg
		pageBG = transform.Find("BackgroundImage");

		//cards
		Transform cardsTrans = transform.Find("Cards");
		for(int i = 0; i < MaxSpellCount; i++) {
			// Children must be named Card0..Card11 under "Cards", in reading order.
			cardArray[i] = cardsTrans.Find("Card"+i).gameObject;
			iconArray[i] = cardArray[i].transform.Find("SpellIcon").GetComponent<Image>();
			newCardMarkerArray[i] = cardArray[i].transform.Find("NewMarker").GetComponent<Image>();
		}
	}
}
