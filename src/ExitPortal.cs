using System.Collections;
using UnityEngine;

/// <summary>
/// The portal to the next floor. Its NextLevelLoader child asks it to get ready while a player
/// stands on it, to go back to idle when they leave, and to close when they enter; once the
/// closing animation has played the loader loads the next level.
/// </summary>
public class ExitPortal : MonoBehaviour
{
	public float closeTime = 1f;

	Animator anim;
	NextLevelLoader nextLevelLoader;
	bool closing;

	public void Awake()
	{
		anim = GetComponentInChildren<Animator>();
		nextLevelLoader = GetComponentInChildren<NextLevelLoader>();
	}

	public void Prepare()
	{
		if (closing) return;
		Play("Prepare");
	}

	public void Deactivate()
	{
		if (closing) return;
		Play("Idle");
	}

	public void Close()
	{
		if (closing) return;
		closing = true;
		Play("Close");
		StartCoroutine(LoadAfterClose());
	}

	IEnumerator LoadAfterClose()
	{
		yield return new WaitForSeconds(closeTime);
		if (nextLevelLoader != null)
		{
			nextLevelLoader.LoadNextLevel();
		}
	}

	void Play(string stateName)
	{
		if (anim != null)
		{
			anim.Play(stateName);
		}
	}
}
