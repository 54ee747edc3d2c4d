/*
 * Lazily loads sprite sheets from the asset bundle and returns their sprites by name, using a
 * placeholder name when an ID is unknown. Each sheet is read the first time its property is used
 * and is cached in a static field after that. The wizard sheet is kept as a list, without its hood
 * sprites, for random picks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class IconManager
{
	private static Dictionary<string, Sprite> SkillIcons
	{
		get
		{
			// The cache field is still null when it is passed, so LoadSprites always builds a new
			// dictionary here.
			return IconManager.skillIcons ?? (IconManager.skillIcons = IconManager.LoadSprites(IconManager.skillIcons, "Assets/Sprites/UI/Skills.png"));
		}
	}

	private static Dictionary<string, Sprite> ItemIcons
	{
		get
		{
			return IconManager.itemIcons ?? (IconManager.itemIcons = IconManager.LoadSprites(IconManager.itemIcons, "Assets/Sprites/Items/ItemIcons.png"));
		}
	}

	private static Dictionary<string, Sprite> PaintingSprites
	{
		get
		{
			return IconManager.paintingSprites ?? (IconManager.paintingSprites = IconManager.LoadSprites(IconManager.paintingSprites, "Assets/Sprites/Environment/Paintings.png"));
		}
	}

	private static List<Sprite> WizardSprites
	{
		get
		{
			if (IconManager.wizardSprites == null)
			{
				IconManager.wizardSprites = new List<Sprite>();
				Sprite[] withSubAssets = ChaosBundle.GetWithSubAssets<Sprite>("Assets/Sprites/Player/NewWizard.png");
				for (int i = 0; i < withSubAssets.Length; i++)
				{
					// Sprites whose names contain "Hood" are left out, so random picks come only
					// from the other frames.
					if (!withSubAssets[i].name.Contains("Hood"))
					{
						IconManager.wizardSprites.Add(withSubAssets[i]);
					}
				}
			}
			return IconManager.wizardSprites;
		}
	}

	private static Dictionary<string, Sprite> LoadSprites(Dictionary<string, Sprite> givenDict, string resourcePath)
	{
		if (givenDict == null)
		{
			givenDict = new Dictionary<string, Sprite>();
		}
		Sprite[] withSubAssets = ChaosBundle.GetWithSubAssets<Sprite>(resourcePath);
		for (int i = 0; i < withSubAssets.Length; i++)
		{
			// Keys are sprite names; if two sub-assets share a name, the later one overwrites the
			// earlier.
			givenDict[withSubAssets[i].name] = withSubAssets[i];
		}
		return givenDict;
	}

	public static Sprite GetSkillIcon(string givenID)
	{
		// Unknown IDs map to the placeholder key; if that key is also missing, the indexer throws
		// KeyNotFoundException.
		return IconManager.SkillIcons[IconManager.SkillIcons.ContainsKey(givenID) ? givenID : IconManager.unavailableSkillName];
	}

	public static Sprite GetItemIcon(string givenID)
	{
		return IconManager.ItemIcons[IconManager.ItemIcons.ContainsKey(givenID) ? givenID : IconManager.unavailableItemName];
	}

	public static Sprite GetPainting(string givenID)
	{
		return IconManager.PaintingSprites[IconManager.PaintingSprites.ContainsKey(givenID) ? givenID : IconManager.unavailablePaintingName];
	}

	public static Sprite GetRandomWizardSprite()
	{
		// Random.Range with ints excludes the upper bound, so any index from 0 to Count - 1 can be
		// picked.
		return IconManager.WizardSprites[UnityEngine.Random.Range(0, IconManager.WizardSprites.Count)];
	}

	public static string unavailableSkillName = "RandomSkill";

	public static string unavailableItemName = "UnknownItem";

	public static string unavailablePaintingName = "Unknown";

	private static Dictionary<string, Sprite> skillIcons;

	private static Dictionary<string, Sprite> itemIcons;

	private static Dictionary<string, Sprite> paintingSprites;

	private static List<Sprite> wizardSprites;
}
