using System.Collections;
using Chaos.TransformExtensions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Persistent screen shown while GameController loads a level: a background, a prompt, a progress
/// text and, for tier levels, the game progress board. FadeOut ends the load: it waits for the
/// board's piece, fades, shows and resumes the players and calls loadCompleteEventHandlers.
/// Children (all optional): "Background" (Image), "PromptText" and "ProgressText" (Text), and a
/// GameProgressBoard anywhere below.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
	public delegate void LoadCompleteEventHandler();

	/// <summary>
	/// True from Enable until a FadeOut has finished.
	/// </summary>
	public static bool loading = false;

	private static LoadingScreen instance;

	public GameProgressBoard gameProgressBoard;
	public LoadCompleteEventHandler loadCompleteEventHandlers;
	/// <summary>
	/// Set before FadeOut when the caller shows and resumes the players itself (Portal): the next
	/// fade only hides the screen. Cleared by that fade.
	/// </summary>
	public bool queueDisableOnly = false;

	public float fadeTime = 0.5f;
	/// <summary>
	/// The longest wait for the board's piece, so a stuck board never holds the load.
	/// </summary>
	public float maxBoardWaitTime = 3f;

	private Canvas canvas;
	private Image background;
	private Text promptText;
	private Text progressText;
	private Graphic[] graphicComps;
	private bool boardShown;
	private Coroutine fadeRoutine;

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
		background = transform.FindAndGet<Image>("Background");
		promptText = transform.FindAndGet<Text>("PromptText");
		progressText = transform.FindAndGet<Text>("ProgressText");
		if (gameProgressBoard == null)
		{
			gameProgressBoard = GetComponentInChildren<GameProgressBoard>(true);
		}
		graphicComps = GetComponentsInChildren<Graphic>(true);

		// Both texts are set by the loaders, so they register with an empty key.
		if (promptText != null)
		{
			TextManager.AddUIRef(string.Empty, promptText);
		}
		if (progressText != null)
		{
			TextManager.AddUIRef(string.Empty, progressText);
		}

		loading = false;
		ToggleVisible(false);
	}

	/// <summary>
	/// Shows the screen at once and marks the game as loading; with showProgressBoard the board
	/// moves the players' pieces to the next stage.
	/// </summary>
	public void Enable(bool showProgressBoard = true)
	{
		if (fadeRoutine != null)
		{
			StopCoroutine(fadeRoutine);
			fadeRoutine = null;
		}

		loading = true;
		ToggleVisible(true);
		SetGraphicsAlpha(1f, 0f);

		boardShown = showProgressBoard && gameProgressBoard != null;
		if (gameProgressBoard != null)
		{
			if (boardShown)
			{
				gameProgressBoard.Enable();
			}
			else if (gameProgressBoard.visible)
			{
				gameProgressBoard.Disable();
			}
		}
	}

	public void SetPromptText(string givenText)
	{
		if (promptText != null)
		{
			promptText.text = givenText;
		}
	}

	public void SetProgressText(string givenText)
	{
		if (progressText != null)
		{
			progressText.text = givenText;
		}
	}

	public void FadeOut()
	{
		if (fadeRoutine != null)
		{
			StopCoroutine(fadeRoutine);
		}
		fadeRoutine = StartCoroutine(FadeOutRoutine());
	}

	private IEnumerator FadeOutRoutine()
	{
		// The board gets time to finish moving the pieces before the screen goes.
		if (boardShown)
		{
			float waited = 0f;
			while (!gameProgressBoard.pieceFinishedMoving && waited < maxBoardWaitTime)
			{
				waited += Time.unscaledDeltaTime;
				yield return null;
			}
			gameProgressBoard.Disable();
		}

		SetGraphicsAlpha(0f, fadeTime);
		yield return new WaitForSecondsRealtime(fadeTime);

		ToggleVisible(false);
		boardShown = false;
		fadeRoutine = null;

		if (queueDisableOnly)
		{
			queueDisableOnly = false;
			loading = false;
			yield break;
		}

		GameController.PauseAllPlayers(false);
		foreach (Player player in GameController.activePlayers)
		{
			if (player != null)
			{
				player.Show();
			}
		}

		if (Globals.InGameScene() && GameController.stageTitleUI != null)
		{
			GameController.stageTitleUI.Announce(GameController.stageTitle, 1f);
		}

		loading = false;

		if (loadCompleteEventHandlers != null)
		{
			loadCompleteEventHandlers();
		}
	}

	private void ToggleVisible(bool visible)
	{
		if (canvas != null)
		{
			canvas.enabled = visible;
		}
		if (background != null)
		{
			background.enabled = visible;
		}
		if (promptText != null)
		{
			promptText.enabled = visible;
		}
		if (progressText != null)
		{
			progressText.enabled = visible;
		}
	}

	private void SetGraphicsAlpha(float alpha, float duration)
	{
		foreach (Graphic graphic in graphicComps)
		{
			// The board fades its own graphics.
			if (gameProgressBoard != null && graphic.transform.IsChildOf(gameProgressBoard.transform))
			{
				continue;
			}
			graphic.CrossFadeAlpha(alpha, duration, true);
		}
	}
}
