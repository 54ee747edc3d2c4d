/*
 * Serializable description of one loot roll: ranges and chances for soul, gold, platinum, skills,
 * health and items, plus lists of eligible skill IDs, item IDs and elements. SetMaxValues fills
 * unset maxima so the amount getters have usable ranges. Each getter rolls UnityEngine.Random
 * again on every read, so two reads can differ, and GoldAmount may also add to a LootManager
 * total. SkillID and ItemID drop entries players already own before picking one at random.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DropTableEntry {
    public string name = "UndefinedDropTableEntry";

    //Soul and Gold
    public int minSoul;
    public int maxSoul;

    public float goldDropRate = 1f;
    public int minGold;
    public int maxGold;
    public bool goldCompensation = true;
    public float platDropRate;
    public int minPlat;
    public int maxPlat;

    //Skills
    public float lockedSkillDropRate;
    public float signatureSkillDropRate;

    public float skillDropRate;
    public int minSkill;
    public int maxSkill;
    //Holds the ids of each skill that can drop from this table. If the skill is already owned by all players then it will try to drop another skill.
    //DoNotDrop will drop nothing
    public string[] skillDropList;
    //Holds elements where skills can drop randomly
    public string[] skillElementList;
    /// <summary>
    /// Built lazily from skillElementList by SkillElementSet and then kept, so later edits to the
    /// string list are not reflected.
    /// </summary>
    HashSet<ElementType> _skillElementSet;
    //Holds the id of each item that can drop from this table. If the item is already owned by all players then nothing will drop.
    //DoNotDrop will drop nothing

    //Items
    public float healthDropRate;
    public int minHealth;
    public int maxHealth;

    public float itemDropRate;
    public int minItem;
    public int maxItem;
    public string[] itemDropList;

    /// <summary>
    /// Null lists print as nothing; non-null lists print in brackets with a comma after every
    /// entry, including the last.
    /// </summary>
    public override string ToString() {
        string skillString = string.Empty;
        if(skillDropList != null) {
            skillString += "[";
            for(int i = 0; i < skillDropList.Length; i++) {
                skillString += skillDropList[i] + ",";
            }
            skillString += "]";
        }

        string eleString = string.Empty;
        if(skillElementList != null) {
            eleString += "[";
            for(int i = 0; i < skillElementList.Length; i++) {
                eleString += skillElementList[i] + ",";
            }
            eleString += "]";
        }

        string itemString = string.Empty;
        if(itemDropList != null) {
            itemString += "[";
            for(int i = 0; i < itemDropList.Length; i++) {
                itemString += itemDropList[i] + ",";
            }
            itemString += "]";
        }

        return "name: " + name +
                "\nhealthDropRate: " + healthDropRate +
                "\nminHealth: " + minHealth +
                "\nmaxHealth: " + maxHealth +
                "\nitemDropRate: " + itemDropRate +
                "\nminItem: " + minItem +
                "\nmaxItem: " + maxItem +
                "\nminSoul: " + minSoul +
                "\nmaxSoul: " + maxSoul +
                "\ngoldDropRate: " + goldDropRate +
                "\ngoldCompensation: " + goldCompensation +
                "\nminGold: " + minGold +
                "\nmaxGold: " + maxGold +
                "\nplatDropRate: " + platDropRate +
                "\nminPlat: " + minPlat +
                "\nmaxPlat: " + maxPlat +
                "\nlockedSkillDropRate: " + lockedSkillDropRate +
                "\nsignatureSkillDropRate: " + signatureSkillDropRate +
                "\nskillDropRate: " + skillDropRate +
                "\nminSkill: " + minSkill +
                "\nmaxSkill: " + maxSkill +
                "\nskillElementList: " + eleString +
                "\nskillDropList: " + skillString +
                "\nitemDropList: " + itemString + "\n";
    }

    /// <summary>
    /// A max of 0 counts as unset. Soul and gold copy their min only when min is positive. The
    /// other maxima become 1 when their drop rate is positive and min is 0, and otherwise copy min.
    /// Example: skillDropRate 0.3, minSkill 0 and maxSkill 0 give maxSkill 1, which allows one
    /// skill roll.
    /// </summary>
    public void SetMaxValues() {
        // Soul
        if(maxSoul == 0 && minSoul > 0) {
            maxSoul = minSoul;
        }

        // Gold
        if(maxGold == 0 && minGold > 0) {
            maxGold = minGold;
        }

        if(maxPlat == 0) {
            if(platDropRate > 0f && minPlat == 0) {
                maxPlat = 1;
            } else {
                maxPlat = minPlat;
            }
        }

        // Skill
        if(maxSkill == 0) {
            if(skillDropRate > 0f && minSkill == 0) {
                maxSkill = 1;
            } else {
                maxSkill = minSkill;
            }
        }

        // Health
        if(maxHealth == 0) {
            if(healthDropRate > 0f && minHealth == 0) {
                maxHealth = 1;
            } else {
                maxHealth = minHealth;
            }
        }

        // Item
        if(maxItem == 0) {
            if(itemDropRate > 0f && minItem == 0) {
                maxItem = 1;
            } else {
                maxItem = minItem;
            }
        }
    }

    #region GET_DROP
    // Drop lists for skills and items determine which ones can be generated at run-time
    // Drop lists should be used instead of drop rates (which are specifically for token drops)
    List<string> CalcSkillDropList {
        // Returns a new list so SkillID can remove entries without touching the serialized array.
        // The List constructor throws on a null array, so callers check for null first.
        get {
            return new List<string>(skillDropList);
        }
    }

    public HashSet<ElementType> SkillElementSet {
        get {
            if(skillElementList == null || skillElementList.Length == 0) {
                return null;
            }

            // Built only once; StrToElement converts each string, and duplicate elements collapse
            // in the set.
            if(_skillElementSet == null) {
                _skillElementSet = new HashSet<ElementType>();
                for(int i = 0; i < skillElementList.Length; i++) {
                    _skillElementSet.Add(Globals.StrToElement(skillElementList[i]));
                }
            }

            return _skillElementSet;
        }
    }

    List<string> CalcItemDropList {
        get {
            return new List<string>(itemDropList);
        }
    }

    public int SoulAmount {
        get {
            // The integer Random.Range excludes its upper bound, hence the + 1. Example: minSoul 2
            // and maxSoul 5 yield 2 to 5 inclusive.
            return Random.Range(minSoul, maxSoul + 1);
        }
    }

    public int GoldAmount {
        get {
            float amount = 0f;
            // A failed roll returns 0. Example: a range of 10 to 10, global modifier 1.5 and
            // compensation 0.8 give 10 * 1.5 * 0.8 = 12.
            if(Random.value < goldDropRate) {
                amount = Random.Range(minGold, maxGold + 1) * LootManager.GlobalGoldModifier.ModifiedValue;
                if(goldCompensation) {
                    amount *= LootManager.GoldCompensationVal;
                } else {
                    // Uncompensated gold is added to a running LootManager total on every read, a
                    // side effect of reading this getter.
                    LootManager.nonCompensatedGoldVal += Mathf.CeilToInt(amount);
                }
            }

            return Mathf.CeilToInt(amount);
        }
    }

    public int PlatAmount {
        get {
            // A failed roll keeps minPlat. A successful one draws between minPlat (or 1 when
            // minPlat is 0) and maxPlat inclusive.
            int amount = minPlat;
            if(Random.value < platDropRate) {
                amount = Random.Range(minPlat > 0 ? minPlat: 1, maxPlat + 1);
            }

            // Amounts above 1 are scaled by 1 plus the per-stage multiplier and rounded down, so 4
            // with 0.3 gives floor(5.2) = 5. An amount of exactly 1 instead gains one more with
            // probability equal to the multiplier, and 0 stays 0.
            if(amount > 1) {
                amount = Mathf.FloorToInt(amount * (1f + LootManager.PlatPerStageMultiplier));
            } else if(amount == 1) {
                amount += Random.value < LootManager.PlatPerStageMultiplier ? 1 : 0;
            }

            return amount;
        }
    }

    public int SkillAmount {
        get {
            int amount = minSkill;
            // One independent roll is made for each slot between minSkill and maxSkill. Example:
            // min 1, max 3 and rate 0.5 give 1, 2 or 3. If max is not above min, min is returned.
            for(int i = amount; i < maxSkill; i++) {
                if(Random.value < skillDropRate) {
                    amount++;
                }
            }

            return amount;
        }
    }

    public string SkillID {
        get {
            // First, try to generate your skill from the skill drop list
            if(skillDropList != null && skillDropList.Length > 0) {
                List<string> skillDropListCopy = CalcSkillDropList;
                // Walking backwards keeps RemoveAt from shifting entries not yet visited. Skills
                // all players own, or with no skill state, are removed.
                for (int i = skillDropListCopy.Count - 1; i >= 0; --i) {
                    //If all the players already have the dropped skill, it will try to drop something else
                    if(Player.AllPlayersHaveSkill(skillDropListCopy[i]) || !Player.SkillStateExists(skillDropListCopy[i])) {
                        skillDropListCopy.RemoveAt(i);
                    }
                }

                // If every entry was filtered out, this returns DoNotDrop when there is no element
                // set and an empty string otherwise. A null or empty list also gives an empty
                // string.
                return skillDropListCopy.Count > 0 ? 
                    skillDropListCopy[Random.Range(0, skillDropListCopy.Count)] : 
                    SkillElementSet == null ? "DoNotDrop" : string.Empty;
            }

            return string.Empty;
        }
    }

    public int HealthAmount {
        get {
            int amount = minHealth;
            for(int i = amount; i < maxHealth; i++) {
                // Each roll's chance is scaled by LootManager's health compensation value.
                if(Random.value < healthDropRate * LootManager.HealthDropCompensationVal) {
                    amount++;
                }
            }

            return amount;
        }
    }

    public int ItemAmount {
        get {
            int amount = minItem;
            // Uses the same per-slot rolling as SkillAmount.
            for(int i = amount; i < maxItem; i++) {
                if(Random.value < itemDropRate) {
                    amount++;
                }
            }

            return amount;
        }
    }

    public string ItemID {
        get {
            // Unlike SkillID, only ownership is checked, and an emptied list always yields
            // DoNotDrop. A null or empty list yields an empty string.
            if(itemDropList != null && itemDropList.Length > 0) {
                List<string> itemDropListCopy = CalcItemDropList;
                for(int i = itemDropListCopy.Count - 1; i >= 0; --i) {
                    //If all the players already have the dropped item, it will try to drop something else
                    if(Inventory.AllPlayersHaveItem(itemDropListCopy[i])) {
                        itemDropListCopy.RemoveAt(i);
                    }
                }

                return itemDropListCopy.Count > 0 ? itemDropListCopy[Random.Range(0, itemDropListCopy.Count)] : "DoNotDrop";
            }

            return string.Empty;
        }
    }
    #endregion

    }
