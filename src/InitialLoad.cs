/*
 * Boot step: loads the asset bundle and spawns the game controller with audio muted, then applies
 * any queued data reset. A coroutine loads the title scene additively. When the load finishes it
 * unmutes audio, plays the fade-out and starts the title music.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class InitialLoad : MonoBehaviour
{
	private void Awake()
	{
		this.anim = base.GetComponent<Animator>();
	}

	private void Start()
	{
		ChaosBundle.LoadBundle();
		SoundManager.muteAudio = true;
		UnityEngine.Object.Instantiate<GameObject>(ChaosBundle.Get("Assets/Prefabs/GameController.prefab"));
		// The reset flag is cleared before the data reset runs, so the reset happens once per
		// queued request.
		if (GameController.resetGameDataQueued)
		{
			GameController.resetGameDataQueued = false;
			GameDataManager.ResetAllData();
		}
		base.StartCoroutine(this.LoadTitleScreenAsync());
	}

	private IEnumerator LoadTitleScreenAsync()
	{
		yield return null;
		AsyncOperation asyncOp = SceneManager.LoadSceneAsync("TitleScreen", LoadSceneMode.Additive);
		yield return asyncOp;
		// Audio stays muted until the scene load reports done.
		while (!asyncOp.isDone)
		{
			yield return null;
		}
		SoundManager.muteAudio = false;
		this.anim.Play("FadeOut", -1, 0f);
		SoundManager.PlayBGM("TitleScreen");
		yield break;
	}

	private Animator anim;
}
