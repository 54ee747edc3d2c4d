using UnityEngine;

/// <summary>
/// Afterimage trail of a sprite (shown on a player whose overdrive is ready): while on, it leaves a
/// fading copy of the source sprite behind every spawnInterval seconds. The copies are unparented so
/// they stay where they were left in the world.
/// </summary>
public class SpriteTrail : MonoBehaviour
{
	private static GameObject prefab;
	public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Effects/SpriteTrail.prefab"));

	public int ghostCount = 6;
	public float spawnInterval = 0.05f;
	public float ghostLifeTime = 0.3f;
	public Color ghostColor = new Color(1f, 1f, 1f, 0.5f);

	private SpriteRenderer source;
	private SpriteRenderer[] ghosts;
	private float[] ghostAges;
	private int nextGhost;
	private float spawnTimer;
	private bool trailOn;

	/// <summary>
	/// Sets the sprite to copy and builds the afterimages, drawn just behind it.
	/// </summary>
	public void InitRenderers(SpriteRenderer sourceRenderer)
	{
		source = sourceRenderer;
		if (ghosts == null)
		{
			ghosts = new SpriteRenderer[ghostCount];
			ghostAges = new float[ghostCount];
			for (int i = 0; i < ghostCount; i++)
			{
				GameObject ghostObj = new GameObject("TrailGhost" + i);
				// kept across scene loads like the player; removed in OnDestroy
				DontDestroyOnLoad(ghostObj);
				ghosts[i] = ghostObj.AddComponent<SpriteRenderer>();
				ghosts[i].enabled = false;
			}
		}
		if (source == null)
			return;
		foreach (SpriteRenderer ghost in ghosts)
		{
			ghost.sortingLayerName = source.sortingLayerName;
			ghost.sortingOrder = source.sortingOrder - 1;
		}
	}

	public void Toggle(bool status)
	{
		trailOn = status;
		spawnTimer = 0f;
		if (!status && ghosts != null)
		{
			foreach (SpriteRenderer ghost in ghosts)
				ghost.enabled = false;
		}
	}

	void LateUpdate()
	{
		if (ghosts == null)
			return;

		for (int i = 0; i < ghosts.Length; i++)
		{
			if (!ghosts[i].enabled)
				continue;
			ghostAges[i] += Time.deltaTime;
			if (ghostAges[i] >= ghostLifeTime)
			{
				ghosts[i].enabled = false;
				continue;
			}
			Color color = ghostColor;
			color.a *= 1f - ghostAges[i] / ghostLifeTime;
			ghosts[i].color = color;
		}

		if (!trailOn || source == null || !source.gameObject.activeInHierarchy)
			return;
		spawnTimer -= Time.deltaTime;
		if (spawnTimer > 0f)
			return;
		spawnTimer = spawnInterval;

		SpriteRenderer ghost = ghosts[nextGhost];
		ghost.sprite = source.sprite;
		ghost.transform.position = source.transform.position;
		ghost.transform.rotation = source.transform.rotation;
		ghost.transform.localScale = source.transform.lossyScale;
		ghost.color = ghostColor;
		ghost.enabled = true;
		ghostAges[nextGhost] = 0f;
		nextGhost = (nextGhost + 1) % ghosts.Length;
	}

	void OnDestroy()
	{
		if (ghosts == null)
			return;
		foreach (SpriteRenderer ghost in ghosts)
		{
			if (ghost != null)
				Destroy(ghost.gameObject);
		}
	}
}
