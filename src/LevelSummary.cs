using System.Collections;
using Chaos.TransformExtensions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Screen shown between levels when a level loader asks for it: the level's time and gold and each
/// player's defeated enemies. In co-op it records who defeated more (player1Wins, read by the game
/// progress board for the crowns). Any player's Confirm goes on to the next level.
/// Children (optional): "Title", "Time", "Gold", "P1Enemies", "P2Enemies", "Prompt" (Text) and
/// "ConfirmIcon" (Image).
/// </summary>
public class LevelSummary : MonoBehaviour
{
	private static LevelSummary instance;

	/// <summary>
	/// 1 when player 1 defeated more enemies in the last summarised level, -1 when player 2 did, 0
	/// for a tie or a solo run.
	/// </summary>
	public int player1Wins = 0;
	public bool isActive;

	private Canvas canvas;
	private Text titleText;
	private Text timeText;
	private Text goldText;
	private Text[] enemyTexts;
	private Text promptText;
	private Image confirmIcon;
	private Graphic[] graphicComps;

	private void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);

		canvas = GetComponent<Canvas>();
		titleText = transform.FindAndGet<Text>("Title");
		timeText = transform.FindAndGet<Text>("Time");
		goldText = transform.FindAndGet<Text>("Gold");
		enemyTexts = new Text[] { transform.FindAndGet<Text>("P1Enemies"), transform.FindAndGet<Text>("P2Enemies") };
		promptText = transform.FindAndGet<Text>("Prompt");
		confirmIcon = transform.FindAndGet<Image>("ConfirmIcon");
		graphicComps = GetComponentsInChildren<Graphic>(true);

		if (titleText != null)
		{
			TextManager.AddUIRef(string.Empty, titleText);
		}
		if (promptText != null)
		{
			TextManager.AddUIRef("deathSummary-confirm", promptText);
		}

		Show(false);
	}

	public void Activate(string nextLevelName)
	{
		if (isActive)
		{
			return;
		}
		StartCoroutine(ShowSummary(nextLevelName));
	}

	private IEnumerator ShowSummary(string nextLevelName)
	{
		isActive = true;
		GameController.PauseAllPlayers(true);

		// Read before LoadLevel clears the level's stats.
		int[] enemies = new int[2];
		foreach (Player player in GameController.activePlayers)
		{
			if (player != null && player.playerID < enemies.Length)
			{
				enemies[player.playerID] = player.stats.GetStatValue(PlayerEndStats.Stat.Enemies, true);
			}
		}
		player1Wins = 0;
		if (GameController.coopOn)
		{
			if (enemies[0] > enemies[1])
			{
				player1Wins = 1;
			}
			else if (enemies[1] > enemies[0])
			{
				player1Wins = -1;
			}
		}

		SetText(titleText, GameController.stageTitle);
		SetText(timeText, Globals.TimeToString(GameController.levelTime, false, true));
		SetText(goldText, GameController.levelGold.ToString());
		for (int i = 0; i < enemyTexts.Length; i++)
		{
			bool shown = i == 0 || GameController.coopOn;
			SetText(enemyTexts[i], shown ? enemies[i].ToString() : string.Empty);
		}
		if (confirmIcon != null && GameController.activePlayers.Length > 0)
		{
			confirmIcon.sprite = GameUI.GetInputSprite(GameController.activePlayers[0].inputDevice.inputScheme, "Confirm");
		}

		Show(true);
		SoundManager.PlayAudio("MenuOpen");
		// The press that opened the summary is let go first.
		yield return null;

		bool confirmed = false;
		while (!confirmed)
		{
			foreach (Player player in GameController.activePlayers)
			{
				if (player != null && player.inputDevice.GetButtonDown("Confirm"))
				{
					confirmed = true;
					break;
				}
			}
			yield return null;
		}

		SoundManager.PlayConfirmAudio();
		Show(false);
		isActive = false;
		GameController.LoadLevel(nextLevelName);
	}

	private void Show(bool visible)
	{
		if (canvas != null)
		{
			canvas.enabled = visible;
		}
		foreach (Graphic graphic in graphicComps)
		{
			graphic.enabled = visible;
		}
	}

	private static void SetText(Text text, string value)
	{
		if (text != null)
		{
			text.text = value;
		}
	}
}
