/// <summary>
/// Root object of a skills JSON file (Assets/Data/Player/Skills.json, Assets/Data/Enemy/Skills.json),
/// read by StatManager through JsonUtility.
/// </summary>
[System.Serializable]
public class SkillStatContainer
{
	public SkillStats[] skillStats;
}
