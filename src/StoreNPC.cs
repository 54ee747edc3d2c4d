/*
 * Runs a store counter. It makes sure one store UI object named storeName exists, tracks players
 * standing in its trigger, and opens the store for any tracked player who presses Interact while
 * idle or running, pausing that player's state machine first.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoreNPC : MonoBehaviour
{
    #region Members
    public string storeName = "SkillStoreUI";
    internal StoreUI storeUI;

    internal List<Player> shoppers = new List<Player>();
    #endregion

    #region Unity Methods
    public void Awake()
    {
        // Creates the UI only if no object of that name exists, so several store NPCs share one
        // UI.
        if(GameObject.Find(storeName) == null)
        {
            GameObject prefab = ChaosBundle.Get("Assets/Prefabs/UI/" + storeName + ".prefab");
            GameObject storeObj = GameObject.Instantiate(prefab);
            storeObj.name = storeName;
            storeUI = storeObj.GetComponent<StoreUI>();
        }
    }
    public void Start()
    {
        // Looked up again here so NPCs whose Awake found an existing UI still get the reference.
        storeUI = GameObject.Find(storeName).GetComponent<StoreUI>();
    }
    public void Update()
    {
        if (shoppers.Count == 0) { return; }

        foreach(Player player in shoppers)
        {
            // Paused players are skipped, so a held Interact does not reload the store once it is
            // open.
            if(player.fsm.currentStateName == "Paused")
            {
                continue;
            }

            if (player.inputDevice.GetButton("Interact"))
            {
                // Matches state names by substring, so any state name containing Idle or Run
                // qualifies.
                if (player.fsm.currentStateName.Contains("Idle") || player.fsm.currentStateName.Contains("Run"))
                {
                    player.fsm.ChangeState("Paused");
                    storeUI.Load(player);
                }
            }
        }
    }

    private void OnTriggerStay2D(Collider2D col)
    {
        if(col.gameObject.name == "AllyHurtBox" && col.gameObject.tag == "Player")
        {
            Player player = col.transform.parent.gameObject.GetComponent<Player>();
            // OnTriggerStay2D fires every physics step, so the check keeps each player in the list
            // once.
            if (!shoppers.Contains(player))
            {
                shoppers.Add(player);
            }

            player.overheadPrompt.DisplayPrompt("Interact");
        }
    }
    private void OnTriggerExit2D(Collider2D col)
    {
        if (col.gameObject.name == "AllyHurtBox" && col.gameObject.tag == "Player")
        {
            Player player = col.transform.parent.gameObject.GetComponent<Player>();
            // Leaving the trigger drops the player and hides their prompt.
            shoppers.Remove(player);

            player.overheadPrompt.HidePrompt(string.Empty);
        }
    }

    #endregion
}
