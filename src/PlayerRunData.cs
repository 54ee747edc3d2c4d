using System.Collections.Generic;

/// <summary>
/// What one player started a run with and ended it with, shown in the epilogue museum.
/// </summary>
public class PlayerRunData
{
	public int playerID;

	public string startOutfit = string.Empty;
	public bool outFitEnhanced;
	public string startItem = string.Empty;
	public string startSpellBasic = string.Empty;
	public string startSpellDash = string.Empty;
	public string startSpellStandard = string.Empty;
	public string startSpellSignature = string.Empty;

	public List<string> endRelicList = new List<string>();
	public List<string> endSpellList = new List<string>();
	public string endSpellStock = string.Empty;

	public PlayerRunData(Player player)
	{
		playerID = player.playerID;
		startOutfit = player.outfitID;
		startItem = player.designatedItemID;
		startSpellBasic = SkillID(player.GetBasicSkill());
		startSpellDash = SkillID(player.GetDashSkill());
		startSpellStandard = SkillID(player.GetAnyStandardSkill());
		startSpellSignature = SkillID(player.GetSignatureSkill());
	}

	/// <summary>
	/// Records the relics held, the spells in slot order and the stocked spell.
	/// </summary>
	public void SetEndData(Player player)
	{
		endRelicList = player.inventory.GetItemIDList();
		endSpellList.Clear();
		foreach (Player.SkillState skill in player.assignedSkills)
		{
			if (skill != null)
				endSpellList.Add(skill.skillID);
		}
		endSpellStock = SkillID(player.stockSkill);
	}

	static string SkillID(Player.SkillState skill)
	{
		return skill != null ? skill.skillID : string.Empty;
	}
}
