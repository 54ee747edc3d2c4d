using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Chaos.ListExtensions;

// Handles automatically adding enemies to each room during level creation.
// This is a heavily recursive algorithm.
// If you create a new enemy prefab, you will need to add it to the dictionary when it's created
// so that any new enemy will be added to random level generation.
// Note: The bigger the room, the more enemies spawn. On average this causes about a 10 percent increase 
// in the amount of enemies that would spawn in normal rooms but also generates survival rooms.
public class EnemyDecorator : Decorator {
	public class EnemyGroup {
		public const int maxCenterEnemies = 4;

		/*----------------------------------------------------------------------------
			class accessors.
		----------------------------------------------------------------------------*/
		private List<Enemy.EName> enemyList;
		public List<Enemy.EName> EnemyList { get { return enemyList; } }
		public int GroupCount { get { return enemyList.Count; } }
		public float GroupValue { get { 
				float tempVal = 0;
				for(int i = 0; i < enemyList.Count; i++){
					// This throws if an enemy has no entry in enemyValuesDict, so every name used
					// in a group needs a value.
					tempVal += enemyValuesDict[enemyList[i]];
				}
				return tempVal;
			}
		}
		public bool allowAdds;
		public int addsCount;
		public bool isSurvivalRoom;
		public int centerCount;
		public float survivalExcludeDist = 4;

		public EnemyGroup(int centerEnemies = 0, bool addsAllowed = true, bool survivalRoom = false) {
			enemyList = new List<Enemy.EName>();
			centerCount = centerEnemies;
			allowAdds = addsAllowed;
			isSurvivalRoom = survivalRoom;
		}


		public EnemyGroup(Enemy.EName givenEnemy, int centerEnemies = 0, bool addsAllowed = true, bool survivalRoom = false) {
			enemyList = new List<Enemy.EName>();
			enemyList.Add(givenEnemy);
			centerCount = centerEnemies;
			allowAdds = addsAllowed;
			isSurvivalRoom = survivalRoom;
		}


		public EnemyGroup(List<Enemy.EName> givenList, int centerEnemies = 0, bool addsAllowed = true, bool survivalRoom = false) {
			// The given list is stored by reference, not copied, so later Add or Remove calls
			// change the caller's list too.
			enemyList = givenList ?? new List<Enemy.EName>();
			centerCount = centerEnemies;
			allowAdds = addsAllowed;
			isSurvivalRoom = survivalRoom;
		}


		public EnemyGroup(EnemyGroup givenGroup) {
			// ToList makes a separate list so the template group stays untouched. Note that
			// addsCount is not copied and starts at 0.
			enemyList = givenGroup.EnemyList.ToList();
			centerCount = givenGroup.centerCount;
			allowAdds = givenGroup.allowAdds;
			isSurvivalRoom = givenGroup.isSurvivalRoom;
		}
		// End EnemyGroup Setup

		/*----------------------------------------------------------------------------
			Class funcitons.
		----------------------------------------------------------------------------*/
		public EnemyGroup Add(Enemy.EName givenEnemy, bool isAdd = false) {
			enemyList.Add(givenEnemy);
			if (isAdd)
				addsCount += 1;
			return this;
		}


		public EnemyGroup Add(List<Enemy.EName> givenList, bool isAdd = false) {
			if (givenList == null)
				return this;
			enemyList.AddRange(givenList);
			if (isAdd)
				addsCount += givenList.Count;
			return this;
		}


		public EnemyGroup Remove(Enemy.EName givenEnemy) {
			// Remove drops only the first matching entry, so duplicates need one call each.
			enemyList.Remove(givenEnemy);
			return this;
		}


		public EnemyGroup Remove(List<Enemy.EName> givenList) {
			if (givenList == null)
				return this;
			for (int i = 0; i < givenList.Count; i++) {
				enemyList.Remove(givenList[i]);
			}
			return this;
		}


		public bool Contains(Enemy.EName givenEnemy)
		{
			return enemyList.Contains(givenEnemy);
		}


		/// <summary>
		/// A null list allows everything. Otherwise every member must appear in the list, and an
		/// empty group is always allowed.
		/// </summary>
		public bool IsAllowed(List<Enemy.EName> givenList) {
			if (givenList != null) {
				for (int i = 0; i < enemyList.Count; i++) {
					if (!givenList.Contains(enemyList[i]))
						return false;
				}
			}
			return true;
		}
	}

	const int maxAttempts = 4;
	/// <summary>
	/// In adds mode the weight is |5 - group value| truncated to an int, so a group worth exactly 5
	/// gets weight 0.
	/// </summary>
	const float maxSingleAddValue = 5f;        // Used for weighted chances. Smaller numbers mean more chance for cumulative modifiers.
												// Previously 2.
	const float survivalRoomChance = 0.25f;		// Chance a room can be chosen to be a survival room.
	const float roomSizeValueRatio = 0.0625f;	// The ratio to calculate a new room size.
	const float coopSizeValueRatio = 0.125f;

	const int decoratorRulePadding = 2;
	const float enemyValueMultiplier = 1f;          // Used for rebalancing all enemy point multipliers. Makes it easy to bump up of down; negate elemental.
	const float elementalReplacementChance = 0.5f;  // Chance to use elemental enemy instead of standard.

	/*----------------------------------------------------------------------------
		Instance vars
	----------------------------------------------------------------------------*/
	
	/// <summary>
	/// Dictionary of enemy prefabs and how much they cost in relation to the others. Decreases/Increases the density of each enemy based on power.
	/// </summary>
	private static Dictionary<Enemy.EName,float> enemyValuesDict;
	protected Dictionary<EnemyDecoration,List<EnemyGroup>> enemyAddsGroupDict;
	protected Dictionary<EnemyDecoration,List<EnemyGroup>> enemyCoreGroupDict;
	protected Dictionary<EnemyDecoration,List<EnemyGroup>> enemySurvGroupDict;
	protected bool initialize;
	protected Dictionary<Enemy.EName, List<Enemy.EName>> eeDict;
	protected List<EnemyDecoration> availableDecorationsList;
	protected List<IntVec2> validPositions;
	protected List<Vector2> currentEnemyPositions;

	/// <summary>
	/// Used for chacking the room size in tiles for density calcualtions.
	/// </summary>
	private float calcSizeValueRatio = roomSizeValueRatio;
	private Vector2 spawnOffset = new Vector2(0.5f, -0.5f);
	private IntVec2 roomPadding = new IntVec2(4, decoratorRulePadding);
	protected float roomEnemyValue;
	protected float currentEnemyValue;
	private WeightedRandomizer wRandomizer;
    
	/*----------------------------------------------------------------------------
		Class setup.
	----------------------------------------------------------------------------*/
	public EnemyDecorator() {
		// The values dictionary is static but reassigned on each construction, so the newest
		// decorator's values apply to all EnemyGroup.GroupValue calls.
		enemyValuesDict = new Dictionary<Enemy.EName,float>();
		enemyAddsGroupDict = new Dictionary<EnemyDecoration,List<EnemyGroup>>();	
		enemyCoreGroupDict = new Dictionary<EnemyDecoration,List<EnemyGroup>>();	
		enemySurvGroupDict = new Dictionary<EnemyDecoration,List<EnemyGroup>>();	
		availableDecorationsList = new List<EnemyDecoration>();
		validPositions = new List<IntVec2>();
		currentEnemyPositions = new List<Vector2>();
		wRandomizer = new WeightedRandomizer();
		initialize = true;
	}

	int AddCountRange {
		get {
			// Range with int arguments excludes the top: 1 to 4 adds in co-op and 0 to 2 solo.
			if (GameController.coopOn)
				return UnityEngine.Random.Range(1, 5);
			else
				return UnityEngine.Random.Range(0, 3);
		}
	}

	public override void InitDecorations() {}

	// Called once by the TileGridMap.
	public virtual void InitializeDecorator() {
		InitEnemyValuesDict();
		InitEnemyGroupDict();
		CleanAllEnemyGroupDicts();
		initialize = false;
	}

    // Sets the budget and base points of each enemy. Also sets which enemies are allowed.
    // If you are adding enemies, alter this and the InitEnemyDict to account for strength.
    //
    // Right now there are three main "groups": a core, survival center, and adds. 
    // Core adds only a smaller amount of enemies due to it's single room structure. We want this to be the toughest area.
    // Center spawns more enemies due to multiple rooms as well as items.
    // Adds spawn even more enemies but spread out over a larger area of the level as well as survival rooms.

    // To get a size ratio for survival rooms budget, set a weight for a set of survival rooms you design. For instance a 6x6
    // board of adds + a core spawns to about 26 points which is around an average enemy point value of a normal room for a level
    // with 30-35 one routes and 50% branches. The average enemy value for a room is 10 on such levels. In survival rooms you
    // want to take advantage of larger board sizes.
	public virtual void InitEnemyValuesDict() {
		// The ratio is read on every initialization, so co-op must be set before the first
		// Decorate for the larger budget to apply.
		calcSizeValueRatio = GameController.coopOn ? coopSizeValueRatio : roomSizeValueRatio;
		
		// Base values. bigger values mean more enemies.
		enemyValuesDict.Clear();
        // Weak enemies.
        enemyValuesDict[Enemy.EName.Blob] = 0.5f;
        enemyValuesDict[Enemy.EName.Ghoul] = 1f;
        // Range of power.
		enemyValuesDict[Enemy.EName.EnemyTurret] = 2f;
		enemyValuesDict[Enemy.EName.Summoner] = 4f;
		// Familiars.
		enemyValuesDict[Enemy.EName.OrbChargeFamiliar] = 2f;
		enemyValuesDict[Enemy.EName.OrbRevolveFamiliar] = 2f;
		enemyValuesDict[Enemy.EName.OrbShootFamiliar] = 2f;
		// Inert but powerful.
		enemyValuesDict[Enemy.EName.Coffin] = 4f;
		enemyValuesDict[Enemy.EName.MovingStatue] = 4f;
        // Roster
		enemyValuesDict[Enemy.EName.Archer] = 3f;
		enemyValuesDict[Enemy.EName.Knight] = 2f;
		enemyValuesDict[Enemy.EName.SkeletonMage] = 3f;
		enemyValuesDict[Enemy.EName.Rogue] = 4f;
		enemyValuesDict[Enemy.EName.Lancer] = 2.5f;

        // Elemental enemies
        enemyValuesDict[Enemy.EName.FrostKnight] = 4f;
        enemyValuesDict[Enemy.EName.FrostMage] = 4f;
        enemyValuesDict[Enemy.EName.FrostRogue] = 4f;
        enemyValuesDict[Enemy.EName.FrostArcher] = 4f;

        enemyValuesDict[Enemy.EName.EarthKnight] = 4f;
        enemyValuesDict[Enemy.EName.EarthMage] = 4f;
        enemyValuesDict[Enemy.EName.EarthRogue] = 4f;
        enemyValuesDict[Enemy.EName.EarthArcher] = 4f;

        enemyValuesDict[Enemy.EName.FlameKnight] = 4f;
        enemyValuesDict[Enemy.EName.FlameMage] = 4f;
        enemyValuesDict[Enemy.EName.FlameRogue] = 4f;
        enemyValuesDict[Enemy.EName.FlameArcher] = 4f;
    }
	
    /// <summary>
    /// Sets the enemy groups of quantities and combinations of enemies are available to be spawner.
    /// These lists are further cleaned based on the current element.
    /// </summary>
	public virtual void InitEnemyGroupDict() {
		// FIRST Adds dict.
		enemyAddsGroupDict[EnemyAddsDecoration.Adds1x1] = new List<EnemyGroup>{ 
			new EnemyGroup(Enemy.EName.Blob),
            new EnemyGroup(Enemy.EName.Ghoul),
            new EnemyGroup(Enemy.EName.Knight),
            new EnemyGroup(Enemy.EName.SkeletonMage),
            new EnemyGroup(Enemy.EName.Rogue),
            new EnemyGroup(Enemy.EName.Archer)
		};

		// SECOND Core Dicts.
		// Make sure to initialize the core dictionaries for each different type.
		enemyCoreGroupDict[EnemyCoreDecoration.Core4x4] = new List<EnemyGroup>();
		enemyCoreGroupDict[EnemyCoreDecoration.Core6x6] = new List<EnemyGroup>();
		enemyCoreGroupDict[EnemyCoreDecoration.Core8x8] = new List<EnemyGroup>();
		// Make sure to initialize the survival dictionaries for each different type.
		enemySurvGroupDict[EnemySurvivalDecoration.Surv4x4] = new List<EnemyGroup>();
		enemySurvGroupDict[EnemySurvivalDecoration.Surv6x6] = new List<EnemyGroup>();
		enemySurvGroupDict[EnemySurvivalDecoration.Surv8x8] = new List<EnemyGroup>();

		// 4x4 Core Group. 95+% should use this one
        List<EnemyGroup> tempCoreGroup = enemyCoreGroupDict[EnemyCoreDecoration.Core4x4];

        tempCoreGroup.AddRange(new List<EnemyGroup> { 
			new EnemyGroup(1,true,false).Add(Enemy.EName.Coffin, false),
			new EnemyGroup(1,true,false).Add(Enemy.EName.MovingStatue, false),
			new EnemyGroup(1,true,false).Add(new List<Enemy.EName>(){Enemy.EName.SkeletonMage, Enemy.EName.Knight}, false),
			new EnemyGroup(1,true,false).Add(new List<Enemy.EName>(){Enemy.EName.Archer, Enemy.EName.Rogue}, false),
			new EnemyGroup(1,true,false).Add(new List<Enemy.EName>(){Enemy.EName.EnemyTurret, Enemy.EName.Ghoul, Enemy.EName.Ghoul}, false),
			new EnemyGroup(1,true,false).Add(new List<Enemy.EName>(){Enemy.EName.Lancer, Enemy.EName.Ghoul, Enemy.EName.Ghoul}, false),
			new EnemyGroup(2,true,false).Add(new List<Enemy.EName>(){Enemy.EName.Knight, Enemy.EName.Rogue}, false),
			new EnemyGroup(2,true,false).Add(new List<Enemy.EName>(){Enemy.EName.SkeletonMage, Enemy.EName.SkeletonMage}, false),
			new EnemyGroup(2,true,false).Add(new List<Enemy.EName>(){Enemy.EName.Archer, Enemy.EName.Archer}, false),
			new EnemyGroup(2,true,false).Add(new List<Enemy.EName>(){Enemy.EName.Archer, Enemy.EName.Lancer}, false),
			new EnemyGroup(2,true,false).Add(new List<Enemy.EName>(){Enemy.EName.Rogue, Enemy.EName.Rogue}, false),
			new EnemyGroup(4,true,false).Add(new List<Enemy.EName>(){Enemy.EName.Blob, Enemy.EName.Blob, Enemy.EName.Blob, Enemy.EName.Blob}, false),
			new EnemyGroup(3,true,false).Add(new List<Enemy.EName>(){Enemy.EName.Ghoul, Enemy.EName.Ghoul, Enemy.EName.Ghoul}, false),
			new EnemyGroup(3,true,false).Add(new List<Enemy.EName>(){Enemy.EName.Knight, Enemy.EName.Knight, Enemy.EName.Knight}, false)
		});

		// 6x6 Core Group. Ensure a starting 1 Summoner for balance.
		List<EnemyGroup> tempCore6Group = enemyCoreGroupDict[EnemyCoreDecoration.Core6x6];
		tempCore6Group.AddRange(new List<EnemyGroup>{
			new EnemyGroup(1,true,false).Add(new List<Enemy.EName>{Enemy.EName.Summoner, Enemy.EName.Ghoul, Enemy.EName.Ghoul}, false),
			new EnemyGroup(1,true,false).Add(new List<Enemy.EName>{Enemy.EName.Archer, Enemy.EName.Knight, Enemy.EName.Knight}, false),
			new EnemyGroup(1,true,false).Add(new List<Enemy.EName>{Enemy.EName.Lancer, Enemy.EName.Knight, Enemy.EName.Knight}, false),
			new EnemyGroup(1,true,false).Add(new List<Enemy.EName>{Enemy.EName.Rogue, Enemy.EName.Knight, Enemy.EName.Knight}, false),
			new EnemyGroup(1,true,false).Add(new List<Enemy.EName>{Enemy.EName.SkeletonMage, Enemy.EName.Knight, Enemy.EName.Knight}, false),
			new EnemyGroup(2,true,false).Add(new List<Enemy.EName>{Enemy.EName.Coffin, Enemy.EName.Coffin}, false),
			new EnemyGroup(2,true,false).Add(new List<Enemy.EName>{Enemy.EName.Lancer, Enemy.EName.Lancer}, false),
			new EnemyGroup(2,true,false).Add(new List<Enemy.EName>{Enemy.EName.Coffin, Enemy.EName.Lancer}, false),
			new EnemyGroup(2,true,false).Add(new List<Enemy.EName>{Enemy.EName.Archer, Enemy.EName.Rogue, Enemy.EName.Ghoul, Enemy.EName.Ghoul}, false),
			new EnemyGroup(2,true,false).Add(new List<Enemy.EName>{Enemy.EName.SkeletonMage, Enemy.EName.SkeletonMage, Enemy.EName.Ghoul, Enemy.EName.Ghoul}, false),
			new EnemyGroup(3,true,false).Add(new List<Enemy.EName>{Enemy.EName.Knight, Enemy.EName.Knight, Enemy.EName.Knight, Enemy.EName.Ghoul, Enemy.EName.Ghoul}, false),
			new EnemyGroup(3,true,false).Add(new List<Enemy.EName>{Enemy.EName.Coffin, Enemy.EName.SkeletonMage, Enemy.EName.SkeletonMage}, false),
			new EnemyGroup(3,true,false).Add(new List<Enemy.EName>{Enemy.EName.MovingStatue, Enemy.EName.EnemyTurret, Enemy.EName.EnemyTurret}, false),
			new EnemyGroup(3,true,false).Add(new List<Enemy.EName>{Enemy.EName.EnemyTurret, Enemy.EName.EnemyTurret, Enemy.EName.EnemyTurret}, false)
		});

		// 8x8 Core Group. Max at 2 Summoners for balance.
		List<EnemyGroup> tempCore8Group = enemyCoreGroupDict[EnemyCoreDecoration.Core8x8];
		tempCore8Group.AddRange(new List<EnemyGroup>{
			new EnemyGroup(1,false,false).Add(new List<Enemy.EName>{Enemy.EName.MovingStatue, Enemy.EName.Summoner, Enemy.EName.Ghoul, Enemy.EName.Ghoul}, false),
			new EnemyGroup(1,false,false).Add(new List<Enemy.EName>{Enemy.EName.MovingStatue, Enemy.EName.Lancer, Enemy.EName.Ghoul, Enemy.EName.Ghoul}, false),
			new EnemyGroup(2,false,false).Add(new List<Enemy.EName>{Enemy.EName.Archer, Enemy.EName.Archer, Enemy.EName.Knight, Enemy.EName.Knight}, false),
			new EnemyGroup(2,false,false).Add(new List<Enemy.EName>{Enemy.EName.Summoner, Enemy.EName.Summoner}, false),
			new EnemyGroup(2,false,false).Add(new List<Enemy.EName>{Enemy.EName.SkeletonMage, Enemy.EName.SkeletonMage, Enemy.EName.Knight, Enemy.EName.Knight}, false),
			new EnemyGroup(3,false,false).Add(new List<Enemy.EName>{Enemy.EName.Ghoul, Enemy.EName.Ghoul, Enemy.EName.Ghoul, Enemy.EName.Ghoul, Enemy.EName.Ghoul, Enemy.EName.Ghoul}, false),
			new EnemyGroup(3,false,false).Add(new List<Enemy.EName>{Enemy.EName.Summoner, Enemy.EName.Coffin, Enemy.EName.Coffin}, false),
			new EnemyGroup(3,false,false).Add(new List<Enemy.EName>{Enemy.EName.Lancer, Enemy.EName.Coffin, Enemy.EName.Coffin}, false),
			new EnemyGroup(4,false,false).Add(new List<Enemy.EName>{Enemy.EName.Archer, Enemy.EName.SkeletonMage, Enemy.EName.Knight, Enemy.EName.Rogue}, false)
		});


		// THIRD Survival Dicts.

		// 4x4 survival group.
		List<EnemyGroup> tempSurv4Group = enemySurvGroupDict[EnemySurvivalDecoration.Surv4x4];
		tempSurv4Group.AddRange(new List<EnemyGroup>{
			new EnemyGroup(3,true, false).Add(new List<Enemy.EName>{Enemy.EName.Knight, Enemy.EName.Ghoul, Enemy.EName.Ghoul}, false),
			new EnemyGroup(3,true, false).Add(new List<Enemy.EName>{Enemy.EName.Lancer, Enemy.EName.Ghoul, Enemy.EName.Ghoul}, false),
			new EnemyGroup(3,true, false).Add(new List<Enemy.EName>{Enemy.EName.SkeletonMage, Enemy.EName.Ghoul, Enemy.EName.Ghoul}, false),
			new EnemyGroup(3,true, false).Add(new List<Enemy.EName>{Enemy.EName.Archer, Enemy.EName.Ghoul, Enemy.EName.Ghoul}, false),
			new EnemyGroup(3,true, false).Add(new List<Enemy.EName>{Enemy.EName.Rogue, Enemy.EName.Ghoul, Enemy.EName.Ghoul}, false),
			new EnemyGroup(4,true, true).Add(new List<Enemy.EName>{Enemy.EName.Blob, Enemy.EName.Blob, Enemy.EName.Blob, Enemy.EName.Blob}, false),
			new EnemyGroup(4,true, true).Add(new List<Enemy.EName>{Enemy.EName.Blob, Enemy.EName.Blob, Enemy.EName.Ghoul, Enemy.EName.Ghoul}, false),
			new EnemyGroup(3,true, true).Add(new List<Enemy.EName>{Enemy.EName.Ghoul, Enemy.EName.Ghoul, Enemy.EName.Ghoul}, false),
			new EnemyGroup(2,true, true).Add(new List<Enemy.EName>{Enemy.EName.Knight, Enemy.EName.Knight}, false),
			new EnemyGroup(2,true, true).Add(new List<Enemy.EName>{Enemy.EName.Lancer, Enemy.EName.Lancer}, false),
			new EnemyGroup(2,true, true).Add(new List<Enemy.EName>{Enemy.EName.SkeletonMage, Enemy.EName.SkeletonMage}, false),
			new EnemyGroup(2,true, true).Add(new List<Enemy.EName>{Enemy.EName.Archer, Enemy.EName.Archer}, false),
			new EnemyGroup(2,true, true).Add(new List<Enemy.EName>{Enemy.EName.Rogue, Enemy.EName.Rogue}, false),
			new EnemyGroup(3,true, true).Add(new List<Enemy.EName>{Enemy.EName.Summoner, Enemy.EName.Ghoul, Enemy.EName.Ghoul}, false)
		});

		// 6x6 survival group.
		List<EnemyGroup> tempSurv6Group = enemySurvGroupDict[EnemySurvivalDecoration.Surv6x6];
		tempSurv6Group.AddRange(new List<EnemyGroup>{
			new EnemyGroup(3,false, true).Add(new List<Enemy.EName>{Enemy.EName.Ghoul, Enemy.EName.Ghoul, Enemy.EName.EnemyTurret, Enemy.EName.Knight, Enemy.EName.Knight, Enemy.EName.Archer}, false),
			new EnemyGroup(3,false, true).Add(new List<Enemy.EName>{Enemy.EName.Ghoul, Enemy.EName.Ghoul, Enemy.EName.Ghoul, Enemy.EName.Rogue, Enemy.EName.Rogue}, false),
			new EnemyGroup(3,false, true).Add(new List<Enemy.EName>{Enemy.EName.Ghoul, Enemy.EName.Ghoul, Enemy.EName.Rogue, Enemy.EName.Knight, Enemy.EName.Knight, Enemy.EName.Lancer}, false),
			new EnemyGroup(4,false, true).Add(new List<Enemy.EName>{Enemy.EName.Ghoul, Enemy.EName.Ghoul, Enemy.EName.Ghoul, Enemy.EName.Ghoul, Enemy.EName.Knight, Enemy.EName.Knight, Enemy.EName.Knight}, false),
			new EnemyGroup(2,false, true).Add(new List<Enemy.EName>{Enemy.EName.SkeletonMage, Enemy.EName.SkeletonMage, Enemy.EName.Summoner, Enemy.EName.Summoner}, false),
			new EnemyGroup(2,false, true).Add(new List<Enemy.EName>{Enemy.EName.SkeletonMage, Enemy.EName.SkeletonMage, Enemy.EName.Archer, Enemy.EName.Archer}, false),
			new EnemyGroup(4,false, true).Add(new List<Enemy.EName>{Enemy.EName.Blob, Enemy.EName.Blob, Enemy.EName.EnemyTurret, Enemy.EName.EnemyTurret, Enemy.EName.Ghoul, Enemy.EName.Ghoul, Enemy.EName.Archer}, false),
			new EnemyGroup(3,true, true).Add(new List<Enemy.EName>{Enemy.EName.Summoner, Enemy.EName.Ghoul, Enemy.EName.Ghoul, Enemy.EName.Summoner, Enemy.EName.Knight, Enemy.EName.Knight}, false),
			new EnemyGroup(5,true, true).Add(new List<Enemy.EName>{Enemy.EName.Blob, Enemy.EName.Blob, Enemy.EName.Blob, Enemy.EName.Blob, Enemy.EName.Blob, Enemy.EName.Coffin, Enemy.EName.Ghoul, Enemy.EName.Ghoul, Enemy.EName.Ghoul}, false) 
		});
        
		// 8x8 survival group. Lots of spots to cycle enemies.
		List<EnemyGroup> tempSurv8Group = enemySurvGroupDict[EnemySurvivalDecoration.Surv8x8];
		tempSurv8Group.AddRange(new List<EnemyGroup>{
			new EnemyGroup(3,false, true).Add(new List<Enemy.EName>{Enemy.EName.Ghoul, Enemy.EName.Ghoul, Enemy.EName.EnemyTurret, Enemy.EName.Knight, Enemy.EName.Knight, Enemy.EName.SkeletonMage, Enemy.EName.Rogue, Enemy.EName.Rogue, Enemy.EName.Archer}, false),
			new EnemyGroup(2,false, true).Add(new List<Enemy.EName>{Enemy.EName.EnemyTurret, Enemy.EName.EnemyTurret, Enemy.EName.SkeletonMage, Enemy.EName.SkeletonMage, Enemy.EName.Summoner, Enemy.EName.Summoner}, false),
			new EnemyGroup(3,false, true).Add(new List<Enemy.EName>{Enemy.EName.Ghoul, Enemy.EName.Ghoul, Enemy.EName.Ghoul, Enemy.EName.Knight, Enemy.EName.Knight, Enemy.EName.Knight, Enemy.EName.Lancer, Enemy.EName.Lancer}, false),
			new EnemyGroup(4,false, true).Add(new List<Enemy.EName>{Enemy.EName.Blob, Enemy.EName.Blob, Enemy.EName.Ghoul, Enemy.EName.Ghoul, Enemy.EName.Coffin, Enemy.EName.Coffin, Enemy.EName.Ghoul, Enemy.EName.Ghoul, Enemy.EName.Lancer, Enemy.EName.Lancer, Enemy.EName.Ghoul, Enemy.EName.Ghoul}, false)
		});

		// Elemental Enemies
		LoadElementalEnemies();
    }

	/// <summary>
	/// Randomly swaps enemies in the given group dictionary for their elemental variants.
	/// </summary>
	public void UpdateEnemyDictWithElements(Dictionary<EnemyDecoration,List<EnemyGroup>> givenGroupDict) {
		List<Enemy.EName> tempEnemyList;
		int enemyCount = 0;
		foreach (List<EnemyGroup> groupList in givenGroupDict.Values) {
			foreach (EnemyGroup enemyGroup in groupList) {
				tempEnemyList = enemyGroup.EnemyList;
				enemyCount = tempEnemyList.Count;
				for (int i = 0; i < enemyCount; i++) {
					// The count is read once, which is fine because replacements only overwrite
					// entries in place. Each eligible entry is swapped independently with 50%
					// chance, and this mutates the stored template groups.
					if (eeDict.ContainsKey(tempEnemyList[i]) && UnityEngine.Random.value < elementalReplacementChance)
						tempEnemyList[i] = GetRandomFromEEDict(tempEnemyList[i]);
				}
			}
		}
	}

	/// <summary>
	/// Gets a random elemental variant of the given enemy. Defaults to a Ghoul.
	/// </summary>
	private Enemy.EName GetRandomFromEEDict(Enemy.EName key) {
		if (!eeDict.ContainsKey(key))
			return Enemy.EName.Ghoul;
		// Random.Range with int arguments excludes the upper bound, so any index in the list can
		// be chosen.
		return eeDict[key][UnityEngine.Random.Range(0, eeDict[key].Count)];
	}

	/// <summary>
	/// Sets up the elemental variants for the current level element and mixes them into the group dictionaries.
	/// </summary>
	public void LoadElementalEnemies() {
		eeDict = new Dictionary<Enemy.EName, List<Enemy.EName>>();
		switch (Level.element) {
			case ElementType.Water:
				eeDict[Enemy.EName.Knight] = new List<Enemy.EName>{Enemy.EName.FrostKnight};
				eeDict[Enemy.EName.SkeletonMage] = new List<Enemy.EName>{Enemy.EName.FrostMage};
				eeDict[Enemy.EName.Rogue] = new List<Enemy.EName>{Enemy.EName.FrostRogue};
				eeDict[Enemy.EName.Archer] = new List<Enemy.EName>{Enemy.EName.FrostArcher};
				break;
			case ElementType.Earth:
				eeDict[Enemy.EName.Knight] = new List<Enemy.EName>{Enemy.EName.EarthKnight};
				eeDict[Enemy.EName.SkeletonMage] = new List<Enemy.EName>{Enemy.EName.EarthMage};
				eeDict[Enemy.EName.Rogue] = new List<Enemy.EName>{Enemy.EName.EarthRogue};
				eeDict[Enemy.EName.Archer] = new List<Enemy.EName>{Enemy.EName.EarthArcher};
				break;
			case ElementType.Fire:
				eeDict[Enemy.EName.Knight] = new List<Enemy.EName>{Enemy.EName.FlameKnight};
				eeDict[Enemy.EName.SkeletonMage] = new List<Enemy.EName>{Enemy.EName.FlameMage};
				eeDict[Enemy.EName.Rogue] = new List<Enemy.EName>{Enemy.EName.FlameRogue};
				eeDict[Enemy.EName.Archer] = new List<Enemy.EName>{Enemy.EName.FlameArcher};
				break;
		}
		// The adds dictionary is not swapped in place; instead, elemental types are appended to it
		// as extra single-enemy groups.
		UpdateEnemyDictWithElements(enemyCoreGroupDict);
		UpdateEnemyDictWithElements(enemySurvGroupDict);
		// Elemental enemies can also show up as adds.
		foreach (List<Enemy.EName> elementalList in eeDict.Values) {
			foreach (Enemy.EName elementalEnemy in elementalList) {
				enemyAddsGroupDict[EnemyAddsDecoration.Adds1x1].Add(new EnemyGroup(elementalEnemy));
			}
		}
	}

    /// <summary>
    /// Removes recipes that contain enemies that are not in the given list. Call before choosing in the Decorate function.
    /// </summary>
    public virtual void CleanAllEnemyGroupDicts() {
		// Use golden list.
		Enemy tempTestEnemy;
		List<Enemy.EName> enemiesWithValues = enemyValuesDict.Keys.ToList();
		// Clears out enemies that aren't of the current elemental side.
		for (int i = enemiesWithValues.Count - 1; i >= 0; i--) {
			// Each valued enemy must have a prefab registered under its enum name, or this lookup
			// fails. Enemies of other elements are dropped, so groups using them get removed.
			tempTestEnemy = Enemy.EnemyPrefabObjects[enemiesWithValues[i].ToString()].GetComponent<Enemy>();
			if(tempTestEnemy.element != Level.element && tempTestEnemy.element != ElementType.Neutral)
				enemiesWithValues.RemoveAt(i);
		}
		// Clean all dictionaries.
		// Clean out the adds.
		CleanEnemyGroupDict(enemiesWithValues, enemyAddsGroupDict);
		CleanEnemyGroupDict(enemiesWithValues, enemyCoreGroupDict);
		CleanEnemyGroupDict(enemiesWithValues, enemySurvGroupDict);
	}

	/// <summary>
	/// Removes recipes that contain enemies that are not in the given list. Call before choosing in the Decorate function.
	/// </summary>
	public virtual void CleanEnemyGroupDict(List<Enemy.EName> allowedList, Dictionary<EnemyDecoration,List<EnemyGroup>> givenDict) {
		// Removals are queued because changing a list while it is being enumerated through the
		// dictionary would break the loops.
		List<Tuple<EnemyDecoration,EnemyGroup>> removeQueue = new List<Tuple<EnemyDecoration, EnemyGroup>>();
		
        // Remove from all dictionaries.
		foreach(KeyValuePair<EnemyDecoration,List<EnemyGroup>> tempList in givenDict) {
			int listCount = tempList.Value.Count;
			for (int i = 0; i < listCount; i++) {
				if (!tempList.Value[i].IsAllowed(allowedList)) {
					removeQueue.Add(new Tuple<EnemyDecoration,EnemyGroup>(tempList.Key, tempList.Value[i]));
				}
			}
		}
		// Clean after all recipes verified. Otherwise the loops for each dictionary get screwed up since number of each not the same.
		int removeCount = removeQueue.Count;
		for (int i = 0; i < removeCount; i++) {
			givenDict[removeQueue[i].First].Remove(removeQueue[i].Second);
		}
		removeQueue.Clear();
	}

	/// <summary>
	/// Pops the list by removing recipes if all the decorations can't fit on the grid.
	/// </summary>
	/// <returns>True if the list doesn't become empty.</returns>
	public virtual bool PopulateAvailableDecoList(Dictionary<EnemyDecoration,List<EnemyGroup>> givenDict, TileGrid givenTileGrid, bool isAdd = false) {
		availableDecorationsList.Clear();
		List<EnemyDecoration> tempRules = givenDict.Keys.ToList();
		int listCount = tempRules.Count;
		// Remove recipes.
		for(int i = 0; i < listCount; i++) {
			// Decorations whose group lists were emptied by cleaning are never offered, so later
			// lookups cannot pick from an empty list.
			if(givenDict[tempRules[i]].Count == 0)
				continue;
			if(DecoIsAvailable(tempRules[i], givenTileGrid)){
				availableDecorationsList.Add(tempRules[i]);
			}
		}
		// Array has size 0, so there are no valid placements.
		if (availableDecorationsList.Count == 0) {
			return false;
		}
		// Randomizer for the enemy groups.
		wRandomizer.Clear();
		// Use decoration rules to get the weight of the list of possiblities.
		if (!isAdd) {
			EnemyDecoration tempKey;
			for (int i = 0; i < availableDecorationsList.Count; i++){
				tempKey = availableDecorationsList[i];
				// Each decoration's weight is the number of groups it still has after cleaning.
				wRandomizer.Add(new WeightedItem<EnemyDecoration>(tempKey,givenDict[tempKey].Count, string.Empty));
			}
		} else {
			// In adds mode only the first available decoration's groups are weighted, by the
			// distance of their value from 5. This makes cheap groups more likely: a Blob (0.5)
			// weighs 4, while a Rogue (4) truncates to 1.
			foreach(EnemyGroup enemyGroup in givenDict[availableDecorationsList[0]]) {
				// Absolute value difference between max and  = ew weight.
				wRandomizer.Add(new WeightedItem<EnemyGroup>(enemyGroup, (int)Mathf.Abs(maxSingleAddValue - enemyGroup.GroupValue), string.Empty));
			}
		}
		return true;
	}

	/// <summary>
	/// Determines if there is a valid position on the grid for decoration based on what's previously been spawned.
	/// </summary>
	public virtual bool DecoIsAvailable(EnemyDecoration givenDeco, TileGrid givenTileGrid) {
		int widthz = givenTileGrid.RowCount;
		int lengthz = givenTileGrid.ColCount;
		for(int r = 0; r < widthz; r++) {
			for(int c = 0; c < lengthz; c++) {
				if(givenDeco.CanPlace(givenTileGrid, r, c))
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Clears out all the spawn positions on all the decoration types.
	/// </summary>
	public virtual void ClearSpawnPositions() {
		EnemyAddsDecoration.Adds1x1.spawnPositions.Clear();
		EnemyAddsDecoration.Adds4x4.spawnPositions.Clear();
		EnemyCoreDecoration.Core4x4.spawnPositions.Clear();
		EnemyCoreDecoration.Core6x6.spawnPositions.Clear();
		EnemyCoreDecoration.Core8x8.spawnPositions.Clear();
		EnemySurvivalDecoration.EnemyPlaceDeco.spawnPositions.Clear();
		EnemySurvivalDecoration.Surv4x4.spawnPositions.Clear();
		EnemySurvivalDecoration.Surv6x6.spawnPositions.Clear();
		EnemySurvivalDecoration.Surv8x8.spawnPositions.Clear();
	}

	/// <summary>
	/// Method called by TileGridMap to decorate each grid in the list.
	/// </summary>
	/// <param name="givenList">Given list.</param>
	public virtual void DecorateTupleList(List<Tuple<TileGridSection, Room>> givenList) {
		// For each room.
		int count = givenList.Count;
		for(int i = 0; i < count; i++) {
			// Only rooms flagged for random enemies, or floor-plan rooms, are decorated.
			if(givenList[i].Second.randomEnemies || givenList[i].Second.type == RoomType.FloorPlan)
				Decorate(givenList[i].First, givenList[i].Second);
		}
	}

	/// <summary>
	/// Call to Decorate one room.
	/// </summary>
	public virtual void Decorate(TileGrid tileGrid, Room room) {
		// Spawn positions and enemy positions are per-room state, so they must be reset before
		// each room.
		ClearSpawnPositions();
		currentEnemyPositions.Clear();
		// Setup is done lazily on the first room so that Level.element and co-op mode are already
		// set by then.
		if(initialize)
			InitializeDecorator();
		// Constant setup.
		int roomPaddingX = roomPadding.x;
		int roomPaddingY = roomPadding.y;
		roomEnemyValue = GetRoomValue(tileGrid);
		currentEnemyValue = 0;
		// Setup vars for main grid.
		Dictionary<EnemyDecoration, List<EnemyGroup>> currentDict = null;
		EnemyDecoration targetDeco = null;
		EnemyGroup targetGroup = null;
		EnemyGroup addsTargetGroup = null;
		bool prevSpawnSuccess = false;
		bool allowAdds = true;
		int totalAddsSpawned = 0;
		// ROLL FOR SURVIVAL ROOMS!
		bool isSurvivalRoom = UnityEngine.Random.value < survivalRoomChance;
		currentDict = isSurvivalRoom ? enemySurvGroupDict : enemyCoreGroupDict;		
		// Core or surv grid spawning.
		if (PopulateAvailableDecoList(currentDict, tileGrid)) {
			// Decorations are weighted by how many groups they hold, and then one group is picked
			// uniformly within the chosen decoration.
			targetDeco = ((WeightedItem<EnemyDecoration>)wRandomizer.GetRandomItem()).item;
			// The group is copied so that adds and the Place calls never change the template lists
			// stored in the dictionaries.
			targetGroup = new EnemyGroup(currentDict[targetDeco].GetRandomValue());
			prevSpawnSuccess = true;
			currentEnemyValue += (targetGroup.GroupValue * enemyValueMultiplier);
			// Large core groups can forbid adds completely.
			allowAdds = targetGroup.allowAdds;
		}
		// Adds grid spawning.
		if (allowAdds && PopulateAvailableDecoList(enemyAddsGroupDict, tileGrid, true)) {
			if (!prevSpawnSuccess) {
				// With no core or survival group placed, adds go into their own group, which has a
				// 50% chance of becoming a survival room. Counts are not tagged as adds here, so
				// every member becomes a wave enemy.
				addsTargetGroup = new EnemyGroup(0, false, UnityEngine.Random.value < 0.5f);
			}
			// Add count depends on what was placed first. After a survival group it is a random
			// AddCountRange. After a core group it is the budget over the spent value plus one,
			// clamped to 0..2; for example, budget 10 with a core worth 4 gives 10/5 = 2. With no
			// core, up to 4 adds are tried.
			int count = prevSpawnSuccess ? (isSurvivalRoom ? AddCountRange : (int)Mathf.Clamp(roomEnemyValue/(currentEnemyValue + 1), 0, 2)) : 4;
			for (int i = 0; i < count; i++) {
				// End conditions.
				if(availableDecorationsList.Count == 0)
					break;
				// Max adds placed so far. Replace this if changing how place enemy group works.
				if(prevSpawnSuccess || i > 0) {
					// Sometimes end this randomly (based on the max count).
					if(UnityEngine.Random.value < 0.2f)
						break;
				}
				// Establish next add.
				EnemyGroup tempSourceGroup = ((WeightedItem<EnemyGroup>)wRandomizer.GetRandomItem()).item;
				// Check budget.
				if(roomEnemyValue - currentEnemyValue - tempSourceGroup.GroupValue < 0) {
					break;
				}
				// Increment and add numbers.
				totalAddsSpawned++;
				if(prevSpawnSuccess)
					targetGroup.Add(tempSourceGroup.EnemyList, true);
				else
					addsTargetGroup.Add(tempSourceGroup.EnemyList, false);
				currentEnemyValue += (enemyValueMultiplier * tempSourceGroup.GroupValue);
			}
		}
		// Spawn either core or just adds as needed.
		if(prevSpawnSuccess)
			PlaceEnemyGroup(targetDeco, targetGroup, tileGrid, room, true);
		else if(totalAddsSpawned > 0) {
			PlaceEnemyGroup(EnemyAddsDecoration.Adds4x4, addsTargetGroup, tileGrid, room, false);
		}
	}

	/// <summary>
	/// Gets the room value or difficulty based on grid size.
	/// </summary>
	public virtual float GetRoomValue(TileGrid tileGrid) {
		float tempValue = 0;
		for(int r = 0; r < tileGrid.RowCount; r++) {
			for(int c = 0; c < tileGrid.ColCount; c++) {
				if(tileGrid[r, c] != null && tileGrid[r, c].terrain == Tile.TerrainType.Floor)
					tempValue++;
			}
		}
		// The budget is the floor-tile count times the ratio. For example, 160 floor tiles give 10
		// points solo (1/16) or 20 in co-op (1/8).
		return tempValue * calcSizeValueRatio;
	}

	/// <summary>
	/// Places the enemy group to a valid location on the board. Normal rooms take these as they come. Survival rooms increase the board size based on enemy group count.
	/// </summary>
	/// <param name="spawnAtCenter">Should the board attempt to spawn directly in the center of the map? 7 and up fills up a lot of the room.</param>
	/// <param name="givenDeco">Decoration being used on the map.</param>
	/// <param name="givenEnemyGroup">Group of enemies to spawn.</param>
	/// <param name="givenTileGrid">Tile grid room.</param>
	/// <param name="givenRoom">The room this decorator was created for.</param>
	public virtual bool PlaceEnemyGroup(EnemyDecoration givenDeco, EnemyGroup givenGroup, TileGrid givenTileGrid, Room givenRoom, bool spawnAtCenter) {
		IntVec2 generatedValidPosition = GetValidPosition(givenTileGrid, givenDeco, spawnAtCenter);
		// GetValidPosition returns IntVec2.zero to mean failure. With padding of at least 2, a
		// real placement never lands at (0,0) unless the centered spot happens to be there.
		if (generatedValidPosition == IntVec2.zero) {
			return false;
		}
		if (givenGroup.isSurvivalRoom) {
			Vector2 generatedLoc = givenRoom.GetWorldOrigin(givenTileGrid);
			// Turn enemies into portal.
			SpawnSurvivalRoom(generatedLoc, givenTileGrid, givenGroup, givenRoom);
		} else {
			givenDeco.Place (givenTileGrid, generatedValidPosition.x, generatedValidPosition.y);
			// Grid row/column is turned into world space by using the column as x and the negated
			// row as y, since rows grow downward.
			Vector2 generatedLoc = givenRoom.GetWorldOrigin(givenTileGrid) + new Vector2(generatedValidPosition.y, -generatedValidPosition.x);
			// Spawn enemies.
			SpawnEnemies(generatedLoc, givenDeco, givenGroup, givenRoom.EnemiesTrans);
		}
		return true;
	}

	/// <summary>
	/// Gets all the valid placements in a grid based on the Decoration type, removing appropriate sides to keep the rooms from being too small or spawning at the room borders.
	/// </summary>
	public virtual List<IntVec2> GetValidPositionList(TileGrid givenTileGrid, EnemyDecoration givenDeco, float excludeRange = -1) {
		validPositions.Clear();
		int widthz = givenTileGrid.RowCount;
		int lengthz = givenTileGrid.ColCount;
		bool excludeCenter = excludeRange > 0;
		// The exclusion box is centered on the grid middle in row/column space and spans
		// excludeRange in each direction. For example, a 16x16 grid with range 2 excludes rows and
		// columns 6 through 9.
		Vector2 mapOrigin = new Vector2(widthz, lengthz)/2 - Vector2.one * excludeRange;
		Vector2 mapEnd = new Vector2(widthz, lengthz)/2 + Vector2.one * excludeRange;
		// Non padding/origin places.
		for(int r = roomPadding.x; r < widthz - roomPadding.x; r++) {
			for(int c = roomPadding.y; c < lengthz - roomPadding.y; c++) {
				if (excludeCenter && r >= mapOrigin.x && r < mapEnd.x 
				                  && c >= mapOrigin.y && c < mapEnd.y) {
					continue;
				}
				if (givenDeco.CanPlace (givenTileGrid, r, c)) {
					validPositions.Add (new IntVec2 (r, c));
				}
			}
		}
		return validPositions;
	}

	/// <summary>
	/// Gets a valid position on the tile grid for a given decoration to exist.
	/// </summary>
	public virtual IntVec2 GetValidPosition(TileGrid givenTileGrid, EnemyDecoration givenDeco, bool spawnAtCenter = false, float excludeRange = -1) {
		// If there's only one enemy, attempt to spawn it in the center.
		if (spawnAtCenter) {
			// The center position is the top-left corner that centers the decoration. For example,
			// a 4x4 deco on a 12x10 grid gives (4,3).
			IntVec2 centerPos = new IntVec2(Mathf.FloorToInt((givenTileGrid.RowCount - givenDeco.RowCount) * 0.5f), Mathf.FloorToInt((givenTileGrid.ColCount - givenDeco.ColCount) * 0.5f));
			if (givenDeco.CanPlace(givenTileGrid, centerPos.x, centerPos.y)) {
				return centerPos;
			}
		}
		GetValidPositionList(givenTileGrid, givenDeco, excludeRange);
		if(validPositions.Count > 0){
			return validPositions.GetRandomValue();
		}
		// If this position wasn't valid, remove it then check again.
		availableDecorationsList.Remove(givenDeco);
		return IntVec2.zero;
	}

	/// <summary>
	/// Normal spawning.
	/// </summary>
	public virtual void SpawnEnemies(Vector2 givenLoc, EnemyDecoration givenDeco, EnemyGroup givenEnemyGroup, Transform givenTrans) {
		// Setup vars.
		int enemyCount = givenEnemyGroup.GroupCount;
		Vector2 generatedLoc;
		Vector2 randomPosition = Vector2.zero;
		// Deco offset.
		Vector2 decoOffset = new Vector2(
			(givenDeco.ColCount > 1 ? Mathf.FloorToInt(givenDeco.ColCount*0.5f) : spawnOffset.x), 
			(givenDeco.RowCount > 1 ? -Mathf.FloorToInt(givenDeco.RowCount*0.5f) : spawnOffset.y));
		// Subgroup.
		int centerEnemies = Mathf.Clamp(givenEnemyGroup.centerCount, 0, EnemyGroup.maxCenterEnemies);
		bool hasCenter = centerEnemies > 0;
		for (int i = 0; i < enemyCount; i++) {
			// Find positions based on secondary grouping.
			generatedLoc = Vector2.zero;
			if (centerEnemies > 0) {
				// Spawn special enemies at center.
				if(hasCenter) {
					// The first centerEnemies entries of the list are the special center enemies,
					// so list order matters. Every later index takes the ring placement below.
					if(i == centerEnemies - 1) {
						hasCenter = false;
					}
					switch(centerEnemies) {
						// 1 enemy spawns at the middle.
						case 1:
							randomPosition = Vector2.zero;
							break;
						// 2 enemies spawns at the middle left and right.
						case 2:
							// Ternary avoids expensive array creation.
							randomPosition =  i == 0 ? Vector2.left : Vector2.right;
							// survivalRoomChance (0.25) doubles here as the spacing factor: two
							// center enemies sit a quarter of the deco's column count to each
							// side.
							randomPosition *= givenDeco.ColCount * survivalRoomChance;
							break;
						// Everything else.
						default:
							randomPosition = Globals.GetCirclePositionVector(centerEnemies, i);
							randomPosition = new Vector2(
								(randomPosition.x*givenDeco.ColCount*.2f),
								(randomPosition.y*givenDeco.RowCount*.2f));
							break;
					}
					generatedLoc = givenLoc + decoOffset + randomPosition;
				// Spawn non-special enemies on spot and back from center.
				} else {
					// centerEnemies and maxCenterEnemies are both ints, so this division
					// truncates: the result is 1 for every count below 4 and 0 only at exactly 4.
					// Non-center enemies therefore sit one tile in from the edge unless the center
					// is full.
					float spawnDepthModifier = 1 - (centerEnemies/EnemyGroup.maxCenterEnemies);
					for (int j = 0; j < EnemyGroup.maxCenterEnemies; j++) {
						randomPosition = decoOffset + new Vector2(
							(UnityEngine.Random.value < 0.5f ? -1 : 1) * (givenDeco.ColCount*0.5f - spawnDepthModifier),
							(UnityEngine.Random.value < 0.5f ? -1 : 1) * (givenDeco.RowCount*0.5f - spawnDepthModifier));
						// Occupied spaces are generally middle of blocks, so only check these positions.
						if(!currentEnemyPositions.Contains(givenLoc + randomPosition)) {
							generatedLoc = givenLoc + randomPosition;
							break;
						}
					}
				}
			// Adds. Verify it's not too close to center enemies.
			} else {
				for (int j = 0; j < EnemyGroup.maxCenterEnemies; j++) {
					randomPosition = decoOffset
					+ new Vector2(UnityEngine.Random.Range(-givenDeco.ColCount * 0.5f + spawnOffset.x, givenDeco.ColCount * 0.5f + spawnOffset.y),
					              UnityEngine.Random.Range(-givenDeco.RowCount * 0.5f + spawnOffset.x, givenDeco.RowCount * 0.5f + spawnOffset.y));
					if(!currentEnemyPositions.Contains(givenLoc + randomPosition)) {
						Vector2 currentGenLoc = givenLoc + randomPosition;
						bool isSurvivalChanceRemoved = false;
						for(int k = 0; k < currentEnemyPositions.Count; k++) {
							// Adds closer than 0.25 units to any already spawned enemy are
							// rejected, where survivalRoomChance is reused as a distance.
							if(Vector2.Distance(currentEnemyPositions[k], currentGenLoc) <= survivalRoomChance) {
								isSurvivalChanceRemoved = true;
								break;
							}
						}
						if(!isSurvivalChanceRemoved) {
							generatedLoc = currentGenLoc;
							break;
						}
					}
				}
			}
			// Remove this attempt.
			if(generatedLoc == Vector2.zero)
				continue;
			currentEnemyPositions.Add(generatedLoc);
			
			Enemy spawnedEnemy = Enemy.Spawn(givenEnemyGroup.EnemyList[i],generatedLoc, givenTrans);
			spawnedEnemy.name = spawnedEnemy.name + Globals.generatedPostfix;
			Level.totalEnemyCount++;
		}
	}

	/// <summary>
	/// Spawns a survival room enemy holding pad and turns all the enemies once cleared.
	/// </summary>
	public virtual void SpawnSurvivalRoom(Vector2 givenLoc, TileGrid givenTileGrid, EnemyGroup givenEnemyGroup, Room givenRoom) {
		// Adds are appended after the core enemies, so GroupCount - addsCount counts only the
		// original survival enemies. Those become factories, and the trailing adds are placed
		// separately at the end of this method.
		int enemyCount = givenEnemyGroup.GroupCount - givenEnemyGroup.addsCount;
		int spawnersPerSurvRoom = 4;
		// Scale the size of the portal based on the room total.
		Vector2 roomTotalSizeVec = new Vector2(givenRoom.tileGrid.ColCount, givenRoom.tileGrid.RowCount);
		float cycleInterval = 1f; // Time in seconds between spawn cycles.
		Vector2 enemySpawnOffset = new Vector2(givenTileGrid.ColCount, -givenTileGrid.RowCount) * 0.5f;
		IntVec2 generatedValidPosition;
		int survivalSpawnerCount;
		// Center override.
		if (givenEnemyGroup.centerCount > 0) {
			survivalSpawnerCount = givenEnemyGroup.centerCount;
		} else {
			// With no center override, the spawners per wave stay at 4, except that exactly one
			// enemy over 4 (5 enemies) puts all of them in one wave rather than leaving a lone
			// enemy in a second wave. Any other count is split into waves of 4.
			survivalSpawnerCount = (enemyCount - spawnersPerSurvRoom == 1) ? enemyCount : spawnersPerSurvRoom;
		}
		// Enemy Factory.
		SurvivalRoom generatedPortal = null;
		List<EnemyFactory> enemyFactories = null;
		// Only place deco is valid for survival rooms.
		validPositions = GetValidPositionList(givenTileGrid, EnemySurvivalDecoration.EnemyPlaceDeco, (spawnersPerSurvRoom - 2));

		for (int i = 0; i < enemyCount; i++) {
			// Requests a new group of enemies per set.
			if (i % survivalSpawnerCount == 0) {
				generatedPortal = ((GameObject) UnityEngine.Object.Instantiate(SurvivalRoom.Prefab, givenLoc + enemySpawnOffset, Quaternion.identity, givenRoom.EnemiesTrans)).GetComponent<SurvivalRoom>();
				// Set the order based on the division. Multiple spawners fire at the same time.
				generatedPortal.order = Mathf.FloorToInt(i/survivalSpawnerCount);
				generatedPortal.name = generatedPortal.name + Globals.generatedPostfix;
				// Full size enemies.
				if (i == 0) {
					generatedPortal.GetComponent<BoxCollider2D>().size = roomTotalSizeVec - Vector2.one * 2f;
				// Overlaps.
				} else {
					Collider2D[] tempCollArray = generatedPortal.GetComponents<Collider2D>();
					for (int j = 0; j < tempCollArray.Length; j++) {
						tempCollArray[j].enabled = false;
					}
				}
				enemyFactories = new List<EnemyFactory>();
			}
			// Get enemy spot and number.
			if (validPositions.Count == 0)
				continue;
			generatedValidPosition = validPositions.GetRandomValue();
			// IntVec2.zero is also the failure value of GetValidPosition, so a real (0,0) cell is
			// treated as unusable everywhere in this class.
			if (generatedValidPosition == IntVec2.zero)
				continue;
			// So checker doesn't check this spot again.
			validPositions.Remove (generatedValidPosition);
			EnemySurvivalDecoration.EnemyPlaceDeco.Place (givenTileGrid, generatedValidPosition.x, generatedValidPosition.y);

			EnemyFactory enemyFactory = ((GameObject)UnityEngine.Object.Instantiate(EnemyFactory.Prefab, 
			                                                                        givenLoc + new Vector2(generatedValidPosition.y, -generatedValidPosition.x) + spawnOffset, 
			                                                                        Quaternion.identity, 
			                                                                        generatedPortal.transform)).GetComponent<EnemyFactory>();
			enemyFactory.enemyPrefabKey = givenEnemyGroup.EnemyList[i].ToString();
			// Spawn times are staggered by 0.125 seconds per slot within a wave. The first enemy
			// overall also waits an extra cycleInterval, so with 3 per wave the delays are 1.0,
			// 0.125, 0.25, then 0, 0.125, 0.25 again.
			enemyFactory.spawnTimer = (i % survivalSpawnerCount * coopSizeValueRatio) + (i == 0 ? cycleInterval : 0);  // Seconds before spawning.
			enemyFactory.maxSpawnCycles = 1;
			enemyFactory.enemiesPerCycle = 1;      // Enemies to spawn per cycle.
			enemyFactory.invalidSpawnArea = Vector2.zero; // Doesn't spawn in this area.
			enemyFactory.spawnArea = Vector2.zero;            // Area to spawn enemies in.
			enemyFactories.Add(enemyFactory);
			Level.totalEnemyCount++;
		}
		// Add adds if set.
		if (givenEnemyGroup.addsCount > 0) {
			int addIdxModifier = givenEnemyGroup.GroupCount - givenEnemyGroup.addsCount;
			EnemyGroup addsGroup = new EnemyGroup(givenEnemyGroup.addsCount, false, false);
			for (int j = addIdxModifier; j < givenEnemyGroup.GroupCount; j++) {
				addsGroup.Add(givenEnemyGroup.EnemyList[j]);
			}
			// Adds are placed through the normal path as a non-survival group, and with
			// centerCount equal to their own count they cluster at the deco center.
			PlaceEnemyGroup(EnemyAddsDecoration.Adds4x4, addsGroup, givenTileGrid, givenRoom, true);
		}
	}
}
