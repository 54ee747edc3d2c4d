/*
 * Builds the end-of-run museum scene from the winning player's run record, then plays a scripted
 * wake-up sequence. Start fetches the winner record once. If it exists, Start fills the statue,
 * painting, spell-room and relic-room sprites, the co-op display and the run clock; if not, the
 * scene keeps its authored sprites. Update waits until loading has finished and a player is
 * active, then starts the WakeUpPlayers coroutine and gives every player the fixed museum skill
 * set. The coroutine pauses players, runs two NPC dialogs around a get-up animation and unpauses
 * them, after which Update switches the component off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Chaos;
using Chaos.AnimatorExtensions;

public class Epilogue : MonoBehaviour
{

    /// <summary>
    /// Run record of the winner, fetched once in Start; the Load methods that read it only run
    /// after Start's null check has passed.
    /// </summary>
    PlayerRunData winnerData;
    public Transform outfitSpriteTrans;
    public Transform relicSpriteTrans;
    public Transform startBasicSpriteTrans;
    public Transform startDashSpriteTrans;
    public Transform startStandardSpriteTrans;
    public Transform startSigntaureSpriteTrans;
    /// <summary>
    /// Scratch fields shared by the loader methods; each method overwrites them before reading, so
    /// their values mean nothing between calls.
    /// </summary>
    Transform tempTrans;
    SpriteRenderer tempSR;
    int tempCount;
    public Sprite paintingCoveredSprite;
    public SpriteRenderer[] npcPaintingSprites;
    public Sprite spellCoveredSprite;
    public SpriteRenderer[] spellRoomGlassSprites;
    public SpriteRenderer[] spellRoomIconSprites;
    int spellRoomCount;
    /// <summary>
    /// Number of podium slots, looked up as Relic0 through Relic11; relic lists longer than this
    /// are cut to the first twelve.
    /// </summary>
    int relicRoomCount = 12;
    public Transform[] relicRoomTrans;
    public Transform otherStatuesTrans;
    public Transform otherDataTrans;
    public Transform otherOutfitSpriteTrans;
    public Transform otherRelicSpriteTrans;
    public Transform otherSignatureSpriteTrans;
    public Npc epilogueWorkerNpc;
    /// <summary>
    /// Done is set as the coroutine's last step and makes Update turn the component off; started
    /// keeps Update from launching the coroutine again on later frames.
    /// </summary>
    bool wakeUpEventDone;
    bool wakeUpEventStarted;

    void Start()
    {
        winnerData = RunData.GetWinnerData();
        // With no winner record, nothing is loaded and the scene keeps its authored sprites, but
        // Update still runs the wake-up sequence and skill assignment.
        if (winnerData == null)
        {
            return;
        }
        LoadStartOutfit();
        LoadStartRelic();
        LoadStartSpells();
        LoadNpcSprites();
        LoadSpellRoom();
        LoadRelicRoom();
        // The partner's record is found from the winner's player ID; LoadCoopRoom hides the co-op
        // display when that lookup gives null.
        LoadCoopRoom(RunData.GetOtherData(winnerData.playerID));
        SetRunTimeClock();
    }

    void Update()
    {
        if (wakeUpEventDone)
        {
            enabled = false;
            return;
        }

        // Waiting for at least one active player matters because WakeUpPlayers reads
        // activePlayers[0] straight away.
        if (!wakeUpEventStarted && !LoadingScreen.loading && GameController.activePlayers.Length > 0)
        {
            wakeUpEventStarted = true;
            StartCoroutine(WakeUpPlayers());
            LoadPlayerMuseumSpells();
        }

    }

    IEnumerator WakeUpPlayers()
    {
        // Both forced dialogs are opened on this first active player.
        Player activePlayer = GameController.activePlayers[0];


        GameController.PauseAllPlayers(true);

        foreach (Player player in GameController.activePlayers)
        {
            // Normalized time 1 jumps to the last frame of the clip, so players start already
            // lying down rather than playing the fall.
            player.anim.Play("DeadDown", -1, 1);
        }

        yield return new WaitForSeconds(1);


        epilogueWorkerNpc.myDialogID = "MuseumWorkerEpilogue-Landing0";
        epilogueWorkerNpc.ForcePlayerActivation(activePlayer);

        // A frame passes before polling dialogInProgress, giving the forced activation time to
        // open its dialog before the loop checks it.
        yield return null;

        while (DialogManager.dialogInProgress)
        {
            yield return null;
        }

        // Only the last player's animator is kept; the get-up wait below polls that one animator
        // for all players.
        Animator playerAnim = null;
        foreach (Player player in GameController.activePlayers)
        {
            player.anim.Play("GetUp", -1, 0);
            playerAnim = player.anim;
        }

        yield return null;

        // Polls each frame until the kept animator's AnimPlayed(1) check passes, then waits a
        // further third of a second before the second dialog.
        while (!playerAnim.AnimPlayed(1))
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.33f);

        epilogueWorkerNpc.myDialogID = "MuseumWorkerEpilogue-Landing1";
        epilogueWorkerNpc.enabled = true;
        epilogueWorkerNpc.ForcePlayerActivation(activePlayer);
        SoundManager.PlayBGM("Credits");
        yield return null;

        while (DialogManager.dialogInProgress)
        {
            yield return null;
        }

        // Players regain control only after the second dialog closes.
        GameController.PauseAllPlayers(false);

        wakeUpEventDone = true;

        yield break;
    }

    /// <summary>
    /// Converts GameController.lastTotalTime, in seconds, into the three two-digit fields under
    /// PlayerData/DigitalClock/Time. For example, 3725 seconds shows 01:02:05. TimeSpan.Hours is
    /// the hour part within a day, so whole days are dropped: 90000 seconds shows 01:00:00.
    /// </summary>
    void SetRunTimeClock()
    {
        tempTrans = transform.Find("PlayerData/DigitalClock/Time");
        TimeSpan tempTime = TimeSpan.FromSeconds(GameController.lastTotalTime);
        tempTrans.Find("Hours").GetComponent<Text>().text = string.Format("{0:D2}", Mathf.Clamp(tempTime.Hours, 0, 99));
        tempTrans.Find("Minutes").GetComponent<Text>().text = string.Format("{0:D2}", Mathf.Clamp(tempTime.Minutes, 0, 59));
        tempTrans.Find("Seconds").GetComponent<Text>().text = string.Format("{0:D2}", Mathf.Clamp(tempTime.Seconds, 0, 59));
    }

    /// <summary>
    /// Overwrites slots 0 to 3 on every non-null active player with fixed skills, passing two extra
    /// true flags for slot 3. It then refreshes each player's cooldown HUD so the new assignments
    /// show.
    /// </summary>
    void LoadPlayerMuseumSpells()
    {
        foreach (Player player in GameController.activePlayers)
        {
            if (player == null)
            {
                continue;
            }

            player.AssignSkillSlot(0, Player.WindSlashBasic.staticID);
            player.AssignSkillSlot(1, Player.DashState.staticID);
            player.AssignSkillSlot(2, Player.ShootFireArc.staticID);
            player.AssignSkillSlot(3, Player.ShootFireball.staticID,true,true);
            player.lowerHUD.cooldownUI.RefreshEntries();
        }
    }

    /// <summary>
    /// Tints the winner's outfit statue by giving its renderer a new Material built from the
    /// current one, so setting _PaletteIndex changes only that copy. The index is the starting
    /// outfit's colour index. An outfit ID missing from OutfitDict leaves the statue as authored.
    /// An enhanced outfit also gets a sparkle spawned 1.25 units above the statue.
    /// </summary>
    void LoadStartOutfit()
    {
        if (outfitSpriteTrans == null)
        {
            return;
        }

        tempSR = outfitSpriteTrans.GetComponent<SpriteRenderer>();
        if (tempSR != null)
        {
            if (Outfit.OutfitDict.ContainsKey(winnerData.startOutfit))
            {
                tempSR.material = new Material(tempSR.material);
                tempSR.material.SetFloat("_PaletteIndex", Outfit.OutfitDict[winnerData.startOutfit].outfitColorIndex);
                if (winnerData.outFitEnhanced)
                {
                    Globals.ChaosInst(TailorNpc.SparklePrefab, tempSR.transform, tempSR.transform.position + Vector3.up * 1.25f);
                }
            }
        }
    }

    void LoadStartRelic()
    {
        LoadSprite(relicSpriteTrans, winnerData.startItem, true);
    }

    void LoadStartSpells()
    {
        LoadSprite(startBasicSpriteTrans, winnerData.startSpellBasic, false);
        LoadSprite(startDashSpriteTrans, winnerData.startSpellDash, false);
        LoadSprite(startStandardSpriteTrans, winnerData.startSpellStandard, false);
        LoadSprite(startSigntaureSpriteTrans, winnerData.startSpellSignature, false);
    }

    /// <summary>
    /// Packs the paintings of found NPCs into the lowest slots with no gaps, then covers every slot
    /// left over. For example, if only the item store and tailor were found, slot 0 gets the item
    /// merchant, slot 1 the tailor, and slots 2 onward the covered sprite. The array needs at least
    /// as many entries as there are set flags, up to eight.
    /// </summary>
    void LoadNpcSprites()
    {
        tempCount = 0;
        if (RunData.reqSkillStoreFound)
        {
            npcPaintingSprites[tempCount].sprite = IconManager.GetPainting("SkillMerchantPainting");
            tempCount++;
        }
        if (RunData.reqItemStoreFound)
        {
            npcPaintingSprites[tempCount].sprite = IconManager.GetPainting("ItemMerchantPainting");
            tempCount++;
        }
        if (RunData.miscCursedStoreFound)
        {
            npcPaintingSprites[tempCount].sprite = IconManager.GetPainting("CursedMerchantPainting");
            tempCount++;
        }
        if (RunData.miscNurseRoomFound)
        {
            npcPaintingSprites[tempCount].sprite = IconManager.GetPainting("DoctorPainting");
            tempCount++;
        }
        if (RunData.miscSlotsRoomFound)
        {
            npcPaintingSprites[tempCount].sprite = IconManager.GetPainting("ShufflerPainting");
            tempCount++;
        }
        if (RunData.miscCollectorRoomFound)
        {
            npcPaintingSprites[tempCount].sprite = IconManager.GetPainting("CollectorPainting");
            tempCount++;
        }
        if (RunData.miscTailorRoomFound)
        {
            npcPaintingSprites[tempCount].sprite = IconManager.GetPainting("OutfitNPCPainting");
            tempCount++;
        }
        if (RunData.miscPinataRoomFound)
        {
            npcPaintingSprites[tempCount].sprite = IconManager.GetPainting("PinataPainting");
            tempCount++;
        }
        for (int i = tempCount; i < npcPaintingSprites.Length; i++)
        {
            npcPaintingSprites[i].sprite = paintingCoveredSprite;
        }
    }

    /// <summary>
    /// Shows the end-of-run spells one per slot and keeps the last slot for the stock spell when
    /// endSpellStock is non-empty. Slots past the list get covered glass and a hidden icon, except
    /// the stock slot. For example, with 5 slots, 3 spells and a stock spell, slots 0 to 2 show
    /// spells, slot 4 the stock, and slot 3 is covered. If the list reaches the last slot, that
    /// spell is written after the stock icon and replaces it.
    /// </summary>
    void LoadSpellRoom()
    {
        spellRoomCount = spellRoomGlassSprites.Length;
        bool spellStockValid = winnerData.endSpellStock != string.Empty;
        int stockIndex = spellRoomCount - 1;
        if (spellStockValid)
        {
            spellRoomIconSprites[stockIndex].sprite = IconManager.GetSkillIcon(winnerData.endSpellStock);
        }

        for (int stageIndex = 0; stageIndex < spellRoomCount; stageIndex++)
        {
            if (stageIndex < winnerData.endSpellList.Count)
            {
                spellRoomIconSprites[stageIndex].sprite = IconManager.GetSkillIcon(winnerData.endSpellList[stageIndex]);
            }
            else if (!spellStockValid || stageIndex != stockIndex)
            {
                spellRoomGlassSprites[stageIndex].sprite = spellCoveredSprite;
                spellRoomIconSprites[stageIndex].transform.parent.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Looks up the twelve podium icons by name, replacing whatever relicRoomTrans held before, and
    /// fills them from endRelicList in order. It hides the podium entries past the list's end. For
    /// example, 5 relics show in slots 0 to 4 and slots 5 to 11 are hidden. A missing
    /// RelicRoom/Podium skips all of this.
    /// </summary>
    void LoadRelicRoom()
    {
        tempTrans = transform.Find("RelicRoom/Podium");
        if (tempTrans == null)
        {
            return;
        }

        relicRoomTrans = new Transform[relicRoomCount];
        for (int i = 0; i < relicRoomCount; i++)
        {
            relicRoomTrans[i] = tempTrans.Find("Relic" + i + "/ItemIcon");
        }

        tempCount = Mathf.Min(relicRoomCount, winnerData.endRelicList.Count);
        for (int i = 0; i < tempCount; i++)
        {
            LoadSprite(relicRoomTrans[i], winnerData.endRelicList[i], true);
        }
        for (int i = tempCount; i < relicRoomCount; i++)
        {
            relicRoomTrans[i].parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// When co-op is off or there is no partner record, the partner display is hidden. Otherwise
    /// the placeholder statues are hidden, and the partner statue gets the same treatment as the
    /// winner's: the material-copy tint, the sparkle, the signature spell and the starting relic.
    /// </summary>
    void LoadCoopRoom(PlayerRunData givenData)
    {
        if (!GameController.coopOn || givenData == null)
        {
            otherDataTrans.gameObject.SetActive(false);
            return;
        }

        otherStatuesTrans.gameObject.SetActive(false);

        tempSR = otherOutfitSpriteTrans.GetComponent<SpriteRenderer>();
        if (tempSR != null)
        {
            if (Outfit.OutfitDict.ContainsKey(givenData.startOutfit))
            {
                tempSR.material = new Material(tempSR.material);
                tempSR.material.SetFloat("_PaletteIndex", Outfit.OutfitDict[givenData.startOutfit].outfitColorIndex);
                if (givenData.outFitEnhanced)
                {
                    Globals.ChaosInst(TailorNpc.SparklePrefab, tempSR.transform, tempSR.transform.position + Vector3.up * 1.25f);
                }
            }
        }
        LoadSprite(otherSignatureSpriteTrans, givenData.startSpellSignature, false);
        LoadSprite(otherRelicSpriteTrans, givenData.startItem, true);
    }

    /// <summary>
    /// Picks the icon from the item table when isItem is true, otherwise from the skill table. A
    /// null transform or a missing SpriteRenderer makes the call do nothing.
    /// </summary>
    void LoadSprite(Transform givenTrans, string givenID, bool isItem = true)
    {
        if (givenTrans == null)
        {
            return;
        }

        tempSR = givenTrans.GetComponent<SpriteRenderer>();
        if (tempSR == null)
        {
            return;
        }

        if (isItem)
        {
            tempSR.sprite = IconManager.GetItemIcon(givenID);
        }
        else
        {
            tempSR.sprite = IconManager.GetSkillIcon(givenID);
        }
    }
}
