using UnityEngine;
using Chaos.AnimatorExtensions;

/// <summary>
/// One card of a MultiCard spawn: spawns, optionally sheens, flips, then summons the wrapped
/// object and removes itself. Each later stage waits for its auto-play flag and for the previous
/// animation to end, so a MultiCard can step its cards one by one.
/// </summary>
public class Card : MonoBehaviour, ICard
{
	static GameObject prefab;
	public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Effects/Cards/Card.prefab"));

	[HideInInspector]
	public Animator anim;
	[HideInInspector]
	public SpriteRenderer entitySpriteRenderer;
	[HideInInspector]
	public SpriteRenderer shadowRenderer;
	[HideInInspector]
	public SortSpriteLayer[] spriteSorters;

	public bool playAltSpawn;
	public bool autoPlaySheen = true;
	public bool autoPlayFlip = true;
	public bool autoPlaySummon = true;
	public bool disableShadow;

	public Entity entityScript;
	public GameObject objRef;

	bool spawnPlayed;
	bool flipPlayed;
	bool summonPlayed;

	/// <summary>
	/// Child names must match the prefab hierarchy.
	/// </summary>
	void Awake()
	{
		anim = GetComponent<Animator>();
		entitySpriteRenderer = transform.Find("EntitySprite").GetComponent<SpriteRenderer>();
		shadowRenderer = transform.Find("ShadowSprite").GetComponent<SpriteRenderer>();
		spriteSorters = GetComponentsInChildren<SortSpriteLayer>();
	}

	/// <summary>
	/// Runs after the spawner has set the flags.
	/// </summary>
	void Start()
	{
		shadowRenderer.enabled = !disableShadow;
		anim.Play(playAltSpawn ? "SpawnAlt" : "Spawn", -1, 0f);
	}

	void Update()
	{
		if (!anim.AnimPlayed())
			return;

		if (!spawnPlayed)
		{
			spawnPlayed = true;
			if (autoPlaySheen)
				anim.Play("Sheen", -1, 0f);
		}
		else if (!flipPlayed)
		{
			if (!autoPlayFlip)
				return;
			flipPlayed = true;
			anim.Play("Flip", -1, 0f);
			SoundManager.PlayAudioWithDistance("CardSelect", transform.position);
		}
		else if (!summonPlayed)
		{
			if (!autoPlaySummon)
				return;
			summonPlayed = true;
			anim.Play("Summon", -1, 0f);
			SoundManager.PlayAudioWithDistance("Teleport", transform.position);
			// The summoned object stays hidden until its card has flipped.
			if (objRef != null)
				objRef.SetActive(true);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	public void InitCardSettings(Entity entityScript = null, GameObject objRef = null, SpriteRenderer objSpriteRenderer = null,
		ElementType element = ElementType.Neutral, Vector3? objPos = null, int paletteIndexOverride = -1)
	{
		if (objPos != null)
			transform.position = objPos.Value;
		this.entityScript = entityScript;
		this.objRef = objRef;
		InitSpriteRenderer(objSpriteRenderer, null, entityScript, paletteIndexOverride);
	}

	/// <summary>
	/// Copies the entity's sprite, material palette and colour onto the card. With no offset the
	/// sprite is centred in the card as Arcana does.
	/// </summary>
	public void InitSpriteRenderer(SpriteRenderer parentRenderer, Vector3? offset = null, Entity entity = null, int paletteIndexOverride = -1)
	{
		if (parentRenderer == null || parentRenderer.material == null)
			return;

		if (!parentRenderer.material.HasProperty("_Palette"))
		{
			entitySpriteRenderer.material = Globals.SpriteDiffuseMasked;
		}
		else
		{
			entitySpriteRenderer.material = Globals.PaletteSwapMasked;
			entitySpriteRenderer.material.SetTexture("_Palette", parentRenderer.material.GetTexture("_Palette"));
			entitySpriteRenderer.material.SetFloat("_PaletteCount", parentRenderer.material.GetFloat("_PaletteCount"));
			entitySpriteRenderer.material.SetFloat("_PaletteIndex", paletteIndexOverride >= 0 ? paletteIndexOverride : parentRenderer.material.GetFloat("_PaletteIndex"));
		}
		if (entitySpriteRenderer.material.HasProperty("_OutlineColor"))
			entitySpriteRenderer.material.SetColor("_OutlineColor", Arcana.cardOutlineColor);
		if (entitySpriteRenderer.material.HasProperty("_OutlineColor2"))
			entitySpriteRenderer.material.SetColor("_OutlineColor2", Arcana.cardOutlineColor2);

		entitySpriteRenderer.sprite = parentRenderer.sprite;
		entitySpriteRenderer.color = parentRenderer.color;
		// The entity's own scale keeps a flipped or enlarged enemy as it looks in play.
		Transform scaleSource = entity != null ? entity.transform : parentRenderer.transform.parent;
		if (scaleSource != null)
			entitySpriteRenderer.transform.localScale = scaleSource.localScale;

		if (offset != null)
		{
			entitySpriteRenderer.transform.localPosition = offset.Value;
		}
		else if (entitySpriteRenderer.sprite != null)
		{
			Sprite sprite = entitySpriteRenderer.sprite;
			float pivotY = sprite.pivot.y / sprite.pixelsPerUnit;
			float heightUnits = sprite.rect.size.y / sprite.pixelsPerUnit;
			entitySpriteRenderer.transform.localPosition = new Vector3(0, 0.25f + pivotY + (3.0625f - heightUnits) / 2.0f, 0);
		}
	}
}
