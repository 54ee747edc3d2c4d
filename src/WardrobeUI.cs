using System.Collections.Generic;
using Chaos.TransformExtensions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One player's wardrobe in the player room: browse the outfits with left and right, Confirm
/// wears an unlocked outfit the other player is not wearing, Cancel or walking away closes it.
/// Children (optional): "Name", "Description", "Counter" (Text), "Preview", "ConfirmIcon",
/// "CancelIcon" (Image) and "Locked" (a marker shown for locked outfits).
/// </summary>
public class WardrobeUI : MonoBehaviour
{
	private static GameObject prefab;
	public static GameObject Prefab
	{
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/UI/WardrobeUI.prefab")); }
	}

	public bool isActive = false;

	private Player currentPlayer;
	private ChaosInputDevice inputDev;
	private int currentIndex;

	/// <summary>
	/// The wardrobe closes once the player is farther than this from where it was opened.
	/// </summary>
	private float maxDistance = 4f;
	private Vector2 activationPosition = Vector2.zero;

	private Text nameText;
	private Text descriptionText;
	private Text counterText;
	private Image preview;
	private Image confirmIcon;
	private Image cancelIcon;
	private GameObject lockedMarker;

	private void Awake()
	{
		nameText = transform.FindAndGet<Text>("Name");
		descriptionText = transform.FindAndGet<Text>("Description");
		counterText = transform.FindAndGet<Text>("Counter");
		preview = transform.FindAndGet<Image>("Preview");
		confirmIcon = transform.FindAndGet<Image>("ConfirmIcon");
		cancelIcon = transform.FindAndGet<Image>("CancelIcon");
		Transform lockedTrans = transform.Find("Locked");
		lockedMarker = lockedTrans != null ? lockedTrans.gameObject : null;

		// Each wardrobe tints its own copy of the preview material.
		if (preview != null)
		{
			preview.material = new Material(preview.material);
		}

		foreach (Text text in new Text[] { nameText, descriptionText, counterText })
		{
			if (text != null)
			{
				TextManager.AddUIRef(string.Empty, text, true);
			}
		}
	}

	private void Start()
	{
		// Starts closed, unless it was opened in the frame it was made.
		if (!isActive)
		{
			Deactivate();
		}
	}

	private void Update()
	{
		if (!isActive || GameUI.pauseMenu.paused)
		{
			return;
		}

		if (currentPlayer == null || Vector2.Distance(currentPlayer.transform.position, activationPosition) > maxDistance)
		{
			Deactivate();
			return;
		}

		if (inputDev.DirectionWasPressed(InputDirection.Left))
		{
			Browse(-1);
		}
		else if (inputDev.DirectionWasPressed(InputDirection.Right))
		{
			Browse(1);
		}

		if (inputDev.GetButtonDown("Confirm"))
		{
			WearSelected();
			return;
		}

		// As in the relic chest, Cancel acts on release.
		if (inputDev.GetButtonUp("Cancel"))
		{
			Deactivate();
		}
	}

	public void Activate(Player givenPlayer, Vector2 givenPosition)
	{
		if (givenPlayer == null)
		{
			return;
		}

		gameObject.SetActive(true);

		currentPlayer = givenPlayer;
		inputDev = givenPlayer.inputDevice;
		activationPosition = givenPosition;

		// Opens on the outfit the player wears.
		currentIndex = Mathf.Max(0, Outfit.OutfitList.FindIndex(o => o.outfitID == givenPlayer.outfitID));

		isActive = true;
		GameUI.ToggleLowerHud(false, currentPlayer.playerID);
		SoundManager.PlayAudio("MenuOpen");
		LoadOutfit();
	}

	public void Deactivate()
	{
		if (currentPlayer != null)
		{
			currentPlayer.fsm.ChangeState(currentPlayer.fsm.defaultStateName);
			GameUI.ToggleLowerHud(true, currentPlayer.playerID);
			SoundManager.PlayAudio("MenuClose");
		}

		currentPlayer = null;
		inputDev = null;
		isActive = false;
		gameObject.SetActive(false);
	}

	private void Browse(int step)
	{
		int count = Outfit.OutfitList.Count;
		currentIndex = (currentIndex + step + count) % count;
		SoundManager.PlayAudio("MenuMove");
		LoadOutfit();
	}

	private void WearSelected()
	{
		string outfitID = Outfit.OutfitList[currentIndex].outfitID;
		if (!Outfit.OutfitIsAvailable(outfitID) || Outfit.OutfitIsInUse(outfitID, currentPlayer.playerID))
		{
			SoundManager.PlayAudio("MenuError");
			return;
		}

		if (outfitID != currentPlayer.outfitID && currentPlayer.EquipOutfit(outfitID))
		{
			// Player data is saved too, so the other wardrobe sees this outfit as worn.
			GameDataManager.Save(true, true);
		}
		SoundManager.PlayAudio("Equip");
		LoadOutfit();
	}

	/// <summary>
	/// Shows the selected outfit; a locked one keeps its colours but hides its name and effects.
	/// </summary>
	private void LoadOutfit()
	{
		List<Outfit> outfits = Outfit.OutfitList;
		// The dictionary holds the version in effect (a starter may be enhanced).
		Outfit outfit = Outfit.OutfitDict[outfits[currentIndex].outfitID];
		bool unlocked = outfit.unlocked;

		if (nameText != null)
		{
			nameText.text = unlocked ? TextManager.GetOutfitName(outfit.outfitID) : "???";
			nameText.color = outfit.outfitID == currentPlayer.outfitID ? Globals.uiSelectedColor : Globals.uiNotSelectedColor;
		}
		if (descriptionText != null)
		{
			descriptionText.text = unlocked ? outfit.Description : string.Empty;
		}
		if (counterText != null)
		{
			counterText.text = (currentIndex + 1) + "/" + outfits.Count;
		}
		if (preview != null)
		{
			preview.material.SetFloat("_PaletteIndex", outfit.outfitColorIndex);
			preview.color = unlocked ? Color.white : Color.black;
		}
		if (lockedMarker != null)
		{
			lockedMarker.SetActive(!unlocked);
		}
		if (confirmIcon != null)
		{
			confirmIcon.sprite = GameUI.GetInputSprite(inputDev.inputScheme, "Confirm");
		}
		if (cancelIcon != null)
		{
			cancelIcon.sprite = GameUI.GetInputSprite(inputDev.inputScheme, "Cancel");
		}
	}
}
