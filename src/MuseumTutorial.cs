using System.Collections;
using UnityEngine;

/// <summary>
/// The museum's closing event, on the scene's "Museum" object: once the last worker has spoken,
/// the tutorial counts as cleared and saved, the players leave through portals and the game
/// goes on to the tutorial's player room.
/// </summary>
public class MuseumTutorial : MonoBehaviour
{
	public string nextLevelName = "PlayerRoomTutorial";
	public float departDelay = 1f;
	public float fadeTime = 0.5f;

	private bool adventureStarted;

	public IEnumerator StartAdventure()
	{
		if (adventureStarted)
		{
			yield break;
		}
		adventureStarted = true;

		GameDataManager.gameData.tutorialCleared = true;
		GameDataManager.Save();

		GameController.PauseAllPlayers(true);
		yield return new WaitForSeconds(departDelay);

		foreach (Player player in GameController.activePlayers)
		{
			if (player == null)
			{
				continue;
			}
			Player.SpawnAllyPortal(player.transform.position, 1f, false);
			SoundManager.PlayAudio("Teleport");
			player.Hide();
		}

		if (GameController.overlayEffects != null)
		{
			GameController.overlayEffects.anim.Play("FadeToBlack");
		}
		yield return new WaitForSeconds(fadeTime);

		GameController.LoadLevel(nextLevelName);
	}
}
