/*
 * Shows the end-of-run summary. Awake caches the images and text fields by child path and
 * registers labels with TextManager, and Start hides them all. Activate starts a coroutine that
 * fades in the background, collects per-player skills, items and enemy totals, and reveals each
 * stat row 0.1 s apart. It then polls each frame until a player presses Confirm, or Cancel outside
 * the Credits scene, requests the next scene and resets the rows. The stats dictionary and
 * inCreditsScene are shared between the coroutine and ResetStats.
 */
using UnityEngine;
using UnityEngine.UI;
using Chaos;
using System.Collections;
using System.Collections.Generic;

public class DeathSummaryUI : MonoBehaviour {
	/// <summary>
	/// Filled once in Awake. GetComponentsInChildren without includeInactive leaves out images on
	/// objects inactive at that moment.
	/// </summary>
	UnityEngine.UI.Image[] allImages;
	int imageCount;
	const string deathDialogID = "PlayerDeath";
	const float bgImageFadeInTime = 0.5f;

	UnityEngine.UI.Image bgImage;
	/// <summary>
	/// Holds the five value texts, the title, and the confirm and cancel prompt texts. ResetStats
	/// hides the parent row of each entry.
	/// </summary>
	Dictionary<string, UnityEngine.UI.Text> stats;
	UnityEngine.UI.Image statTopDivider;
	UnityEngine.UI.Image statBotDivider;
	GameObject buttonPromptsObj;
	UnityEngine.UI.Image confirmButtonImage;
	UnityEngine.UI.Image cancelButtonImage;

	/// <summary>
	/// Keyed by playerID and rebuilt from scratch on each summary.
	/// </summary>
	Dictionary<int, List<string>> playerSkillsDict = new Dictionary<int, List<string>>();
	Dictionary<int, List<string>> playerItemsDict = new Dictionary<int, List<string>>();
	WaitForSeconds waitForDisplayDelay = new WaitForSeconds(0.1f);
	bool inCreditsScene;

	void Awake() {
		allImages = GetComponentsInChildren<UnityEngine.UI.Image>();
		imageCount = allImages.Length;
		bgImage = transform.Find("BackgroundImage").GetComponent<UnityEngine.UI.Image>();
		stats = new Dictionary<string, UnityEngine.UI.Text>();
		statTopDivider = transform.Find("RunStats/Title/DividerTop").GetComponent<UnityEngine.UI.Image>();
		statBotDivider = transform.Find("RunStats/Title/DividerBot").GetComponent<UnityEngine.UI.Image>();
		stats["title"] = transform.Find("RunStats/Title/Title").GetComponent<UnityEngine.UI.Text>();
		stats["stage"] = transform.Find("RunStats/Stage/Value").GetComponent<UnityEngine.UI.Text>();
		stats["time"] = transform.Find("RunStats/Time/Value").GetComponent<UnityEngine.UI.Text>();
		stats["gold"] = transform.Find("RunStats/Gold/Value").GetComponent<UnityEngine.UI.Text>();
		stats["plat"] = transform.Find("RunStats/Plat/Value").GetComponent<UnityEngine.UI.Text>();
		stats["enemy"] = transform.Find("RunStats/Enemy/Value").GetComponent<UnityEngine.UI.Text>();
		buttonPromptsObj = transform.Find("ButtonPrompts").gameObject;
		confirmButtonImage = buttonPromptsObj.transform.Find("Confirm/Image").GetComponent<UnityEngine.UI.Image>();
		cancelButtonImage = buttonPromptsObj.transform.Find("Cancel/Image").GetComponent<UnityEngine.UI.Image>();
		stats["confirm"] = buttonPromptsObj.transform.Find("Confirm/Text").GetComponent<UnityEngine.UI.Text>();
		stats["cancel"] = buttonPromptsObj.transform.Find("Cancel/Text").GetComponent<UnityEngine.UI.Text>();

		TextManager.AddUIRef("deathSummary-title", stats["title"]);
		TextManager.AddUIRef(string.Empty, stats["stage"]);
		TextManager.AddUIRef(string.Empty, stats["time"]);
		TextManager.AddUIRef(string.Empty, stats["gold"]);
		TextManager.AddUIRef(string.Empty, stats["plat"]);
		TextManager.AddUIRef(string.Empty, stats["enemy"]);
		TextManager.AddUIRef("deathSummary-stage", transform.Find("RunStats/Stage/Title").GetComponent<UnityEngine.UI.Text>());
		TextManager.AddUIRef("deathSummary-time", transform.Find("RunStats/Time/Title").GetComponent<UnityEngine.UI.Text>());
		TextManager.AddUIRef("deathSummary-gold", transform.Find("RunStats/Gold/Title").GetComponent<UnityEngine.UI.Text>());
		TextManager.AddUIRef("deathSummary-plat", transform.Find("RunStats/Plat/Title").GetComponent<UnityEngine.UI.Text>());
		TextManager.AddUIRef("deathSummary-enemy", transform.Find("RunStats/Enemy/Title").GetComponent<UnityEngine.UI.Text>());
		TextManager.AddUIRef("deathSummary-confirm", stats["confirm"]);
		TextManager.AddUIRef("deathSummary-cancel", stats["cancel"]);
	}

	void Start() {
		for(int i = 0; i < imageCount; i++) {
			allImages[i].enabled = false;
		}
		ResetStats();
	}

	/// <summary>
	/// Decides before the coroutine starts whether Cancel is offered and where Confirm leads.
	/// </summary>
	public void Activate(float fadeInOverride = -1) {
		inCreditsScene = (Application.loadedLevelName == "Credits");
		StartCoroutine(ShowDeathSummary(fadeInOverride));
	}

	/// <summary>
	/// Disables only the cached images. Text rows stay visible until ResetStats.
	/// </summary>
	public void Deactivate(float fadeOutTime = 1f) {
		for(int i = 0; i < imageCount; i++) {
			allImages[i].enabled = false;
		}
	}

	IEnumerator ShowDeathSummary(float fadeInOverride = -1) {
		// A positive override replaces both the fade and the wait. Zero or the default -1 uses a
		// 0.5 s fade followed by a 1 s wait.
		if(fadeInOverride > 0) {
			FadeInImage(bgImage, fadeInOverride);
			yield return new WaitForSeconds(fadeInOverride);
		}
		else {
			FadeInImage(bgImage, bgImageFadeInTime);
			yield return new WaitForSeconds(bgImageFadeInTime + 0.5f);
		}

		MomentsManager.Activate();

		playerSkillsDict.Clear();
		playerItemsDict.Clear();
		int enemies = 0;
		// Enemy counts are summed across all players, and null player slots are skipped.
		foreach(Player p in GameController.activePlayers) {
			if(p == null) { continue; }
			enemies += p.stats.GetStatValue(PlayerEndStats.Stat.Enemies);
			playerSkillsDict[p.playerID] = new List<string>();
			foreach(Player.SkillState s in p.assignedSkills) {
				if(s != null) {
					playerSkillsDict[p.playerID].Add(s.skillID);
				}
			}
			playerItemsDict[p.playerID] = p.inventory.GetItemIDList();
		}

		statTopDivider.enabled = true;
		stats["title"].transform.parent.gameObject.SetActive(true);
		statBotDivider.enabled = true;
		yield return waitForDisplayDelay;

		stats["stage"].transform.parent.gameObject.SetActive(true);
		// The tier is shown 1-based. For example, tierCount 2 and stageCount 3 display "3-3".
		stats["stage"].text = (GameController.tierCount + 1).ToString() + "-" + GameController.stageCount.ToString();
		yield return waitForDisplayDelay;

		stats["time"].transform.parent.gameObject.SetActive(true);
		stats["time"].text = Globals.TimeToString(GameController.totalTime, false, true);
		yield return waitForDisplayDelay;

		stats["gold"].transform.parent.gameObject.SetActive(true);
		stats["gold"].text = GameController.totalGold.ToString();
		yield return waitForDisplayDelay;

		stats["plat"].transform.parent.gameObject.SetActive(true);
		stats["plat"].text = GameController.totalPlat.ToString();
		yield return waitForDisplayDelay;

		stats["enemy"].transform.parent.gameObject.SetActive(true);
		stats["enemy"].text = enemies.ToString();
		yield return waitForDisplayDelay;

		// Prompt sprites follow the input scheme of activePlayers[0], whatever device later
		// presses the button.
		confirmButtonImage.sprite = GameUI.GetInputSprite(GameController.activePlayers[0].inputDevice.inputScheme, "Confirm");
		FadeInImage(confirmButtonImage, 0.5f);
		stats["confirm"].transform.parent.gameObject.SetActive(true);
		yield return waitForDisplayDelay;

		if(!inCreditsScene) {
			cancelButtonImage.sprite = GameUI.GetInputSprite(GameController.activePlayers[0].inputDevice.inputScheme, "Cancel");
			FadeInImage(cancelButtonImage, 0.5f);
			stats["cancel"].transform.parent.gameObject.SetActive(true);
			yield return waitForDisplayDelay;
		}

		int optionSelected = 0;
		// Each pass yields one frame. The break leaves only the inner loop, and the while then
		// ends because optionSelected is nonzero. Confirm is tested before Cancel for each player,
		// and earlier players are checked first.
		while(optionSelected == 0) {
			foreach(Player p in GameController.activePlayers) {
				if(p == null) { continue; }
				if(p.inputDevice.GetButtonDown("Confirm")) {
					optionSelected = 1;
					break;
				}
				if(!inCreditsScene) {
					if(p.inputDevice.GetButtonDown("Cancel")) {
						optionSelected = 2;
						break;
					}
				}
			}
			yield return null;
		}

		Deactivate();

		// 1 leads to Epilogue from the credits or PlayerRoom otherwise. 2 leads to TitleScreen.
		if(optionSelected == 1) {
			if(inCreditsScene) {
				GameController.LoadLevel("Epilogue");
			}
			else {
				GameController.LoadLevel("PlayerRoom");
			}
		}
		else if(optionSelected == 2) {
			GameController.LoadLevel("TitleScreen");
		}

		// Runs after the scene load is requested, clearing the row texts, level stats and moments
		// for the next run.
		ResetStats();
		GameController.ClearLevelStats();
		MomentsManager.Reset();
	}

	void FadeInImage(UnityEngine.UI.Image img, float fadeInTime = 1f) {
		// Alpha is set near zero before enabling so the image does not show at full opacity first.
		// The true argument makes the cross-fade ignore the time scale.
		img.canvasRenderer.SetAlpha(0.01f);
		img.enabled = true;
		img.CrossFadeAlpha(1f, fadeInTime, true);
	}

	/// <summary>
	/// Empties the value texts and deactivates the parent of every stats entry, including the title
	/// and prompt rows. It also clears inCreditsScene.
	/// </summary>
	void ResetStats() {
		stats["stage"].text = string.Empty;
		stats["time"].text = string.Empty;
		stats["gold"].text = string.Empty;
		stats["plat"].text = string.Empty;
		stats["enemy"].text = string.Empty;
		foreach(UnityEngine.UI.Text t in stats.Values) {
			t.transform.parent.gameObject.SetActive(false);
		}
		inCreditsScene = false;
	}
}
