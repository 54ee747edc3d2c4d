/*
 * Declares the WindSlash item with its ID and a BoolVarStatMod; Activate and Deactivate run no
 * code.
 */
using UnityEngine;

public class WindSlash : Item
{
	public static string staticID = "WindSlash";
	internal BoolVarStatMod windSlashAvailable;
	Player.SkillState windSlashBasic;

	public WindSlash()
	{
		ID = staticID;

		windSlashAvailable = new BoolVarStatMod(ID, true, 10);
	}

	public override void Activate() { }

	public override void Deactivate() { }
}
