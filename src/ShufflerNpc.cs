/*
 * Runs a card-shuffle NPC. At dialog entry 2, if the player holds a standard or stock skill, it
 * takes one eligible skill from that player and puts it on the middle of five store cards. It then
 * shows, flips, gathers, spins and scatters the cards to shuffled slots so the player must pick
 * one. Start spawns the cards once and hooks their buy event, ShuffleCards runs the sequence as a
 * coroutine using SpinCard for each card, and OnCardSelected ends the picking phase.
 * shufflingInProgress and pickingInProgress block interaction meanwhile, and cardShuffleInitiated,
 * never cleared in this class, steers later dialog entries.
 */
using Chaos.ArrayExtensions;
using Chaos.ListExtensions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShufflerNpc : Npc
{
    #region Members
    #region Constants
    /// <summary>
    /// Must match the five localSpawnVectors; the code also hard-codes index 2 as the middle card
    /// and index 4 as the last card spun.
    /// </summary>
    private const int cardCount = 5;
    #endregion
    #region Statics
    /// <summary>
    /// Row offsets from the NPC, 1.5 apart and 1 unit below; index 2 sits straight under the NPC,
    /// which is why the centre stack is built on it.
    /// </summary>
    private static Vector2[] localSpawnVectors =
    {
        new Vector2(-3.0f, -1.0f),
        new Vector2(-1.5f, -1.0f),
        new Vector2(0.0f, -1.0f),
        new Vector2(1.5f, -1.0f),
        new Vector2(3.0f, -1.0f)
    };
    #endregion
    #region Pertinent Components
    private Transform skillItemsTrans;
    #endregion
    /// <summary>
    /// Captured once in Start; every card slot and the spin orbit are measured from it.
    /// </summary>
    private Vector2 currentPosition;
    private SkillStoreItem currentSSItem;
    /// <summary>
    /// Filled in Start, one card per slot in spawn order; index 2 is the card that receives the
    /// removed skill.
    /// </summary>
    private SkillStoreItem[] skillItems = new SkillStoreItem[cardCount];
    /// <summary>
    /// Starts in spawn order, then is permuted in place before the scatter, so card i ends at a
    /// slot other players did not see it leave.
    /// </summary>
    private Vector2[] shuffledVectors = new Vector2[cardCount];
    /// <summary>
    /// The stacked gather position for each card, all under the NPC with a small vertical step
    /// between them.
    /// </summary>
    private Vector2[] centeredVectors = new Vector2[cardCount];
    /// <summary>
    /// Added to every card's cost stat as an override with value 0.
    /// </summary>
    private NumVarStatMod costOverrideMod = new NumVarStatMod("IgnoreCost", 0.0f, 10, VarStatModType.Override);
    private List<Player.SkillState> availSkillStateList = new List<Player.SkillState>();
    /// <summary>
    /// Both the gather and the scatter last this 0.5 s; its TimePercentage drives the lerps.
    /// </summary>
    private ChaosQuickStopwatch lerpStopwatch = new ChaosQuickStopwatch(0.5f);
    private WaitForSeconds waitForShowDelay = new WaitForSeconds(3.5f);
    private WaitForSeconds waitForHideDelay = new WaitForSeconds(0.5f);
    private WaitForSeconds waitForGatherDelay = new WaitForSeconds(0.5f);
    /// <summary>
    /// Stagger between starting successive card spins, so the five spins overlap rather than run
    /// one after another.
    /// </summary>
    private WaitForSeconds waitForSpinDelay = new WaitForSeconds(0.125f);
    /// <summary>
    /// Shared by all concurrent spins, so the five spinning cards share one click rate instead of
    /// clicking separately.
    /// </summary>
    private ChaosQuickStopwatch audioStopwatch = new ChaosQuickStopwatch(0.0625f);
    private bool shufflingInProgress;
    private bool pickingInProgress;
    private bool cardShuffleInitiated;
    /// <summary>
    /// Captured when the shuffle starts; the coroutine uses this instead of the inherited player
    /// field.
    /// </summary>
    private Player shuffledPlayer;
    /// <summary>
    /// Used as loop scratch while scanning skills, then holds the skill that was removed and put on
    /// the middle card.
    /// </summary>
    private Player.SkillState selectedSkillState;
    private bool isLerping;
    #endregion

    #region Unity Inherited Methods
    public override void Awake()
    {
        base.Awake();

        // Start parents the cards under this transform, so it must be found here first.
        skillItemsTrans = transform.Find("SkillItems");
    }
    public override void Start()
    {
        base.Start();

        currentPosition = transform.position;
        for (int i = 0; i < cardCount; ++i)
        {
            shuffledVectors[i] = currentPosition + localSpawnVectors[i];
            currentSSItem = Globals.ChaosInst<SkillStoreItem>(SkillStoreItem.Prefab, skillItemsTrans, shuffledVectors[i]);
            // Hidden until ShuffleCards plays Spawn.
            currentSSItem.rollRadius = 9999.0f;
            currentSSItem.anim.Play("Hide");
            currentSSItem.disablePriceMarker = true;
            // Canvas, prompt and light stay off so the cards cannot be used before the shuffle
            // ends; ShuffleCards turns prompt and light on at the finish.
            currentSSItem.SetCanvasStatus(false);
            currentSSItem.SetPromptTriggerStatus(false);
            currentSSItem.SetLightStatus(false);
            currentSSItem.isEmpowered = true;
            currentSSItem.ignoreEmpoweredReqs = true;
            // Removing before adding keeps OnCardSelected attached exactly once per card.
            currentSSItem.buyEventHandlers -= OnCardSelected;
            currentSSItem.buyEventHandlers += OnCardSelected;
            skillItems[i] = currentSSItem;
            centeredVectors[i] = currentPosition + localSpawnVectors[2];
            // Example: card 0 gets a y offset of (0-2)*0.0625 = -0.125 and card 4 gets +0.125, so
            // the stack spans 0.25 units around the middle slot.
            centeredVectors[i].y += (i - 2) * 0.0625f;
        }

        CompassIndicatorTrigger.Spawn(Compass.CompassIndicatorType.SlotsRoom, transform.position, transform);
    }
    public override void Interacted()
    {
        // Ignored while cards are shuffling or waiting to be picked.
        if (!shufflingInProgress && !pickingInProgress)
        {
            base.Interacted();
        }
    }
    /// <summary>
    /// Redirects the dialog by state and returns true exactly in the cases that set
    /// playerLeavingDialog.
    /// </summary>
    public override bool HandleConditionalInteraction()
    {
        switch (DialogManager.dialogDict[myDialogID].CurrentIndex)
        {
            case 0:
            {
                // After a shuffle has run, entry 0 jumps straight to entry 3.
                if (cardShuffleInitiated)
                {
                    DialogManager.dialogDict[myDialogID].CurrentIndex = 3;
                }
            }
            break;
            case 1:
            {
                foreach (SkillStoreItem eachSkillItem in skillItems)
                {
                    // A destroyed card compares equal to null in Unity, so any missing card sends
                    // the dialog to entry 4.
                    if (eachSkillItem == null)
                    {
                        DialogManager.dialogDict[myDialogID].CurrentIndex = 4;
                        return false;
                    }
                }
            }
            break;
            case 2:
            {
                if (!cardShuffleInitiated && player != null)
                {
                    // Without a standard or stock skill nothing starts and the method returns
                    // false.
                    if (player.GetAnyStandardSkill() != null || player.stockSkill != null)
                    {
                        cardShuffleInitiated = true;
                        playerLeavingDialog = true;
                        shuffledPlayer = player;
                        // cardShuffleInitiated is set first, so re-entering this entry cannot
                        // start a second shuffle.
                        StartCoroutine(ShuffleCards());

                        RunData.miscSlotsRoomFound = true;
                        SoundManager.PlayAudio("Shuffler0");
                        return true;
                    }
                }
            }
            break;
            case 3:
            {
                if (!cardShuffleInitiated)
                {
                    playerLeavingDialog = true;
                    return true;
                }
            }
            break;
            case 4:
            {
                if (cardShuffleInitiated)
                {
                    playerLeavingDialog = true;
                    return true;
                }
            }
            break;
        }
        return false;
    }
    #endregion

    #region Methods
    private IEnumerator ShuffleCards()
    {
        shufflingInProgress = true;
        availSkillStateList.Clear();
        // Scans the first six assigned skill slots; empty slots are skipped.
        for (int i = 0; i < 6; ++i)
        {
            selectedSkillState = shuffledPlayer.assignedSkills[i];
            if (selectedSkillState == null) { continue; }

            // Basic, dash and signature skills are never candidates for removal.
            if (!selectedSkillState.isBasic && !selectedSkillState.isDash && !selectedSkillState.isSignature)
            {
                availSkillStateList.Add(selectedSkillState);
            }
        }
        if (shuffledPlayer.stockSkill != null)
        {
            availSkillStateList.Add(shuffledPlayer.stockSkill);
        }
        // Range with ints excludes the upper bound, so with 3 candidates the index is 0, 1 or 2.
        selectedSkillState = availSkillStateList[UnityEngine.Random.Range(0, availSkillStateList.Count)];
        // From here the skill exists only on the middle card until the player buys a card.
        shuffledPlayer.RemoveSkill(selectedSkillState);

        for (int i = 0; i < cardCount; ++i)
        {
            currentSSItem = skillItems[i];
            // Only the middle card is given the removed skill; the others keep whatever skill they
            // already carry.
            if (i == 2)
            {
                currentSSItem.skillID = selectedSkillState.skillID;
                currentSSItem.Initialize();
            }
            currentSSItem.costStat.AddMod(costOverrideMod);
            // Each card starts its Spawn animation at a random point in the first quarter so they
            // do not move in lockstep.
            currentSSItem.anim.Play("Spawn", -1, UnityEngine.Random.Range(0.0f, 0.25f));
            // Only the player who started the shuffle may take a card.
            currentSSItem.SetAllowedPlayerID(shuffledPlayer.playerID);
        }

        SoundManager.PlayAudioWithDistance("CardSpawn", transform.position);
        yield return waitForShowDelay;

        for (int i = 0; i < cardCount; ++i)
        {
            skillItems[i].anim.Play("Flip");
        }
        SoundManager.PlayAudio("CardSelect");
        yield return waitForHideDelay;

        lerpStopwatch.IsRunning = true;
        isLerping = true;
        SoundManager.PlayAudio("CardShuffle");
        // Gather: each card moves from its row slot to its stack position over the stopwatch.
        while (isLerping)
        {
            for (int i = 0; i < cardCount; ++i)
            {
                skillItems[i].transform.position = Vector2.Lerp(shuffledVectors[i],
                                                                centeredVectors[i],
                                                                lerpStopwatch.TimePercentage);
            }
            // IsRunning is read after positioning, so the loop draws one more frame with the final
            // percentage before it stops.
            isLerping = lerpStopwatch.IsRunning;
            yield return null;
        }

        yield return waitForGatherDelay;

        // The first four spins start 0.125 s apart without waiting; all spins last 4 s, so waiting
        // on the fifth, started last, means every spin is over.
        for (int i = 0; i < 4; ++i)
        {
            StartCoroutine(SpinCard(skillItems[i].transform));
            yield return waitForSpinDelay;
        }
        yield return StartCoroutine(SpinCard(skillItems[4].transform));

        // After the shuffle, card i heads to a permuted slot, so the middle card no longer ends in
        // the middle.
        shuffledVectors.Shuffle();
        lerpStopwatch.IsRunning = true;
        isLerping = true;
        // Scatter: the reverse lerp, from each stack position to the card's new slot.
        while (isLerping)
        {
            for (int i = 0; i < cardCount; ++i)
            {
                skillItems[i].transform.position = Vector2.Lerp(centeredVectors[i],
                                                                shuffledVectors[i],
                                                                lerpStopwatch.TimePercentage);
            }
            isLerping = lerpStopwatch.IsRunning;
            yield return null;
        }

        for (int i = 0; i < cardCount; ++i)
        {
            currentSSItem = skillItems[i];
            // Prompts and lights are only enabled once the cards are at rest, which is when
            // picking becomes possible.
            currentSSItem.overheadPromptHeight = 2.25f;
            currentSSItem.SetPromptTriggerStatus(true);
            currentSSItem.SetLightStatus(true);
        }

        // Hands over from the shuffle phase to the pick phase; Interacted stays blocked until a
        // card is bought.
        shufflingInProgress = false;
        pickingInProgress = true;
        yield break;
    }
    /// <summary>
    /// Orbits one card around the NPC for 4 s, eased by GetSmoothLerpValue. The angle runs from
    /// -π/2 to 7.5π, a sweep of 8π, or four full turns, starting and ending straight below the NPC.
    /// </summary>
    private IEnumerator SpinCard(Transform givenTrans)
    {
        Vector2 spinVector = Vector2.zero;
        int spinCount = 4;
        float minAngle = -1.570796327f, maxAngle = (2.0f * spinCount - 0.5f) * 3.141592653f;
        float spinAngle = 0.0f;
        int spinStopwatchID = ChaosStopwatch.Begin(4.0f);
        bool isSpinning = true;
        // The orbit radius swings between the card's inverted local height and 3.
        float minRadius = -givenTrans.localPosition.y, maxRadius = 3.0f;
        float radiusValue = 0.0f;

        // Raises all five cards, not only the spinning one, to the Overlay layer while this spin
        // runs.
        for (int i = 0; i < cardCount; ++i)
        {
            skillItems[i].itemSpriteRenderer.sortingLayerName = "Overlay";
            skillItems[i].itemBGSpriteRenderer.sortingLayerName = "Overlay";

            skillItems[i].standardSR.sortingLayerName = "Overlay";
            skillItems[i].empoweredSR.sortingLayerName = "Overlay";
            skillItems[i].sigSR.sortingLayerName = "Overlay";
        }

        while (isSpinning)
        {
            float spinValue = Globals.GetSmoothLerpValue(ChaosStopwatch.GetTimePercentage(spinStopwatchID));

            spinAngle = Mathf.Lerp(minAngle, maxAngle, spinValue);
            spinVector.x = Mathf.Cos(spinAngle);
            spinVector.y = Mathf.Sin(spinAngle);
            // PingPong(v*4,1) goes 0→1→0→1→0 as v runs 0 to 1, so the card swings out twice,
            // peaking at v = 0.25 and 0.75.
            radiusValue = Mathf.Lerp(minRadius, maxRadius, Mathf.PingPong(spinValue * 4.0f, 1.0f));
            if (spinValue > 0.25f && spinValue < 0.75f)
            {
                // In the middle half the radius is held at 0.25 or more, where the ping-pong drops
                // back at v = 0.5.
                radiusValue = Mathf.Clamp(radiusValue, 0.25f, maxRadius);
            }

            if (!audioStopwatch.IsRunning)
            {
                // Mathf.Lerp clamps its t, so once (1+p)²-1 reaches 1 (p ≥ 0.414) the delay sits
                // at 0.0625. Example: v = 0 gives 0.2 s, v = 0.1 gives p = 0.2, t = 0.44 and about
                // 0.14 s, and v from about 0.21 to 0.79 gives 0.0625 s, so clicks speed up, hold,
                // then slow.
                audioStopwatch.SetDelay(Mathf.Lerp(0.2f, 0.0625f, Mathf.Pow(1.0f + Mathf.PingPong(spinValue * 2.0f, 1.0f), 2.0f) - 1.0f), false, true);

                SoundManager.PlayAudioWithDistance("CardSelect", transform.position);
            }
            // The extra 1.0 keeps the card at least one unit further out than radiusValue.
            givenTrans.position = (currentPosition + spinVector * (radiusValue + 1.0f));

            isSpinning = !ChaosStopwatch.Check(spinStopwatchID);
            
            yield return null;
        }

        // Puts all five cards back on the Actor layer when this spin ends.
        for (int i = 0; i < cardCount; ++i)
        {
            skillItems[i].itemSpriteRenderer.sortingLayerName = "Actor";
            skillItems[i].itemBGSpriteRenderer.sortingLayerName = "Actor";

            skillItems[i].standardSR.sortingLayerName = "Actor";
            skillItems[i].empoweredSR.sortingLayerName = "Actor";
            skillItems[i].sigSR.sortingLayerName = "Actor";
        }
        yield break;
    }
    /// <summary>
    /// Attached to every card's buy event, so buying any card ends picking and hides all five.
    /// </summary>
    private void OnCardSelected(Player givenPlayer, StoreItem storeItem)
    {
        pickingInProgress = false;
        
        SoundManager.PlayAudio("Powerup");
        for(int i = 0; i < cardCount; ++i)
        {
            skillItems[i].SetPromptTriggerStatus(false);
            skillItems[i].anim.Play("Hide");
        }
    }
    #endregion
}
