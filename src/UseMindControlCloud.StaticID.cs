/*
 * Supplies the static string ID for the UseMindControlCloud skill state class.
 */
using UnityEngine;

public partial class Player : Entity
{
	public partial class UseMindControlCloud : Player.SkillState
	{
		public static string staticID = "UseMindControlCloud";
	}
}
