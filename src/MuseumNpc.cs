/*
 * Controls museum NPCs whose behaviour depends on myDialogID. HandleConditionalInteraction skips
 * or ends dialog steps for skills the interacting player already owns. Exiting grants the matching
 * skills to every active player. The final event NPC instead starts the adventure coroutine on the
 * Museum object's tutorial component. AssignSkillToPlayers fills the requested slot, falls back to
 * an empty slot when that one is taken, and shows a pickup notice with its key.
 */
using UnityEngine;

public class MuseumNpc : Npc
{
    bool skillAssigned;
    const string finalEventNpcID = "MuseumFinalEventNpc";
    MuseumTutorial museumTutorial;

    public override void Start()
    {
        base.Start();
        
        headLeftOffset = new Vector3(-0.0625f, 0, 0);

        if (myDialogID == finalEventNpcID)
        {
            // Requires a scene object named "Museum" with a MuseumTutorial component, because Find
            // returns null otherwise.
            museumTutorial = GameObject.Find("Museum").GetComponent<MuseumTutorial>();
            autoDisableNpc = true;
        }

        // When defaultXScale is -1, FacePlayer is called with an x 10 units left of the NPC.
        if (defaultXScale == -1)
            FacePlayer(transform.position.x - 10);
    }

    public override bool HandleConditionalInteraction()
    {
        switch (myDialogID)
        {
            case "MuseumWorker-Lobby":
                // In the Lobby, reaching index 1 while already owning Dash ends the dialog.
                if (CurrentDialogIndex == 1 && player.HasSkill(Player.DashState.staticID))
                {
                    playerLeavingDialog = true;
                    return true;
                }
                break;
            case "MuseumWorker-Arcana":
                // Arcana jumps to index 2 when WindSlashBasic is owned. Signature jumps to index 1
                // when ShootFireball is owned.
                if (CurrentDialogIndex == 0 && player.HasSkill(Player.WindSlashBasic.staticID))
                    CurrentDialogIndex = 2;
                break;
            case "MuseumWorker-Signature":
                if (CurrentDialogIndex == 0 && player.HasSkill(Player.ShootFireball.staticID))
                    CurrentDialogIndex = 1;
                break;
        }

        return false;
    }

    public override void Exiting()
    {
        // The check uses the interacting player, but the skills are granted to all active players,
        // each skipped if they already have the skill.
        switch (myDialogID)
        {
            case "MuseumWorker-Lobby":
                if (!player.HasSkill(Player.DashState.staticID))
                    AssignSkillToPlayers(Player.DashState.staticID, 1);
                break;
            case "MuseumWorker-Arcana":
                if (!player.HasSkill(Player.WindSlashBasic.staticID))
                {
                    AssignSkillToPlayers(Player.WindSlashBasic.staticID, 0);
                    AssignSkillToPlayers(Player.DashState.staticID, 1);
                    AssignSkillToPlayers(Player.ShootFireArc.staticID, 2);
                }
                break;
            case "MuseumWorker-Signature":
                if (!player.HasSkill(Player.ShootFireball.staticID))
                {
                    AssignSkillToPlayers(Player.WindSlashBasic.staticID, 0);
                    AssignSkillToPlayers(Player.DashState.staticID, 1);
                    AssignSkillToPlayers(Player.ShootFireArc.staticID, 2);
                    // Only the fireball in slot 3 passes setSig as true.
                    AssignSkillToPlayers(Player.ShootFireball.staticID, 3, true);
                }
                break;
            case "MuseumWorker-Course":
                // Course turns off autoTriggerDialog on exit.
                autoTriggerDialog = false;
                if (!player.HasSkill(Player.ShootFireball.staticID))
                {
                    AssignSkillToPlayers(Player.WindSlashBasic.staticID, 0);
                    AssignSkillToPlayers(Player.DashState.staticID, 1);
                    AssignSkillToPlayers(Player.ShootFireArc.staticID, 2);
                    AssignSkillToPlayers(Player.ShootFireball.staticID, 3, true);
                }
                break;
            case finalEventNpcID:
                museumTutorial.StartCoroutine(museumTutorial.StartAdventure());
                break;
        }

        // The switch reads player, so it runs before base.Exiting.
        base.Exiting();
    }

    public void AssignSkillToPlayers(string givenSkillID, int givenSlot = -1, bool setSig = false)
    {
        foreach (var player in GameController.activePlayers)
        {
            if (player == null)
                continue;

            if (player.HasSkill(givenSkillID))
                continue;

            // Slot -1 means any slot. A taken slot falls back to GetEmptySkillSlot, and a player
            // with no empty slot is skipped.
            if (givenSlot == -1 || player.assignedSkills[givenSlot] != null)
            {
                givenSlot = player.GetEmptySkillSlot();
                if (givenSlot == -1)
                    continue;
            }

            // setSig is passed for both trailing flags.
            player.AssignSkillSlot(givenSlot, givenSkillID, setSig, setSig);
            player.lowerHUD.cooldownUI.RefreshEntries();
            player.newItemNoticeUI.Display(TextManager.GetSkillName(givenSkillID), IconManager.GetSkillIcon(givenSkillID),
                CooldownUI.GetKeySpriteFromSkillSlot(givenSlot, player.inputDevice), true);
            // The Powerup sound plays once for each player who receives the skill.
            SoundManager.PlayAudio("Powerup");
        }
    }
}
