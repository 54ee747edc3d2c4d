/*
 * Runs the final boss room, extending BossRoomEventHandler. Start locates the boss and keeps it
 * invulnerable. BossIntro lights the torches, walks the players up, plays the intro dialog, runs
 * SummonArena and then hands control to the boss. Update polls every frame once bossSpawned is
 * set: when the boss is gone or in a Dead state and not every player is dead, it either starts
 * ChaosIntro once, if the boss is in chaos mode, or declares victory and starts BossOutro. After
 * BossOutro sets bossDespawned and HandlePvP returns false, ActivateExitPortal fades the players
 * out and opens the Ending summary.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class FinalBossRoomEventHandler : BossRoomEventHandler {
    /// <summary>
    /// Set by casting boss at the very end of BossIntro, so it stays null until then and the chaos
    /// branch in Update cannot fire earlier.
    /// </summary>
    private FinalBoss finalBoss;
    /// <summary>
    /// The boss can stay in a Dead state across several frames, so this flag keeps ChaosIntro from
    /// starting more than once.
    /// </summary>
    private bool secondFormStarted;

    public Light stageLight;
    public GameObject lightContainer;
    public string bossChaosIntroDialogID;

    public override void Start () {
        base.Start();
        // An object named "FinalBoss" with a FinalBoss component must exist when Start runs;
        // otherwise the lookup throws before the health flags are set.
        boss = GameObject.Find("FinalBoss").GetComponent<FinalBoss>();
        // The boss takes no damage until the last steps of BossIntro clear this flag.
        boss.health.invulnerable = true;
        boss.health.showDamageNumbers = false;
    }

    public override void Update () {
        if(bossSpawned && !exitSpawned) {
            // A destroyed Unity object compares equal to null, so this catches both a removed boss
            // and one in a Dead state.
            if(boss == null || boss.fsm.currentStateName.Contains("Dead")) {
                int deadPlayerCount = 0;
                int totalPlayerCount = 0;
                foreach(Player player in GameController.activePlayers) {
                    totalPlayerCount++;
                    if(player.fsm.currentStateName.Contains("Dead")) {
                        deadPlayerCount++;
                    }
                }

                // With no active players, both counts are 0 and equal, so neither the victory path
                // nor the chaos path runs.
                if(!bossDefeated && deadPlayerCount != totalPlayerCount) {
                    if(finalBoss != null && finalBoss.chaosMode) {
                        if(!secondFormStarted) {
                            secondFormStarted = true;
                            StartCoroutine(ChaosIntro());
                        }
                    } else {
                        bossDefeated = true;
                        GameController.stageTitleUI.AnnounceVictory();
                        StartCoroutine(BossOutro());
                    }
                    // Returning here keeps the exit logic from running in the same frame that
                    // victory or the second form begins.
                    return;
                }

                // Waits for BossOutro to finish and set bossDespawned before PvP handling or the
                // exit can start.
                if(!bossDespawned) {
                    return;
                }

                if(HandlePvP()) {
                    return;
                }

                if(!exitSpawned) {
                    // The flag is set before the coroutine starts so that the outer check stops
                    // any later frame from starting a second portal sequence.
                    exitSpawned = true;
                    StartCoroutine(ActivateExitPortal());
                }
            }
        }
    }

    /// <summary>
    /// Starts the chaos second form: it drops a HealthCrystal 2.5 units above the spawn point,
    /// waits for the dialog to finish, holds the Intro state for 3.15 s and then restores the boss
    /// to its default state and makes it vulnerable again.
    /// </summary>
    public IEnumerator ChaosIntro() {
        boss.health.invulnerable = true;
        boss.health.showDamageNumbers = false;
        GameController.PauseAllPlayers(true);
        Instantiate(HealthCrystal.Prefab, bossSpawnPosition + Vector3.up * 2.5f, Quaternion.identity);

        // HandleDialog is called again on every frame until it returns true.
        while(!GameUI.dialogManager.HandleDialog(bossChaosIntroDialogID, true)) {
            yield return null;
        }
        boss.fsm.ChangeState("Intro");
        yield return new WaitForSeconds(3.15f);

        GameController.PauseAllPlayers(false);
        boss.fsm.ChangeState(boss.fsm.defaultStateName);
        boss.health.invulnerable = false;
        boss.health.showDamageNumbers = true;
        bossSpawned = true;
    }

    /// <summary>
    /// Runs nested inside BossIntro, which waits for it to finish. It times the shake 0.23 s into
    /// the slam animation, switches on the arena tiles, hides the stage objects and dissolves the
    /// throne.
    /// </summary>
    public IEnumerator SummonArena() {
        boss.anim.Play("GroundSlamDownHoodless");
        yield return new WaitForSeconds(0.23f);

        CameraController.ShakeCamera();
        SoundManager.PlayBGM("FinalBoss");
        SoundManager.PlayAudio("ChaosLightningCrackle", pitch: 1);
        SoundManager.PlayAudio("ChaosFormLong", pitch: 1);

        //Enable the Final boss arena
        foreach(Transform tileObject in GameObject.Find("FinalBossArena").transform) {
            tileObject.gameObject.SetActive(true);
        }

        //Disable the camera room's stage object since we are reusing this room
        GameObject.Find("FinalBossStageObjects").SetActive(false);

        //Pull the throne out of the wall and dissolve it
        SpriteRenderer throneRenderer = GameObject.Find("FinalBossWalkup").GetComponentInChildren<SpriteRenderer>();
        SpriteRenderer throneOverlayRenderer = throneRenderer.transform.Find("FinalBossWalkupOverlay").GetComponentInChildren<SpriteRenderer>();
        // Unity's Renderer.material returns this renderer's own material instance, so the dissolve
        // values set below change only the throne.
        Material throneMat = throneRenderer.material;
        throneOverlayRenderer.enabled = false;

        float dissolveAmount = 0;
        throneMat.SetFloat("_FlashAmount", 1);
        yield return new WaitForSeconds(0.016f);

        stageLight.intensity = 0.4f;
        lightContainer.SetActive(false);

        // Each step adds 0.025 and waits 0.025 s, so a full dissolve takes about 40 steps, roughly
        // one second. The flash, 1 - 4d, falls to 0 once d reaches 0.25, which is about the first
        // 10 steps.
        while(dissolveAmount < 1) {
            dissolveAmount += 0.025f;
            throneMat.SetFloat("_DissolveAmount", dissolveAmount);
            throneMat.SetFloat("_FlashAmount", Mathf.Clamp(1 - dissolveAmount*4, 0, 1));
            yield return new WaitForSeconds(0.025f);
        }

        // Floating-point sums of 0.025 may not land exactly on 1, so the final values are set
        // explicitly.
        throneMat.SetFloat("_DissolveAmount", 1);
        throneMat.SetFloat("_FlashAmount", 0);

        boss.anim.Play("StandUpHoodless");
    }

    public override IEnumerator BossIntro() {

        // Set to false and never changed, so every step guarded by it runs.
        bool skipIntro = false;

        //Save off camera shot information
        CameraController camController = GameController.cameraController;
        // Saves the camera lock state to restore after the intro. With overrideCameraLocks set,
        // the inverse of the override value is used.
        bool horiOnly = (overrideCameraLocks?!overrideHoriLockValue:camController.HoriMoveOnly);
        bool vertOnly = (overrideCameraLocks?!overrideVertLockValue:camController.VertMoveOnly);

        // The 14 torches are 7 rows named TorchRow0L/R through TorchRow6L/R. The loop index i = 0,
        // 2, …, 12 maps to row i/2, with the left torch at even slots and the right torch at odd
        // slots.
        int torchCount = 14;
        Torch[] torches = new Torch[torchCount];
        Torch[] finalTorches = new Torch[4];

        GameObject lightsObj = GameObject.Find("Lights");
        finalTorches[0] = lightsObj.transform.Find("TorchCornerL").GetComponent<Torch>();
        finalTorches[1] = lightsObj.transform.Find("TorchCornerR").GetComponent<Torch>();
        finalTorches[2] = lightsObj.transform.Find("WallTorchL").GetComponent<Torch>();
        finalTorches[3] = lightsObj.transform.Find("WallTorchR").GetComponent<Torch>();
        for(int i = 0; i < torchCount; i += 2) {
            torches[i] = lightsObj.transform.Find("TorchRow" + (i/2) + "L").GetComponent<Torch>();
            torches[i + 1] = lightsObj.transform.Find("TorchRow" + (i/2) + "R").GetComponent<Torch>();
        }

        if(!skipIntro) {
            GameController.PauseAllPlayers(true);

            //Move the camera slowly towards the boss
            camController.OverrideAndMoveCameraToLocation(targetLoc: bossSpawnPosition + bossCameraOffset, duration: 1.5f, horiLockStatus: true, vertLockStatus: true);

            //While the camera is transitioning, make the player's run up and off the screen
            for(int i = 0; i < GameController.activePlayers.Length; i++) {
                GameController.activePlayers[i].anim.Play("RunUp");
            }

            //Turn the lights on one by one
            for(int i = torchCount - 1; i > 0; i -= 2) {
                torches[i].Toggle(true);
                torches[i - 1].Toggle(true);
                SoundManager.PlayAudioWithDistance("MageFireballRelease", torches[i].transform.position);
                yield return new WaitForSeconds(0.07f);
            }
            yield return new WaitForSeconds(0.07f);
            // The corners and WallTorchL (indices 0 to 2) light in the same frame. The pause after
            // index 2 delays only WallTorchR, and the sound plays for indices 0 and 2.
            for(int i = 0; i < 4; i++) {
                finalTorches[i].Toggle(true);
                if(i%2 == 0) {
                    SoundManager.PlayAudioWithDistance("MageFireballRelease", finalTorches[i].transform.position);
                }
                if(i == 2) {
                    yield return new WaitForSeconds(0.07f);
                }
            }
            
            Vector2[] targetPos = new Vector2[GameController.activePlayers.Length];
            for(int i = 0; i < GameController.activePlayers.Length; i++) {
                // Each target is 5 units above where that player stands at this moment.
                targetPos[i] = GameController.activePlayers[i].transform.position + Vector3.up*5;
            }
            bool moveDone = false;
            float maxTimeElapsed = 5;
            float timeElapsed = 0;
            // moveDone takes the value returned for the last player checked in each frame.
            // timeElapsed, summed from Time.deltaTime, ends the walk after 5 s regardless.
            while(!moveDone) {
                if(timeElapsed >= maxTimeElapsed) {
                    moveDone = true;
                    yield return null;
                    break;
                }
                for(int i = 0; i < GameController.activePlayers.Length; i++) {

                    moveDone = GameController.activePlayers[i].movement.MoveToTarget(targetPos[i], maxSpeed: 9);
                }
                timeElapsed += Time.deltaTime;
                yield return null;
            }

            foreach(Player player in GameController.activePlayers) {
                player.anim.Play("IdleUp");
            }
        }

        boss.health.invulnerable = true;
        boss.health.showDamageNumbers = false;
        boss.healthBar.SetName(boss.BossDisplayName);
        boss.healthBar.FadeIn();
        yield return null;

        if(!skipIntro) {
            //Play the Boss's ground slam animation
            boss.fsm.ChangeState("Intro");
            // bossSpawnDelay is inherited and gives the slam animation time to play before the
            // dialog.
            yield return new WaitForSeconds(bossSpawnDelay);

            //Handle the Boss intro dialog
            while(!GameUI.dialogManager.HandleDialog(bossIntroDialogID, true)) {
                yield return null;
            }
            yield return new WaitForSeconds(1);
        }

        // Yielding the enumerator runs SummonArena to completion before the camera moves back.
        yield return SummonArena();

        //Following Boss Intro: Camera moves back to scan the players
        camController.OverrideAndMoveCameraToLocation(targetLoc: GameController.GetPlayerPositionAverage(), 
                                                        duration: 1.5f, 
                                                        horiLockStatus:horiOnly, 
                                                        vertLockStatus:vertOnly);
        // Waits until the camera controller finishes its override move.
        while(camController.overrideCameraUpdate) {
            yield return null;
        }

        //Enable the Boss
        GameController.PauseAllPlayers(false);
        boss.enabled = true;
        // One frame passes between enabling the boss component and switching its state.
        yield return null;
        boss.fsm.ChangeState(boss.fsm.defaultStateName);
        boss.health.invulnerable = false;
        boss.health.showDamageNumbers = true;
        bossSpawned = true;
        SoundManager.PlayBGM("FinalBoss");
        // The cast yields null if boss is not a FinalBoss; Update then never takes the chaos path.
        finalBoss = boss as FinalBoss;
    }

    /// <summary>
    /// Handles the defeat: it keeps the boss invulnerable, checks for a perfect fight, plays the
    /// victory dialog, switches the boss to Outro and sets bossDespawned only after the boss object
    /// is gone.
    /// </summary>
    public override IEnumerator BossOutro() {
        boss.health.invulnerable = true;
        boss.health.showDamageNumbers = false;
        CheckForPerfectFight();
        GameController.stageTitleUI.AnnounceVictory();
        yield return new WaitForSeconds(1);

        SoundManager.PlayBGM(string.Empty);
        GameController.PauseAllPlayers(true);

        //Handle the Boss victory dialog
        while(!GameUI.dialogManager.HandleDialog(bossVictoryDialogID, true, true, 0.5f)) {
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);

        //Play the Boss's death animation
        boss.fsm.ChangeState("Outro");
        // Only a destroyed boss object ends this loop; until then Update cannot reach the exit
        // portal.
        while(boss != null) {
            yield return null;
        }
        yield return new WaitForSeconds(0.25f);

        this.bossDespawned = true;
    }

    /// <summary>
    /// When PvP took place, it first revives dead players and restores each player's health from
    /// playerOriginalHealthAmounts, indexed by playerID. It then fades to black, sends each player
    /// off through a portal effect 0.15 s apart and opens the Ending summary.
    /// </summary>
    public virtual IEnumerator ActivateExitPortal() {
        SoundManager.PlayBGM(string.Empty);

        if(pvpAttempted) GameController.TogglePvpMode(false);

        if(pvpStarted) {
            GameController.stageTitleUI.AnnounceVictory();
            yield return new WaitForSeconds(1.5f);

            //Resurrect and heal all PLayers
            foreach(Player player in GameController.activePlayers) {
                if(player.fsm.currentStateName.Contains("Dead")) {
                    player.ResetPlayer(false, false, true, true);
                }
                player.health.healthStat.CurrentValue = playerOriginalHealthAmounts[player.playerID];
                player.spawnGhostOnDeath = true;
            }
            yield return new WaitForSeconds(1.5f);
        }


        //Play final departure effects
        yield return new WaitForSeconds(1.5f);
        GameController.overlayEffects.anim.Play("FadeToBlack");
        yield return new WaitForSeconds(0.33f);
        GameController.PauseAllPlayers(true);
        foreach(Player player in GameController.activePlayers) {
            AnimEffect effect = PoolManager.GetPoolItem<AnimEffect>("ChaosPortal");
            // Each portal effect gets a random Z rotation between 0 and 360 degrees.
            effect.Play(player.hurtBoxTransform.position, "Depart",0,Vector2.zero,0.75f,1,new Vector3(0,0,UnityEngine.Random.Range(0f,360f)));
            player.Hide();
            SoundManager.PlayAudioWithDistance("Teleport", player.transform.position, null, 24, 0.075f);
            yield return new WaitForSeconds(0.15f);
        }
        yield return new WaitForSeconds(1.5f);

        //Send to Ending summary
        GameController.levelSummary.Activate("Ending");
    }
}
