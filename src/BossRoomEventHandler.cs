/*
 * Runs a boss room from entry to exit. A player's floor-contact collider entering the trigger
 * pulls the party together, records everyone's health and starts BossIntro, which spawns the boss
 * and sets bossSpawned last. Update then waits for the boss to be gone or dead and runs BossOutro,
 * which sets bossDespawned once the boss object is destroyed. After that, Update calls HandlePvP
 * each frame. In co-op with two or more survivors it runs the StartPvP countdown and waits for a
 * single winner. Once HandlePvP returns false, ActivateExitPortal spawns the loot chest and the
 * exit portal.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Chaos;
using Chaos.TileMapExtensions;

public class BossRoomEventHandler : MonoBehaviour
{
    /// <summary>
    /// Left at Vector3.zero, BossIntro returns the camera to wherever it stood when the intro began
    /// instead of to this point.
    /// </summary>
    public Vector3 cameraLockPosition = Vector3.zero;
    /// <summary>
    /// When true, BossIntro takes the camera axis locks from the two override fields below instead
    /// of the controller's current HoriMoveOnly and VertMoveOnly.
    /// </summary>
    public bool overrideCameraLocks = false;
    /// <summary>
    /// Both override values are inverted before use, so true here yields vertOnly false in
    /// BossIntro.
    /// </summary>
    public bool overrideVertLockValue = false;
    public bool overrideHoriLockValue = false;
    /// <summary>
    /// An empty string means no sound plays when the room triggers.
    /// </summary>
    public string triggerSFX = string.Empty;

    /// <summary>
    /// Disabled on the first valid entry; its enabled state is what stops the intro from starting
    /// twice.
    /// </summary>
    protected Collider2D triggerCollider;
    protected GameObject triggerWall;
    protected Vector3 triggeredPosition;
    protected GameObject exitPortalPrefab;
    protected Vector3 exitPosition;

    /// <summary>
    /// Must be a key of bossPrefabFilePaths; Start looks it up with the indexer, so any other value
    /// throws KeyNotFoundException.
    /// </summary>
    public string bossID = "IceBoss";

    private Dictionary<string, string> bossPrefabFilePaths = new Dictionary<string, string> {
        { "IceBoss", "Assets/Prefabs/Bosses/IceBoss.prefab"},
        { "FireBoss", "Assets/Prefabs/Bosses/FireBoss.prefab"},
        { "EarthBoss", "Assets/Prefabs/Bosses/EarthBoss.prefab"},
        { "FinalBoss", "Assets/Prefabs/Bosses/FinalBoss.prefab"}
    };
    public Vector3 bossCameraOffset;
    protected GameObject bossPrefab;
    protected Vector3 bossSpawnPosition;
    /// <summary>
    /// Null until BossIntro instantiates it; once the Outro state destroys the boss, the object
    /// compares equal to null, which both Update and BossOutro rely on.
    /// </summary>
    protected Boss boss;
    protected bool bossSpawned = false;
    protected bool bossDefeated = false;
    protected bool bossDespawned = false;
    /// <summary>
    /// Seconds between the boss entering its Intro state and the intro dialog.
    /// </summary>
    public float bossSpawnDelay;
    public string bossIntroDialogID;
    public string bossVictoryDialogID;
    public bool useTriggerWall = true;
    protected int alivePlayerCount;
    /// <summary>
    /// pvpAttempted is set on the first HandlePvP call whatever the outcome, pvpStarted and
    /// pvpActive only if two or more players were alive then, and pvpActive clears again when one
    /// remains.
    /// </summary>
    protected bool pvpAttempted;
    protected bool pvpStarted;
    protected bool pvpActive;
    /// <summary>
    /// Keyed by playerID, filled as PvP begins and read back in ActivateExitPortal to undo the full
    /// heal StartPvP gives.
    /// </summary>
    protected Dictionary<int, int> playerOriginalHealthAmounts;
    /// <summary>
    /// Needs one entry per active player, since StartPvP indexes it by position in activePlayers;
    /// even positions face right, odd ones face left.
    /// </summary>
    public Vector3[] playerPvpStartLoc;
    protected bool exitSpawned = false;
    public string bossTreasureChestID = "TreasureChestBoss";

    /// <summary>
    /// Cached so the repeated one-second waits reuse a single yield instruction.
    /// </summary>
    private WaitForSeconds waitForOneSecond = new WaitForSeconds(1);
    /// <summary>
    /// Sized by the active player count but indexed by playerID, so IDs must run from 0 to count
    /// minus one.
    /// </summary>
    protected int[] playerStartHealthValues;
    public virtual void Awake()
    {
        // Instantiated only by ActivateExitPortal.
        this.exitPortalPrefab = ChaosBundle.Get("Assets/Prefabs/Environment/ExitPortal.prefab");     
    }
    public virtual void Start()
    {
        // Expects children named TriggerWall, ExitPosition and BossSpawnPosition; Transform.Find
        // returns null for a missing one, so the following access throws. The wall stays hidden
        // until the room triggers.
        this.triggerCollider = GetComponent<Collider2D>();
        this.triggerWall = this.transform.Find("TriggerWall").gameObject;
        this.triggerWall.SetActive(false);
        this.exitPosition = this.transform.Find("ExitPosition").position;

        this.bossPrefab = ChaosBundle.Get(bossPrefabFilePaths[bossID]);
        this.bossSpawnPosition = this.transform.Find("BossSpawnPosition").position;
    }

    public virtual void OnTriggerEnter2D(Collider2D col)
    {
        // Only a player's floor-contact children start the room; other player colliders touching
        // the trigger do nothing.
        if(col.gameObject.tag == "Player")
        {
            if(col.gameObject.name == "AllyFloorContact" || col.gameObject.name == "IgnoreFloorContact")
            {
                this.triggeredPosition = col.transform.position;

                // One player's floor contact collider can trigger this multiple times in a row if the
                //  player gets cornered in the wall trigger door due to looping boss intros after PvP
                if (!this.triggerCollider.enabled)
                {
                    return;
                }
                // Turned off before any other work so later contacts in this or following frames
                // return at the check above.
                this.triggerCollider.enabled = false;
                if (this.triggerSFX != string.Empty)
                {
                    SoundManager.PlayAudio(this.triggerSFX);
                }

                if (this.useTriggerWall)
                {
                    this.triggerWall.SetActive(true);
                }

                // trigger collider and boss camera intro only happen once
                // player(s) and boss spawn during intro
                this.playerStartHealthValues = new int[GameController.activePlayers.Length];
                // The floor-contact collider is a child of the player, so the Player component is
                // read from its parent.
                int triggererID = col.transform.parent.gameObject.GetComponent<Player>().playerID;
                foreach (Player player in GameController.activePlayers)
                {
                    if (player.playerID != triggererID)
                    {
                        // Dead players stay where they are; living ones are pulled to the
                        // triggering player, and if that teleport fails a second try is made with
                        // different flags.
                        if (!player.fsm.currentStateName.Contains("Dead"))
                        {
                            if (!player.TeleportToPartner(triggererID))
                            {
                                // if below teleport failed b/c one guy got stuck, should try again w/o checking for stuck habitats
                                player.TeleportToPartner(triggererID, true, false);
                            }
                        }
                    }

                    // since respawn logic can't find checkpoint atm because colliders are gone
                    player.lastCheckpoint = this.transform.position;

                    // Compared with end-of-fight health in CheckForPerfectFight.
                    this.playerStartHealthValues[player.playerID] = player.health.CurrentHealthValue;
                }
                StartCoroutine(BossIntro());
            }
        }
    }

    public virtual void Update()
    {
        // Nothing to watch before the intro finishes, and nothing left to do once the exit exists.
        if (!this.bossSpawned || this.exitSpawned)
        {
            return;
        }
        // fsm not reset after PvP despite old boss not being destroyed
        if (this.boss == null || this.boss.fsm.currentStateName.Contains("Dead"))
        {
            // The outro starts only if at least one player is still alive, so a full wipe never
            // counts as a victory; with no active players both counts stay 0 and the outro never
            // starts.
            int teamDeathCount = 0;
            int teamHeadcount = 0;
            foreach (Player player in GameController.activePlayers)
            {
                ++teamHeadcount;
                if (player.fsm.currentStateName.Contains("Dead"))
                {
                    ++teamDeathCount;
                }
            }
            if (!this.bossDefeated && teamDeathCount != teamHeadcount)
            {
                this.bossDefeated = true;
                StartCoroutine(BossOutro());
            }
            else if (this.bossDespawned)
            {
                // Reached only after BossOutro finishes; while HandlePvP reports a running duel
                // the exit waits, and exitSpawned is set before the coroutine starts so it runs
                // once.
                if (!HandlePvP())
                {
                    if (!this.exitSpawned)
                    {
                        this.exitSpawned = true;
                        StartCoroutine(ActivateExitPortal());
                    }
                }
            }
        }
    }

    // returns whether to disable other logic while waiting for PvP logic to finish
    public virtual bool HandlePvP()
    {
        // Example: co-op on, first call with two alive starts PvP and returns true; a later call
        // with one alive ends it, records the winner and returns false; every call after that
        // returns here. With co-op off it returns false at once so the exit opens.
        if (!GameController.coopOn || (this.pvpAttempted && !this.pvpActive))
        {   // coop off or all players dead
            return false;
        }
        // check for 2+ alive players
        this.alivePlayerCount = 0;
        foreach (Player player in GameController.activePlayers)
        {
            if (!player.fsm.currentStateName.Contains("Dead"))
            {
                ++this.alivePlayerCount;
            }
        }
        if (!this.pvpAttempted)
        {
            this.pvpAttempted = true;
            // With one survivor pvpActive stays false, this call returns false, and Update spawns
            // the exit right away.
            if (this.alivePlayerCount > 1)
            {
                this.playerOriginalHealthAmounts = new Dictionary<int, int>();
                foreach (Player player in GameController.activePlayers)
                {
                    // Saved before StartPvP heals everyone to full.
                    this.playerOriginalHealthAmounts[player.playerID] = (int) player.health.healthStat.CurrentValue;
                }

                StartCoroutine(StartPvP());
                this.pvpStarted = true;
                this.pvpActive = true;
            }
        }
        // check for pvp win condition
        else if (this.pvpActive && this.alivePlayerCount < 2)
        {
            this.pvpActive = false;

            // some settling time, no need to unfreeze, unpause, or reset timescale (turn off PvP mode instead, let exit activation run its course)
            TimeScaleController.StandardFreezeIntoEaseOutTimeScale();

            // alive player == winner
            foreach (Player player in GameController.activePlayers)
            {
                if (!player.fsm.currentStateName.Contains("Dead"))
                {
                    // The first living player in activePlayers order is recorded as winner.
                    RunData.SetPvpWinner(player.playerID);
                    break;
                }
            }
        }
        // True only while a duel runs, which holds back the exit in Update.
        return this.pvpActive;
    }

    public virtual IEnumerator BossIntro()
    {
        bool skipIntro = false;
        CameraController cameraController = GameController.cameraController;

        Vector3 originalCameraPosition = cameraLockPosition == Vector3.zero ? cameraController.transform.position : cameraLockPosition;
        // With overrideCameraLocks true and overrideHoriLockValue true, horiOnly is false; with
        // overrideCameraLocks false the controller's current locks are kept for the pan back.
        bool horiOnly = overrideCameraLocks ? !overrideHoriLockValue : cameraController.HoriMoveOnly;
        bool vertOnly = overrideCameraLocks ? !overrideVertLockValue : cameraController.VertMoveOnly;

        if (!skipIntro)
        {
            // Players freeze and the camera pans over two seconds to the spawn point plus
            // bossCameraOffset before the boss appears.
            GameController.PauseAllPlayers(true);
            cameraController.OverrideAndMoveCameraToLocation(null, this.bossSpawnPosition + this.bossCameraOffset, 2f, false, true, true, true);

            yield return waitForOneSecond;
        }

        // initial boss set up
        this.boss = Instantiate(bossPrefab, this.bossSpawnPosition, Quaternion.identity).GetComponent<Boss>();
        // Invulnerable and without damage numbers until the intro ends, so shots during the
        // cutscene do nothing.
        boss.health.invulnerable = true;
        boss.health.showDamageNumbers = false;
        yield return null;

        // boss intro - enter intro state, boss spawn, teleport in, dialog, outro
        if (!skipIntro)
        {
            boss.fsm.ChangeState("Intro");
            yield return new WaitForSeconds(this.bossSpawnDelay);
            // boss tells player to stop shooting
            while (!GameUI.dialogManager.HandleDialog(this.bossIntroDialogID, true))
            {
                yield return null;
            }
            boss.ExitIntro();
            yield return new WaitForSeconds(0.5f);
            cameraController.OverrideAndMoveCameraToLocation(null, originalCameraPosition, 2f, false, true, horiOnly, vertOnly);
            yield return waitForOneSecond;
            // After a fixed one-second wait, the pan back is waited out by polling
            // overrideCameraUpdate.
            while(cameraController.overrideCameraUpdate)
            {
                yield return null;
            }
        }

        GameController.PauseAllPlayers(false);

        boss.fsm.ChangeState(boss.fsm.defaultStateName);
        boss.health.invulnerable = false;
        boss.health.showDamageNumbers = true;

        // Set last, so Update only checks the boss's state once it is fighting and vulnerable.
        this.bossSpawned = true;
        SoundManager.PlayBGM("Boss");
    }

    public virtual IEnumerator BossOutro()
    {
        // boss invulnerable during the outro
        boss.health.invulnerable = true;
        boss.health.showDamageNumbers = false;

        // Runs before the dialog and outro so the health comparison reflects the fight's end.
        CheckForPerfectFight();

        GameController.stageTitleUI.AnnounceVictory();
        yield return waitForOneSecond;
        SoundManager.PlayBGM(string.Empty);

        // boss victory dialog and outro
        GameController.PauseAllPlayers(true);
        while (!GameUI.dialogManager.HandleDialog(this.bossVictoryDialogID, true))
        {
            yield return null;
        }
        boss.fsm.ChangeState("Outro");
        // Waits until the boss object is destroyed; only then can Update move on to the PvP or
        // exit step.
        while(this.boss != null)
        {
            yield return null;
        }
        this.bossDespawned = true;
        GameController.PauseAllPlayers(false);
    }

    public virtual IEnumerator StartPvP()
    {
        // PvP Announcement
        GameController.stageTitleUI.Announce(TextManager.GetUIText("bossRoom-pvpWait"), 2f, 60, Color.red, null, false, 1f, 0f, false, StageTitleUI.redOutlineColor);
        // Waits for any time-scale delay to end before the countdown timings start.
        while (TimeScaleController.delayInProgress)
        {
            yield return null;
        }
        yield return new WaitForSeconds(3f);
        // temporarily disable player equip in case someone tries to run off and dive behind the trigger door during this cutscene
        foreach (Player player in GameController.activePlayers)
        {
            player.lowerHUD.disableEquipMenu = true;
        }
        // dumb clear the notice message queue so boss defeat message (usually the the first) doesn't display for however long and gum things up
        GameUI.BroadcastNoticeMessage(" ");
        GameController.stageTitleUI.Announce(TextManager.GetUIText("bossRoom-pvpReady"), 2f, 60, Color.red, null, false, 1f, 0f, false, StageTitleUI.redOutlineColor);

        // no player tracking until Pvp starts
        GameController.cameraController.disablePlayerTracking = true;

        // position Pvp-start camera
        Vector3 pvpStartCameraPosition = new Vector3(0, 0, GameController.cameraController.transform.position.z);
        int teamCount = 0;
        foreach (Vector3 playerLoc in this.playerPvpStartLoc)
        {
            ++teamCount;
            pvpStartCameraPosition.x += playerLoc.x;
            pvpStartCameraPosition.y += playerLoc.y;
        }
        if (teamCount > 0)
        {
            pvpStartCameraPosition.x /= teamCount;
            pvpStartCameraPosition.y /= teamCount;
        }
        GameController.cameraController.transform.position = pvpStartCameraPosition;

        // position players to specific locations and sides based on player id
        GameController.PauseAllPlayers(true);
        int teamIndex = 0;
        foreach (Player player in GameController.activePlayers)
        {
            player.health.invulnerable = true;
            // Each player is healed to full and kept invulnerable, loses overdrive and cooldowns,
            // and ghost spawning is turned off until ActivateExitPortal restores it.
            player.health.RestoreHealth((int) player.health.healthStat.ModifiedValue, false, true, false);
            player.spawnGhostOnDeath = false;
            player.OverdriveProgress = 0f;
            player.ToggleOverdriveEffects(false);
            player.ResetPlayerCooldowns(false);
            player.facingDirection = teamIndex % 2 == 0 ? FacingDirection.Right : FacingDirection.Left;
            player.transform.position = this.playerPvpStartLoc[teamIndex];
            Player.SpawnAllyPortal(this.playerPvpStartLoc[teamIndex]);
            ++teamIndex;
        }

        // Countdown: 3 s, "3", 1 s, "2", 0.4 s and a swing, 0.6 s, "1" and a swing, 1 s, then the
        // fight banner.
        yield return new WaitForSeconds(3f);
        GameController.stageTitleUI.Announce("3", 0f, 90, Color.white, null, false, 1f, 0f, true);
        SoundManager.PlayAudio("Woosh");

        yield return waitForOneSecond;
        GameController.stageTitleUI.Announce("2", 0f, 100, Color.white, null, false, 1f, 0f, true);
        SoundManager.PlayAudio("Woosh");

        yield return new WaitForSeconds(0.4f);
        foreach (Player player in GameController.activePlayers)
        {
            player.anim.Play("ForehandRight");
        }

        yield return new WaitForSeconds(0.6f);
        GameController.stageTitleUI.Announce("1", 0f, 110, Color.white, null, false, 1f, 0f, true);
        foreach (Player player in GameController.activePlayers)
        {
            player.anim.Play("BackhandRight");
        }
        SoundManager.PlayAudio("Woosh");

        yield return waitForOneSecond;
        SoundManager.PlayBGM("Boss");
        GameController.stageTitleUI.AnnounceFight();
        CameraController.ShakeCamera(0.75f, false);
        yield return Globals.waitForQuarter;

        // Control returns only once AnimIsPlaying(0.8f) reports false; then invulnerability ends,
        // PvP mode goes on and the equip menu is enabled again.
        while (GameController.stageTitleUI.AnimIsPlaying(0.8f))
        {
            yield return null;
        }
        foreach (Player player in GameController.activePlayers)
        {
            player.health.invulnerable = false;
        }
        GameController.PauseAllPlayers(false);
        GameController.cameraController.disablePlayerTracking = false;
        SoundManager.PlayAudio("MetalBell");
        GameController.TogglePvpMode(true);
        foreach (Player player in GameController.activePlayers)
        {
            player.lowerHUD.disableEquipMenu = false;
        }
        yield break;
    }

    public virtual IEnumerator ActivateExitPortal()
    {
        SoundManager.PlayBGM(string.Empty);
        // The chest appears where the boss spawned and uses bossTreasureChestID as its loot table.
        Instantiate(TreasureChest.Prefab, this.bossSpawnPosition, Quaternion.identity).GetComponent<TreasureChest>().lootTableName = this.bossTreasureChestID;
        SoundManager.PlayAudio("StageVictory");

        // PvP mode is turned off whenever a duel was considered, even if it never started; the
        // revive and health restore below follow only an actual duel.
        if (this.pvpAttempted)
        {
            GameController.TogglePvpMode(false);
        }

        if (this.pvpStarted)
        {
            GameController.stageTitleUI.AnnounceVictory();
            yield return new WaitForSeconds(1.5f);

            // back to normal dual avatar style
            foreach (Player player in GameController.activePlayers)
            {
                if (player.fsm.currentStateName.Contains("Dead"))
                {
                    // Dead duel losers are reset, and everyone's health goes back to its pre-duel
                    // value from playerOriginalHealthAmounts.
                    player.ResetPlayer(false, false, true, true);
                }
                player.health.healthStat.CurrentValue = playerOriginalHealthAmounts[player.playerID];
                player.spawnGhostOnDeath = true;
            }
            yield return new WaitForSeconds(1.5f);
        }

        // The portal appears after the post-duel waits, or immediately when there was no duel.
        Instantiate(this.exitPortalPrefab, this.exitPosition, Quaternion.identity);
        yield return null;
    }

    public virtual void CheckForPerfectFight()
    {
        // perfect is set to true for each player and cleared at the first one below their start
        // health, e.g. 100 then 100 passes, 100 then 90 fails; with no active players it stays
        // false.
        bool perfect = false;
        foreach (Player player in GameController.activePlayers)
        {
            perfect = true;
            if (player.health.CurrentHealthValue < this.playerStartHealthValues[player.playerID])
            {
                perfect = false;
                break;
            }
        }
        if (perfect)
        {
            AchievementManager.UnlockAchievement(Achievement.PerfectBoss);
        }   
    }
}
