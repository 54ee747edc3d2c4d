/*
 * Drives a card-shaped effect that copies a sprite onto its icon, plays a spawn, spin and summon
 * animation sequence, and then reveals a linked object. InitCardSettings positions the card,
 * stores the entity and object, copies the sprite and clears both played flags. Update then moves
 * the animator from Spawn to SpinToFrontEntity to SummonEntity as each clip reports being played.
 * The prefab and an enemy offset table are static and built lazily on first access.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Chaos.AnimatorExtensions;

public class Arcana : MonoBehaviour, ICard {
	/// <summary>
	/// Both outline colors share the same RGB; the second is that tint at 0.15 alpha.
	/// </summary>
	public static Color cardOutlineColor = new Color(0.41373f, 0.35882f, 0.333137f, 1.0f);
	public static Color cardOutlineColor2 = new Color(0.41373f, 0.35882f, 0.333137f, 0.15f);
	[HideInInspector]
	public Animator anim;
	/// <summary>
	/// Both flags start true, so Update stays idle until InitCardSettings clears them.
	/// </summary>
	public bool spawnPlayed = true;
	public bool flipPlayed = true;
	public bool autoPlaySpawn;
	public Entity entityScript;
	public static GameObject _prefab;
	public GameObject objRef;
	Vector3 objPos;
	[HideInInspector]
	public new Light light;
	[HideInInspector]
	public ParticleSystem pSys;
	[HideInInspector]
	public SpriteRenderer bgRenderer;
	[HideInInspector]
	public SpriteRenderer iconRenderer;
	[HideInInspector]
	public SpriteRenderer shadowRenderer;
	static Dictionary<string, float> _enemyOffsets;

	/// <summary>
	/// Loaded from the bundle once and then cached in the static field for every card.
	/// </summary>
	public static GameObject Prefab {
		get {
			if (_prefab == null) {
				_prefab = ChaosBundle.Get("Assets/Prefabs/Items/Arcana.prefab");
			}
			return _prefab;
		}
	}
	static Dictionary<string, float> EnemyOffsets {
		get {
			if (_enemyOffsets == null) {
				InitEnemyOffsets();
			}
			return _enemyOffsets;
		}
	}

	/// <summary>
	/// Expects child objects named BGSprite, IconSprite, ShadowSprite, BGSprite/AuraEmitter and
	/// Light; if one is missing, Find returns null and the GetComponent call throws.
	/// </summary>
	void Awake() {
		anim = GetComponent<Animator>();
		bgRenderer = transform.Find("BGSprite").GetComponent<SpriteRenderer>();
		iconRenderer = transform.Find("IconSprite").GetComponent<SpriteRenderer>();
		shadowRenderer = transform.Find("ShadowSprite").GetComponent<SpriteRenderer>();
		pSys = transform.Find("BGSprite/AuraEmitter").GetComponent<ParticleSystem>();
		light = transform.Find("Light").GetComponent<Light>();
	}

	// Use this for initialization
	void Start() {
		if (autoPlaySpawn) {
			anim.Play("Spawn", -1, 0f);
		}
	}

	// Update is called once per frame
	void Update() {
		// The flags make each transition fire once: the spin starts after Spawn reports played at
		// 1, and the summon starts after the spin reports played at 1.25.
		if (!spawnPlayed && anim.AnimPlayed(1f)) {
			spawnPlayed = true;
			anim.Play("SpinToFrontEntity", -1, 0f);
		} else if (!flipPlayed && anim.AnimPlayed(1.25f)) {
			flipPlayed = true;
			anim.Play("SummonEntity", -1, 0f);
			SoundManager.PlayAudioWithDistance("Teleport", transform.position, null, 24f);
			CameraController.ShakeCamera(1f, false);
			if (objRef != null) {
				objRef.SetActive(true);
			}
			// Random.Range with integer arguments excludes the upper bound, so 4 to 7 particles
			// are emitted.
			pSys.Emit(UnityEngine.Random.Range(4, 8));
		}
	}

	static void InitEnemyOffsets() {
		_enemyOffsets = new Dictionary<string, float>();
		_enemyOffsets["Lancer"] = 0.125f;
	}

	public void InitCardSettings(Entity entityScript = null, GameObject objRef = null,
		SpriteRenderer objSpriteRenderer = null, ElementType element = ElementType.Neutral,
		Vector3? objPos = null, int paletteIndexOverride = -1) {
		if (objPos != null) {
			transform.position = objPos.Value;
		}
		this.entityScript = entityScript;
		this.objRef = objRef;
		InitSpriteRenderer(objSpriteRenderer);
		spawnPlayed = false;
		flipPlayed = false;
	}

	/// <summary>
	/// Palette texture, count and index are copied only when the source material has _Palette;
	/// otherwise the icon uses Globals.SpriteDiffuseMasked.
	/// </summary>
	public void InitSpriteRenderer(SpriteRenderer parentRenderer, Vector3? offset = null) {
		if (parentRenderer == null || parentRenderer.material == null)
			return;
		if (!parentRenderer.material.HasProperty("_Palette")) {
			iconRenderer.material = Globals.SpriteDiffuseMasked;
		} else {
			iconRenderer.material = Globals.PaletteSwapMasked;
			iconRenderer.material.SetTexture("_Palette", parentRenderer.material.GetTexture("_Palette"));
			iconRenderer.material.SetFloat("_PaletteCount", parentRenderer.material.GetFloat("_PaletteCount"));
			iconRenderer.material.SetFloat("_PaletteIndex", parentRenderer.material.GetFloat("_PaletteIndex"));
		}
		iconRenderer.sprite = parentRenderer.sprite;
		// Scale is taken from the source renderer's parent transform, so the source must have a
		// parent.
		iconRenderer.transform.localScale = parentRenderer.transform.parent.transform.localScale;
		if (iconRenderer.material.HasProperty("_OutlineColor")) {
			iconRenderer.material.SetColor("_OutlineColor", Arcana.cardOutlineColor);
		}
		if (iconRenderer.material.HasProperty("_OutlineColor2")) {
			iconRenderer.material.SetColor("_OutlineColor2", Arcana.cardOutlineColor2);
		}
		iconRenderer.color = parentRenderer.color;

		// Example: a pivot y of 16 px and a rect height of 32 px at 16 pixels per unit give 1 and
		// 2 units, so y = 0.25 + 1 + (3.0625 - 2) / 2 = 1.78125.
		float pxlOffsetY = iconRenderer.sprite.pivot.y / iconRenderer.sprite.pixelsPerUnit;
		float heightUnits = (iconRenderer.sprite.rect.size.y / iconRenderer.sprite.pixelsPerUnit);
		Vector3 tempOffset = new Vector3(0,
										 0.25f + pxlOffsetY + (3.0625f - heightUnits) / 2.0f,
										 0);
		// A supplied offset replaces the computed one entirely.
		if (offset != null) {
			tempOffset = offset.Value;
		}
		iconRenderer.transform.localPosition = tempOffset;
	}
}
