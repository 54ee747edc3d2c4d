using Chaos.TransformExtensions;
using InControl;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A "press to join" panel for one player slot. The instance GameController makes is player 1's;
/// it makes player 2's panel as a copy of itself. While a panel is active, the first device no
/// player has claimed that presses Confirm is claimed and a player is spawned with it in that
/// slot. Children (optional): "PlayerText", "PromptText" (Text).
/// </summary>
public class CharacterSelectUI : MonoBehaviour
{
	public static CharacterSelectUI P1CharacterSelectUI;
	public static CharacterSelectUI P2CharacterSelectUI;

	/// <summary>
	/// Scenes without player characters, where joining is never offered.
	/// </summary>
	private static readonly string[] noPlayerScenes = { "InitialLoad", "TitleScreen", "Credits" };

	public int playerIndex;
	public bool isActive;
	public float fadeTime = 0.3f;

	private Canvas canvas;
	private Text playerText;
	private Text promptText;
	private Graphic[] graphicComps;

	private void Awake()
	{
		// The first panel is player 1's and makes player 2's as a copy of itself.
		if (P1CharacterSelectUI == null)
		{
			P1CharacterSelectUI = this;
			playerIndex = 0;
		}
		else if (P2CharacterSelectUI == null)
		{
			P2CharacterSelectUI = this;
			playerIndex = 1;
		}
		else
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);

		canvas = GetComponent<Canvas>();
		playerText = transform.FindAndGet<Text>("PlayerText");
		promptText = transform.FindAndGet<Text>("PromptText");
		graphicComps = GetComponentsInChildren<Graphic>(true);

		if (playerText != null)
		{
			playerText.text = "P" + (playerIndex + 1);
		}
		if (promptText != null)
		{
			TextManager.AddUIRef("characterSelectUI-pressToJoin", promptText);
		}

		Disable(true);

		if (playerIndex == 0)
		{
			GameObject p2Obj = Instantiate(gameObject);
			p2Obj.name = "P2CharacterSelectUI";
		}
	}

	private void OnDestroy()
	{
		if (P1CharacterSelectUI == this)
		{
			P1CharacterSelectUI = null;
		}
		else if (P2CharacterSelectUI == this)
		{
			P2CharacterSelectUI = null;
		}
	}

	/// <summary>
	/// Opens player 1's panel and, in co-op or versus, player 2's. Called every frame while no
	/// player is active, so it does nothing for panels already open or slots already filled.
	/// </summary>
	public void Activate()
	{
		if (System.Array.IndexOf(noPlayerScenes, Application.loadedLevelName) >= 0)
		{
			return;
		}

		Open();
		if (playerIndex == 0 && GameController.coopOn && P2CharacterSelectUI != null)
		{
			P2CharacterSelectUI.Open();
		}
	}

	/// <summary>
	/// Closes the panel, fading unless immediate; player 1's panel closes player 2's too.
	/// </summary>
	public void Disable(bool immediate = false)
	{
		isActive = false;
		SetVisible(false, immediate ? 0f : fadeTime);

		if (playerIndex == 0 && P2CharacterSelectUI != null && P2CharacterSelectUI != this)
		{
			P2CharacterSelectUI.Disable(immediate);
		}
	}

	private void Open()
	{
		if (isActive || GameController.playerScripts[playerIndex] != null)
		{
			return;
		}
		isActive = true;
		SetVisible(true, fadeTime);
	}

	private void Update()
	{
		if (!isActive || LoadingScreen.loading)
		{
			return;
		}
		// Player 2 joins after player 1, so the slots fill in order.
		if (playerIndex > 0 && GameController.playerScripts[0] == null)
		{
			return;
		}

		foreach (InputDevice dev in InputManager.Devices)
		{
			ChaosInputDevice chaosInputDev = new ChaosInputDevice(dev);
			if (chaosInputDev.GetButtonDown("Confirm") && InputController.ClaimInputDevice(chaosInputDev) != null)
			{
				Join(chaosInputDev);
				return;
			}
		}
	}

	private void Join(ChaosInputDevice claimedDev)
	{
		Player player = Player.Spawn(claimedDev);
		// The slot is set before the player's Start, which reads its playerID.
		player.AssignPlayerID(playerIndex);
		Player.UpdateActivePlayers();

		if (playerIndex == 0)
		{
			GameController.p1Joined = true;
		}
		else
		{
			GameController.p2Joined = true;
		}

		isActive = false;
		SetVisible(false, fadeTime);

		Player.SpawnAllyPortal(player.transform.position);
		SoundManager.PlayConfirmAudio();
	}

	private void SetVisible(bool visible, float duration)
	{
		CancelInvoke("HideCanvas");
		foreach (Graphic graphic in graphicComps)
		{
			graphic.CrossFadeAlpha(visible ? 1f : 0f, duration, true);
		}

		if (visible)
		{
			if (canvas != null)
			{
				canvas.enabled = true;
			}
		}
		else if (duration > 0f)
		{
			// The canvas goes once the fade has played.
			Invoke("HideCanvas", duration);
		}
		else
		{
			HideCanvas();
		}
	}

	private void HideCanvas()
	{
		if (canvas != null)
		{
			canvas.enabled = false;
		}
	}
}
