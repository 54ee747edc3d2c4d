/*
 * Runs a slot machine NPC. Paying 25 gold at dialog entry 1 starts a roll whose three results are
 * fixed up front by SetRollResults. Update then reveals one reel per stopwatch tick, plays Stop
 * and shows a result line, and after a further wait returns to idle. On three of a kind it spawns
 * the matching prize and deactivates the machine. While a roll runs, trigger handling is ignored
 * and base updates run only once the player is leaving the dialog.
 */
using Chaos.ArrayExtensions;
using Chaos.ListExtensions;
using System.Collections.Generic;
using UnityEngine;

public class SlotsNpc : Npc
{
    #region Roll Values
    /// <summary>
    /// Each type appears once in rollTypeList, so every reel picks each with equal chance before
    /// the two-match boost.
    /// </summary>
    private enum RollType
    {
        Gold, Health, Skill, Item, Jackpot
    }
    private const int rollCount = 3;
    private int rollCounter;
    private RollType[] rollResults;
    private SpriteRenderer[] rollSpriteRenderers;
    private string[] rollAnimNames;
    /// <summary>
    /// The wait started as each reel is shown when the first two match, so the last reel holds 1.0
    /// s before Stop; otherwise every wait is 0.5 s.
    /// </summary>
    private float[] rollDelay;
    private int rollStopwatchID;
    private int costToRoll = 25;
    /// <summary>
    /// Odds: the first two match with 0.5 + 0.5 × 0.2 = 0.6, and the third matches with 0.2, so a
    /// prize comes up 0.6 × 0.2 = 0.12 of the time.
    /// </summary>
    private float chanceToMatchTwo = 0.5f;
    private bool matchTwo;
    private bool isRolling;
    private bool rollComplete;
    /// <summary>
    /// Time between the Stop animation and returning to idle or paying out.
    /// </summary>
    private float stopWaitTime = 1.25f;
    private List<RollType> rollTypeList;
    private int rollTypeListCount;
    public Sprite goldSprite;
    public Sprite healthSprite;
    public Sprite skillSprite;
    public Sprite itemSprite;
    public Sprite jackpotSprite;
    private Dictionary<RollType, Sprite> rollSpriteDict;
    private bool prizeWon;
    private RollType prizeType;
    /// <summary>
    /// Dialog entry shown with the result: 2 for a win, 3 or 4 for a two-match, 5 or 6 for no
    /// match.
    /// </summary>
    private int dialogOverrideVal;
    #endregion
    public SlotsNpc()
    {
        rollResults = new RollType[3];
        rollSpriteRenderers = new SpriteRenderer[3];
        rollAnimNames = new string[] { "Roll3", "Roll2", "Roll1" };
        rollDelay = new float[] { 0.5f, 0.5f, 1.0f };

        rollTypeList = new List<RollType>()
        {
            RollType.Gold,
            RollType.Health,
            RollType.Skill,
            RollType.Item,
            RollType.Jackpot
        };
    }
    public override void Awake()
    {
        base.Awake();

        // Expects children named RollSprite0 to RollSprite2, one per reel.
        for (int i = 0; i < 3; ++i)
        {
            rollSpriteRenderers[i] = (transform.Find("RollSprite" + i).GetComponent<SpriteRenderer>());
        }

        rollSpriteDict = new Dictionary<RollType, Sprite>()
        {
            {RollType.Gold, goldSprite},
            {RollType.Health, healthSprite},
            {RollType.Skill, skillSprite},
            {RollType.Item, itemSprite},
            {RollType.Jackpot, jackpotSprite}
        };
    }
    public override void Start()
    {
        base.Start();

        rollTypeListCount = rollTypeList.Count;
    }
    public override void Update()
    {
        if (!isRolling || playerLeavingDialog)
        {
            base.Update();
        }
        // Everything below runs only during a roll.
        if (!isRolling) { return; }

        if (ChaosStopwatch.Check(rollStopwatchID))
        {
            // Once all three reels are shown, a first tick plays Stop and a second tick,
            // stopWaitTime later, finishes the roll.
            if (rollCounter >= rollCount)
            {
                if (!rollComplete)
                {
                    rollComplete = true;
                    rollStopwatchID = ChaosStopwatch.Begin(stopWaitTime);
                    anim.Play("Stop");
                    // The result line is only shown if no other dialog is already running.
                    if (!DialogManager.dialogInProgress)
                    {
                        GameUI.dialogManager.DisplayDialog(myDialogID, dialogOverrideVal, string.Empty, 
                                                            string.Empty, string.Empty, true);
                    }
                }
                else
                {
                    isRolling = false;
                    anim.Play("Idle");
                    // The reward is spawned only at the very end, after the stop wait.
                    if (prizeWon)
                    {
                        SpawnReward(prizeType);
                    }
                    // Closes the dialog only if it still belongs to this NPC.
                    if (DialogManager.currentDialogID == myDialogID)
                    {
                        GameUI.dialogManager.ResetDialog(myDialogID, 0);
                        GameUI.dialogManager.Deactivate(false);
                    }
                }
            }
            else
            {
                rollStopwatchID = ChaosStopwatch.Begin(matchTwo ? rollDelay[rollCounter] : 0.5f);
                anim.Play(rollAnimNames[rollCounter]);
                // A reel's sprite is set only as it is revealed; SetRollResults clears all three
                // beforehand.
                rollSpriteRenderers[rollCounter].sprite = rollSpriteDict[rollResults[rollCounter]];
                ++rollCounter;
            }
        }
    }
    public override void InteractEvent()
    {
        anim.Play("Idle");
    }
    public override bool HandleConditionalInteraction()
    {
        switch(DialogManager.dialogDict[myDialogID].CurrentIndex)
        {
            case 1:
            {
                // With too little gold nothing happens; this method always returns false.
                if(Player.goldWallet.balance >= costToRoll)
                {
                    Player.goldWallet.Withdraw(costToRoll);
                    // Counts the stake toward the player's end-of-run spending stat.
                    player.stats.ModifyValue(PlayerEndStats.Stat.Spent, costToRoll);
                    SoundManager.PlayAudio("MenuBuy");
                    InitRoll();
                    playerLeavingDialog = true;

                    RunData.miscSlotsRoomFound = true;
                }
            }
            break;
            case 2:
            {
                playerLeavingDialog = true;
            }
            break;
        }
        return false;
    }
    public override void OnTriggerStay2D(Collider2D col)
    {
        // No new player can be picked up while the reels are spinning.
        if (!isRolling)
        {
            base.OnTriggerStay2D(col);
        }
    }

    public override void SpawnCompassTrigger()
    {
        CompassIndicatorTrigger.Spawn(Compass.CompassIndicatorType.SlotsRoom, transform.position, transform);
    }
    private void InitRoll()
    {
        rollCounter = 0;
        isRolling = true;
        rollComplete = false;
        SetRollResults();
    }
    private void SetRollResults()
    {
        for(int i = 0; i < rollCount; ++i)
        {
            // The int overload of Range excludes the upper bound, so indices 0 to 4 are drawn.
            rollResults[i] = rollTypeList[UnityEngine.Random.Range(0, rollTypeListCount)];
            rollSpriteRenderers[i].sprite = null;
        }
        if(UnityEngine.Random.value < chanceToMatchTwo)
        {
            rollResults[1] = rollResults[0];
        }
        // Computed after the forced copy, so it is also true when the two reels matched by chance.
        matchTwo = rollResults[1] == rollResults[0];
        prizeWon = (rollResults[0] == rollResults[1] && rollResults[0] == rollResults[2]);

        if (prizeWon)
        {
            prizeType = rollResults[0];
            dialogOverrideVal = 2;
        }
        else
        {
            // Each outcome picks one of two lines at random.
            dialogOverrideVal = (matchTwo ? (Globals.RandBool ? 3 : 4) : (Globals.RandBool ? 5 : 6));
        }
    }
    private void SpawnReward(RollType givenType)
    {
        Vector2 spawnPos = transform.position;
        switch (givenType)
        {
            case RollType.Gold:
            {
                LootManager.DropGold(spawnPos, 300);
            }
            break;
            case RollType.Health:
            {
                LootManager.DropHealth(spawnPos, 5);
            }
            break;
            case RollType.Skill:
            {
                LootManager.DropSkill(spawnPos, 1, string.Empty, 0.0f, 0.0f, null, false, true);
            }
            break;
            case RollType.Item:
            {
                LootManager.DropItem(spawnPos, 2);
            }
            break;
            case RollType.Jackpot:
            {
                LootManager.DropGold(spawnPos, 100);
                LootManager.DropHealth(spawnPos, 1);

                if (Globals.RandBool)
                {
                    LootManager.DropSkill(spawnPos, 1, string.Empty, 0.0f, 0.0f, null, false, false);
                }
                else
                {
                    LootManager.DropItem(spawnPos, 1);
                }
            }
            break;
        }
        SoundManager.PlayAudioWithDistance("TreasureFare", spawnPos);
        PoolManager.GetPoolItem<ConfettiEffect>().Emit(75, spawnPos);

        // Parented to this NPC's parent, so the explosion stays active when the NPC object is
        // switched off below.
        Globals.ChaosInst<Explosion>(ChaosBundle.Get("Assets/Prefabs/Effects/Explosion.prefab"), transform.parent, spawnPos).Explode(1.0f);

        // Switching the NPC off leaves the machine winnable only once.
        gameObject.SetActive(false);
    }
}
