using System.Collections;
using System.Collections.Generic;
using Chaos.TransformExtensions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD that travels with a player: the cast bar and the small ping icons shown over the head
/// (a cooldown reset, an arcana ready again). It follows parentPlayer, set by the player.
/// Children (optional): a CastBar "CastBar" and a "Ping" Image (with an Animator playing "Ping").
/// </summary>
public class PlayerHUD : MonoBehaviour
{
	private static Dictionary<string, Sprite> pingSprites = new Dictionary<string, Sprite>();

	public GameObject parentPlayer;
	public CastBar castBar;
	public float pingTime = 0.75f;

	private MiniUIBar[] bars;
	private Image pingImage;
	private Animator pingAnim;
	private Coroutine pingRoutine;

	private void Awake()
	{
		if (castBar == null)
		{
			castBar = transform.FindAndGet<CastBar>("CastBar");
		}
		bars = GetComponentsInChildren<MiniUIBar>(true);
		pingImage = transform.FindAndGet<Image>("Ping");
		if (pingImage != null)
		{
			pingAnim = pingImage.GetComponent<Animator>();
			pingImage.enabled = false;
		}
	}

	private void LateUpdate()
	{
		if (parentPlayer != null)
		{
			transform.position = parentPlayer.transform.position;
		}
	}

	/// <summary>
	/// Hiding stops any cast; showing brings back the bars other than the cast bar, which shows
	/// itself with the next cast.
	/// </summary>
	public void ToggleBars(bool show)
	{
		foreach (MiniUIBar bar in bars)
		{
			if (bar == castBar)
			{
				if (!show)
				{
					castBar.StopCasting();
				}
				continue;
			}
			bar.SetBarVisible(show);
		}
	}

	/// <summary>
	/// Pings the UI sprite of that name (a file under Assets/Sprites/UI) over the player.
	/// </summary>
	public void MiscPing(string spriteName)
	{
		Sprite sprite;
		if (!pingSprites.TryGetValue(spriteName, out sprite))
		{
			sprite = ChaosBundle.Get<Sprite>("Assets/Sprites/UI/" + spriteName + ".png");
			pingSprites[spriteName] = sprite;
		}
		Ping(sprite);
	}

	/// <summary>
	/// Shows the sprite over the player for pingTime seconds; a new ping replaces the last.
	/// </summary>
	public void Ping(Sprite sprite)
	{
		if (pingImage == null || !gameObject.activeInHierarchy)
		{
			return;
		}
		if (pingRoutine != null)
		{
			StopCoroutine(pingRoutine);
		}
		pingRoutine = StartCoroutine(ShowPing(sprite));
	}

	private IEnumerator ShowPing(Sprite sprite)
	{
		pingImage.sprite = sprite;
		pingImage.enabled = true;
		if (pingAnim != null)
		{
			pingAnim.Play("Ping", -1, 0f);
		}
		yield return new WaitForSeconds(pingTime);
		pingImage.enabled = false;
		pingRoutine = null;
	}
}
