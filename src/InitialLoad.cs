using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

// Token: 0x02000335 RID: 821
public class InitialLoad : MonoBehaviour
{
	// Token: 0x0600160A RID: 5642 RVA: 0x0008C312 File Offset: 0x0008A712
	private void Awake()
	{
		this.anim = base.GetComponent<Animator>();
	}

	// Token: 0x0600160B RID: 5643 RVA: 0x0008C320 File Offset: 0x0008A720
	private void Start()
	{
		// The bundle must be loaded before any ChaosBundle.Get. Audio stays muted until the title
		// screen has loaded.
		ChaosBundle.LoadBundle();
		SoundManager.muteAudio = true;
		UnityEngine.Object.Instantiate<GameObject>(ChaosBundle.Get("Assets/Prefabs/GameController.prefab"));
		// The reset flag is checked only after the GameController has been instantiated.
		if (GameController.resetGameDataQueued)
		{
			GameController.resetGameDataQueued = false;
			GameDataManager.ResetAllData();
		}
		base.StartCoroutine(this.LoadTitleScreenAsync());
	}

	// Token: 0x0600160C RID: 5644 RVA: 0x0008C369 File Offset: 0x0008A769
	private IEnumerator LoadTitleScreenAsync()
	{
		// The loop waits one frame before the scene load starts.
		yield return null;
		// The load is additive, so this object and its fade animator stay alive.
		AsyncOperation asyncOp = SceneManager.LoadSceneAsync("TitleScreen", LoadSceneMode.Additive);
		yield return asyncOp;
		while (!asyncOp.isDone)
		{
			yield return null;
		}
		// Audio is unmuted and the fade-out plays only after the load is done.
		SoundManager.muteAudio = false;
		this.anim.Play("FadeOut", -1, 0f);
		SoundManager.PlayBGM("TitleScreen");
		yield break;
	}

	private Animator anim;
}
