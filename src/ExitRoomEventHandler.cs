/*
 * Runs a floor's exit-room encounter. Activate spawns a survival room holding a mini-boss group.
 * Once that room is cleared, the handler announces victory, drops a treasure chest and opens the
 * exit portal and any side-room portals. Awake loads the portal prefab and picks a starting group
 * index, kept in a static field across instances. Start records the position and fills the element
 * swap table for the level's element. Update polls for the clear and raises floorClearedHandlers,
 * then waits on two stopwatches for the banner and the portals. Each side-room portal is created
 * once, after both its room and the exit are found, and none is usable during the fight.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Chaos;
using Chaos.ListExtensions;
using System.Linq;

public class ExitRoomEventHandler : MonoBehaviour
{
    public delegate void FloorClearedHandler();
    /// <summary>
    /// Static, so subscribers stay attached across handler instances; each instance invokes it
    /// once, on the frame its survival room is first seen cleared.
    /// </summary>
    public static FloorClearedHandler floorClearedHandlers;

    GameObject exitPortalPrefab;
    bool exitSpawned;
    bool survivalRoomCreated;
    
    /// <summary>
    /// Seconds between the clear and the exit portal appearing; also the length given to the
    /// casting circle drawn at the portal spot.
    /// </summary>
    float portalSpawnTime = 3;
    int portalStopwatchID;
    bool portalSpawnStarted;

    /// <summary>
    /// Seconds between the clear and the victory banner.
    /// </summary>
    float announceTime = 0.5f;
    int announceStopwatchID;
    bool announcementDisplayed;

    /// <summary>
    /// True only after Activate has built the survival room and that room reports roomCleared.
    /// </summary>
    bool CheckCleared => survivalRoomCreated && currentSRoom != null && currentSRoom.roomCleared;

    float initSpawnTime;
    /// <summary>
    /// Radius of the ring of enemies around centerSpawnLocation.
    /// </summary>
    float enemySpawnRange = 6;
    SurvivalRoom currentSRoom;
    float difficultyValue;
    float elementSwapChance;
    Vector2 currentPosition;
    Vector2 centerSpawnLocation;

    static int miniBossGroupCount;
    /// <summary>
    /// Static, so the chosen group carries over between exit rooms; -1 means none chosen yet, so
    /// only the first Awake rolls a random start.
    /// </summary>
    static int miniBossSelectedIndex = -1;
    /// <summary>
    /// Each group holds six names: entry 0 spawns alone at the centre and the rest form the ring.
    /// Difficulty trimming removes names from the end of each list, and in every group those are
    /// Ghouls.
    /// </summary>
    List<List<Enemy.EName>> miniBossGroupList = new List<List<Enemy.EName>>
    {
        //GhoulPack(Weaker)
        new List<Enemy.EName> {
            Enemy.EName.SuperKnight,
            Enemy.EName.Lancer,
            Enemy.EName.Knight,
            Enemy.EName.Ghoul,
            Enemy.EName.Ghoul,
            Enemy.EName.Ghoul
        },
        //GhoulPack(Stronger)
        new List<Enemy.EName> {
            Enemy.EName.SuperLancer,
            Enemy.EName.Knight,
            Enemy.EName.Lancer,
            Enemy.EName.Ghoul,
            Enemy.EName.Ghoul,
            Enemy.EName.Ghoul
        },
        new List<Enemy.EName> {
            Enemy.EName.SuperMage,
            Enemy.EName.Summoner,
            Enemy.EName.Summoner,
            Enemy.EName.Ghoul,
            Enemy.EName.Ghoul,
            Enemy.EName.Ghoul
        },
        new List<Enemy.EName> {
            Enemy.EName.SuperSummoner,
            Enemy.EName.SkeletonMage,
            Enemy.EName.SkeletonMage,
            Enemy.EName.Ghoul,
            Enemy.EName.Ghoul,
            Enemy.EName.Ghoul
        },
        //SRog + Archer + Ghouls (No skellies)
        new List<Enemy.EName> {
            Enemy.EName.SuperRogue,
            Enemy.EName.Archer,
            Enemy.EName.Ghoul,
            Enemy.EName.Ghoul,
            Enemy.EName.Ghoul,
            Enemy.EName.Ghoul
        },
        //SArch + Rogue + Ghoul (No skellies)
        new List<Enemy.EName> {
            Enemy.EName.SuperArcher,
            Enemy.EName.Rogue,
            Enemy.EName.Ghoul,
            Enemy.EName.Ghoul,
            Enemy.EName.Ghoul,
            Enemy.EName.Ghoul
        }
    };

    /// <summary>
    /// Maps base enemy names to this level's element variants; for an element outside the switch in
    /// Start it stays empty and no swap can happen.
    /// </summary>
    Dictionary<Enemy.EName, Enemy.EName> eeDict = new Dictionary<Enemy.EName, Enemy.EName>();
    List<Enemy.EName> currentEnemyList = new List<Enemy.EName>();

    /// <summary>
    /// Offset given to each side-room portal for its return portal.
    /// </summary>
    Vector2 exitVectorOffset = Vector2.down * 1.5f;
    Vector2 treasureOffset = Vector2.up * 3f;

    bool itemStorePortalSpawned;
    bool skillStorePortalSpawned;
    bool miscRoomPortalSpawned;
    Color itemStorePortalColor = Color.green;
    Color skillStorePortalColor = Color.magenta;
    Color miscRoomPortalColor = new Color(0.6f, 0, 0, 1);
    /// <summary>
    /// Side-room portals sit left, right and above the exit position.
    /// </summary>
    Vector2 itemStorePortalOffset = new Vector2(-6, 2);
    Vector2 skillStorePortalOffset = new Vector2(6, 2);
    Vector2 miscRoomPortalOffset = new Vector2(0, 7);
    Portal itemStorePortal;
    Portal skillStorePortal;
    Portal miscRoomPortal;

    bool survivalRoomsCleared;

    void Awake()
    {
        exitPortalPrefab = ChaosBundle.Get("Assets/Prefabs/Environment/ExitPortal.prefab");
        miniBossGroupCount = miniBossGroupList.Count;
        if (miniBossSelectedIndex == -1)
        {
            // Random.Range with int bounds excludes the upper bound, so the index runs from 0 to
            // count - 1.
            miniBossSelectedIndex = UnityEngine.Random.Range(0, miniBossGroupCount);
        }
    }

    void Start()
    {
        currentPosition = transform.position;
        centerSpawnLocation = currentPosition + Vector2.up * 4;
        CompassIndicatorTrigger.Spawn(Compass.CompassIndicatorType.Exit, centerSpawnLocation, transform);


        switch (Level.element)
        {
            case ElementType.Water:
                eeDict[Enemy.EName.Knight] = Enemy.EName.FrostKnight;
                eeDict[Enemy.EName.SkeletonMage] = Enemy.EName.FrostMage;
                eeDict[Enemy.EName.Rogue] = Enemy.EName.FrostRogue;
                eeDict[Enemy.EName.Archer] = Enemy.EName.FrostArcher;
                break;
            case ElementType.Earth:
                eeDict[Enemy.EName.Knight] = Enemy.EName.EarthKnight;
                eeDict[Enemy.EName.SkeletonMage] = Enemy.EName.EarthMage;
                eeDict[Enemy.EName.Rogue] = Enemy.EName.EarthRogue;
                eeDict[Enemy.EName.Archer] = Enemy.EName.EarthArcher;
                break;
            case ElementType.Fire:
                eeDict[Enemy.EName.Knight] = Enemy.EName.FlameKnight;
                eeDict[Enemy.EName.SkeletonMage] = Enemy.EName.FlameMage;
                eeDict[Enemy.EName.Rogue] = Enemy.EName.FlameRogue;
                eeDict[Enemy.EName.Archer] = Enemy.EName.FlameArcher;
                break;
            default:
                break;
        }
    }


    void Update()
    {
        if (survivalRoomsCleared)
        {
            // The banner appears once, when the 0.5-second stopwatch started at the clear has run
            // out.
            if (!announcementDisplayed && ChaosStopwatch.Check(announceStopwatchID))
            {
                string tempText = TextManager.GetUIText("exitRoom-victory");
                float length = 1;


                GameController.stageTitleUI.Announce(tempText, length, 91, StageTitleUI.yellowColor, StageTitleUI.yellowColor, true, 1, 0, false, StageTitleUI.yellowOutlineColor, StageTitleUI.longLineScale, StageTitleUI.yellowOutlineColor);

                SoundManager.PlayAudio("FloorVictory");
                announcementDisplayed = true;
            }


            // After the 3-second stopwatch, the exit portal appears at the handler's own position.
            // The side-room portals hidden by Activate are then re-enabled, each with a teleport
            // effect.
            if (!exitSpawned && ChaosStopwatch.Check(portalStopwatchID))
            {
                exitSpawned = true;
                Instantiate(exitPortalPrefab, currentPosition, Quaternion.identity);
                PortalSpawnEffect(currentPosition + Vector2.down, 1.5f);
                if (itemStorePortal != null)
                {
                    PortalSpawnEffect(itemStorePortal.transform.position);
                    itemStorePortal.gameObject.SetActive(true);
                }
                if (skillStorePortal != null)
                {
                    PortalSpawnEffect(skillStorePortal.transform.position);
                    skillStorePortal.gameObject.SetActive(true);
                }
                if (miscRoomPortal != null)
                {
                    PortalSpawnEffect(miscRoomPortal.transform.position);
                    miscRoomPortal.gameObject.SetActive(true);
                }
                SoundManager.PlayAudio("ExitPortal");
            }
        }
        else if (survivalRoomCreated)
        {
            // Polled every frame during the fight; once true it stays true, so the clear handling
            // below runs exactly once.
            survivalRoomsCleared = CheckCleared;
            if (survivalRoomsCleared)
            {
                TimeScaleController.StandardFreezeIntoEaseOutTimeScale();
                StartCoroutine(CreateTreasureChestDelayed());
                // Both stopwatches start on the same frame, so the banner follows the clear by 0.5
                // s and the portals follow it by 3 s.
                portalStopwatchID = ChaosStopwatch.Begin(portalSpawnTime);
                CastingCirclePool.Spawn("Draw", currentPosition, false, null, true, true, portalSpawnTime, 0f, 0f, null, portalSpawnTime);
                announceStopwatchID = ChaosStopwatch.Begin(announceTime);

                if (floorClearedHandlers != null)
                {
                    floorClearedHandlers();
                }
            }
        }

        // While the fight is on, Update returns here, so no side-room portal can be created before
        // the exit opens.
        if (survivalRoomCreated && !survivalRoomsCleared)
        {
            return;
        }

        //Spawning portals only if they are found and cleared
        //Are in update because awake and start are already over before clearance
        if (!itemStorePortalSpawned && Level.itemStoreFound && Level.exitFound)
        {
            itemStorePortal = Globals.ChaosInst<Portal>(Portal.Prefab, transform.parent, currentPosition + itemStorePortalOffset);
            itemStorePortal.color = itemStorePortalColor;
            itemStorePortal.targetLocation = Level.itemStorePortalOutPosition;
            // The arrival point is stored as its offset from targetLocation, taken from the
            // level's recorded in and out positions.
            itemStorePortal.targetSpawnOffset = Level.itemStorePortalInPosition - Level.itemStorePortalOutPosition;
            itemStorePortal.createReturnPortal = true;
            itemStorePortal.returnPortalSpawnOffset = exitVectorOffset;

            itemStorePortalSpawned = true;
        }
        if (!skillStorePortalSpawned && Level.skillStoreFound && Level.exitFound)
        {
            skillStorePortal = Globals.ChaosInst<Portal>(Portal.Prefab, transform.parent, currentPosition + skillStorePortalOffset);
            skillStorePortal.color = skillStorePortalColor;
            skillStorePortal.targetLocation = Level.skillStorePortalOutPosition;
            skillStorePortal.targetSpawnOffset = Level.skillStorePortalInPosition - Level.skillStorePortalOutPosition;
            skillStorePortal.createReturnPortal = true;
            skillStorePortal.returnPortalSpawnOffset = exitVectorOffset;

            skillStorePortalSpawned = true;
        }
        if (!miscRoomPortalSpawned && Level.miscRoomFound && Level.exitFound)
        {
            miscRoomPortal = Globals.ChaosInst<Portal>(Portal.Prefab, transform.parent, currentPosition + miscRoomPortalOffset);
            miscRoomPortal.color = miscRoomPortalColor;
            miscRoomPortal.targetLocation = Level.miscRoomPortalOutPosition;
            miscRoomPortal.targetSpawnOffset = Level.miscRoomPortalInPosition - Level.miscRoomPortalOutPosition;
            miscRoomPortal.createReturnPortal = true;
            miscRoomPortal.returnPortalSpawnOffset = exitVectorOffset;

            miscRoomPortalSpawned = true;
        }
    }

    /// <summary>
    /// The effect plays half a unit above the given point. The exit passes a point one unit below
    /// itself at scale 1.5, so its effect sits half a unit under the portal.
    /// </summary>
    void PortalSpawnEffect(Vector2 givenPosition, float givenScale = 1)
    {
        AnimEffect tempEffect = PoolManager.GetPoolItem<AnimEffect>("TeleportEffect");
        tempEffect.Play(givenPosition + Vector2.up * 0.5f, "", 0.125f, scale: givenScale);
    }

    /// <summary>
    /// Entry point that starts the encounter. Hiding the side-room portals already spawned keeps
    /// them unusable until the exit opens.
    /// </summary>
    public void Activate()
    {
        //Enable wave spawns
        CreateExitSurvivalRooms();
        survivalRoomCreated = true;

        //set spawn room portal to disabled.
        if (itemStorePortal != null)
        {
            itemStorePortal.gameObject.SetActive(false);
        }
        if (skillStorePortal != null)
        {
            skillStorePortal.gameObject.SetActive(false);
        }
        if (miscRoomPortal != null)
        {
            miscRoomPortal.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The chest spawns under the room's parent, 3 units above the exit, and is then moved under
    /// this handler; it uses the mini-boss loot table.
    /// </summary>
    void CreateTreasureChest()
    {
        TreasureChest tempChest = Globals.ChaosInst<TreasureChest>(TreasureChest.Prefab, transform.parent, currentPosition + treasureOffset);

        tempChest.lootTableName = "TreasureChestMiniBoss";
        tempChest.transform.SetParent(transform);
    }

    /// <summary>
    /// Yields the two shared Globals wait objects one after another, so the chest appears after the
    /// clear rather than on the same frame.
    /// </summary>
    IEnumerator CreateTreasureChestDelayed()
    {
        yield return Globals.waitForOne;
        yield return Globals.waitForQuarter;
        CreateTreasureChest();
        yield break;
    }

    /// <summary>
    /// Difficulty is the share of the floor's enemies still undefeated. For example, with 30%
    /// defeated it is 0.7, and each swappable enemy then has a 0.35 chance to become its element
    /// variant. The first BoxCollider2D, disabled in CreateSurvivalRoom, is resized to 16 by 12 and
    /// switched back on.
    /// </summary>
    void CreateExitSurvivalRooms()
    {
        difficultyValue = (1f - Level.EnemyDefeatedPercentage);
        elementSwapChance = difficultyValue * .5f;

        currentSRoom = CreateSurvivalRoom(difficultyValue);
        BoxCollider2D tempBC = currentSRoom.GetComponent<BoxCollider2D>();
        tempBC.size = new Vector2(16, 12);
        tempBC.enabled = true;
    }

    SurvivalRoom CreateSurvivalRoom(float givenValue)
    {
        currentSRoom = Globals.ChaosInst<SurvivalRoom>(SurvivalRoom.Prefab, transform, centerSpawnLocation + Vector2.down);

        //Turn off default enemy spawning collider.
        foreach (BoxCollider2D roomCollider in currentSRoom.GetComponents<BoxCollider2D>())
        {
            roomCollider.enabled = false;
        }

        //Select random enemy List
        miniBossSelectedIndex = (miniBossSelectedIndex + UnityEngine.Random.Range(1, miniBossGroupCount)) % miniBossGroupCount; 
        currentEnemyList = miniBossGroupList[miniBossSelectedIndex];

        //Initial Spawn
        initSpawnTime = 1.5f;
        CreateEnemyFactory(currentEnemyList[0], centerSpawnLocation + Vector2.down, initSpawnTime, currentSRoom.transform);

        // More undefeated enemies keep more of the group: above 0.7 nothing is removed, above 0.4
        // one, above 0.1 two, otherwise three. For example, 0.5 removes one, leaving 6 - 1 - 1 = 4
        // ring enemies.
        int replacementCount = givenValue > 0.7f ? 0 : (givenValue > 0.4f ? 1 : (givenValue > 0.1f ? 2 : 3));

        //Spawn Remaining Enemies
        int numEnemies = currentEnemyList.Count - replacementCount - 1; //Minus one to less initial spawn
        // GetRange from index 1 skips the centre enemy and drops trailing names into a copy, so
        // the shuffle leaves the shared group list in order.
        currentEnemyList = new List<Enemy.EName>(currentEnemyList.GetRange(1, Mathf.Max(1, numEnemies))); //Make sure at least one enemy left if you give it all creeps
        currentEnemyList.Shuffle();
        for (int i = 0; i < numEnemies; i++)
        {
            // Each ring enemy spawns 0.1 to 0.5 s after the centre one, enemySpawnRange units from
            // the centre along the vector Globals.GetCirclePositionVector gives for its index.
            CreateEnemyFactory(currentEnemyList[i], centerSpawnLocation + Globals.GetCirclePositionVector(numEnemies + 1, i + 1) * enemySpawnRange, initSpawnTime + UnityEngine.Random.Range(0.1f, 0.5f), currentSRoom.transform);
        }

        return currentSRoom;
    }


    /// <summary>
    /// Names without an entry in eeDict, such as Ghoul and every Super enemy, are always returned
    /// unchanged; the others swap when Random.value is at or below elementSwapChance.
    /// </summary>
    Enemy.EName RollForElemental(Enemy.EName givenName)
    {
        if (eeDict.ContainsKey(givenName) && Random.value <= elementSwapChance)
        {
            return eeDict[givenName];
        }
        return givenName;
    }

    /// <summary>
    /// Sets up a factory under the survival room for a single spawn cycle of one enemy after
    /// givenTimer seconds, with a possible element swap, loot drops off and disableCountDeath set.
    /// </summary>
    void CreateEnemyFactory(Enemy.EName givenName, Vector2 givenLoc, float givenTimer, Transform givenTrans)
    {
        EnemyFactory tempFactory = Globals.ChaosInst<EnemyFactory>(EnemyFactory.Prefab, givenTrans, givenLoc);
        tempFactory.enemyPrefabKey = RollForElemental(givenName).ToString();
        tempFactory.spawnTimer = givenTimer;
        tempFactory.maxSpawnCycles = 1;
        tempFactory.enemiesPerCycle = 1;
        tempFactory.invalidSpawnArea = Vector2.zero;
        tempFactory.spawnArea = Vector2.zero;
        tempFactory.enemiesDropLoot = false;
        tempFactory.disableCountDeath = true;
    }

}
