using System;
using System.Collections.Generic;
using UnityEngine;

// Token: 0x0200032F RID: 815
public static class IconManager
{
	// Token: 0x170002C8 RID: 712
	// (get) Token: 0x060015A1 RID: 5537 RVA: 0x0008A6FD File Offset: 0x00088AFD
	private static Dictionary<string, Sprite> SkillIcons
	{
		get
		{
			// Each sheet loads on first access and stays cached in the static field from then on.
			return IconManager.skillIcons ?? (IconManager.skillIcons = IconManager.LoadSprites(IconManager.skillIcons, "Assets/Sprites/UI/Skills.png"));
		}
	}

	// Token: 0x170002C9 RID: 713
	// (get) Token: 0x060015A2 RID: 5538 RVA: 0x0008A718 File Offset: 0x00088B18
	private static Dictionary<string, Sprite> ItemIcons
	{
		get
		{
			return IconManager.itemIcons ?? (IconManager.itemIcons = IconManager.LoadSprites(IconManager.itemIcons, "Assets/Sprites/Items/ItemIcons.png"));
		}
	}

	// Token: 0x170002CA RID: 714
	// (get) Token: 0x060015A3 RID: 5539 RVA: 0x0008A733 File Offset: 0x00088B33
	private static Dictionary<string, Sprite> PaintingSprites
	{
		get
		{
			return IconManager.paintingSprites ?? (IconManager.paintingSprites = IconManager.LoadSprites(IconManager.paintingSprites, "Assets/Sprites/Environment/Paintings.png"));
		}
	}

	// Token: 0x170002CB RID: 715
	// (get) Token: 0x060015A4 RID: 5540 RVA: 0x0008A750 File Offset: 0x00088B50
	private static List<Sprite> WizardSprites
	{
		get
		{
			if (IconManager.wizardSprites == null)
			{
				IconManager.wizardSprites = new List<Sprite>();
				// Sub-sprites whose name contains "Hood" are excluded, so a random pick never
				// returns one.
				Sprite[] withSubAssets = ChaosBundle.GetWithSubAssets<Sprite>("Assets/Sprites/Player/NewWizard.png");
				for (int i = 0; i < withSubAssets.Length; i++)
				{
					if (!withSubAssets[i].name.Contains("Hood"))
					{
						IconManager.wizardSprites.Add(withSubAssets[i]);
					}
				}
			}
			return IconManager.wizardSprites;
		}
	}

	// Token: 0x060015A5 RID: 5541 RVA: 0x0008A770 File Offset: 0x00088B70
	private static Dictionary<string, Sprite> LoadSprites(Dictionary<string, Sprite> givenDict, string resourcePath)
	{
		// Sprites are keyed by name. If two sprites share a name, the later one overwrites the
		// earlier.
		if (givenDict == null)
		{
			givenDict = new Dictionary<string, Sprite>();
		}
		Sprite[] withSubAssets = ChaosBundle.GetWithSubAssets<Sprite>(resourcePath);
		int num = withSubAssets.Length;
		for (int i = 0; i < num; i++)
		{
			givenDict[withSubAssets[i].name] = withSubAssets[i];
		}
		return givenDict;
	}

	// Token: 0x060015A6 RID: 5542 RVA: 0x0008A7BB File Offset: 0x00088BBB
	public static Sprite GetSkillIcon(string givenID)
	{
		// An unknown ID falls back to the placeholder name. If the sheet has no sprite by that
		// name, the indexer throws KeyNotFoundException.
		return IconManager.SkillIcons[IconManager.SkillIcons.ContainsKey(givenID) ? givenID : IconManager.unavailableSkillName];
	}

	// Token: 0x060015A7 RID: 5543 RVA: 0x0008A7D8 File Offset: 0x00088BD8
	public static Sprite GetItemIcon(string givenID)
	{
		return IconManager.ItemIcons[IconManager.ItemIcons.ContainsKey(givenID) ? givenID : IconManager.unavailableItemName];
	}

	// Token: 0x060015A8 RID: 5544 RVA: 0x0008A7F5 File Offset: 0x00088BF5
	public static Sprite GetPainting(string givenID)
	{
		return IconManager.PaintingSprites[IconManager.PaintingSprites.ContainsKey(givenID) ? givenID : IconManager.unavailablePaintingName];
	}

	// Token: 0x060015A9 RID: 5545 RVA: 0x0008A812 File Offset: 0x00088C12
	public static Sprite GetRandomWizardSprite()
	{
		// The integer Random.Range excludes its maximum, so every index is valid. An empty list
		// makes the indexer throw.
		return IconManager.WizardSprites[UnityEngine.Random.Range(0, IconManager.WizardSprites.Count)];
	}

	// Token: 0x04001733 RID: 5939
	public static string unavailableSkillName = "RandomSkill";

	// Token: 0x04001734 RID: 5940
	public static string unavailableItemName = "UnknownItem";

	// Token: 0x04001735 RID: 5941
	public static string unavailablePaintingName = "Unknown";

	// Token: 0x04001736 RID: 5942
	private static Dictionary<string, Sprite> skillIcons;

	// Token: 0x04001737 RID: 5943
	private static Dictionary<string, Sprite> itemIcons;

	// Token: 0x04001738 RID: 5944
	private static Dictionary<string, Sprite> paintingSprites;

	// Token: 0x04001739 RID: 5945
	private static List<Sprite> wizardSprites;
}
