/*
 * Cursed resurrection item that, on activation, halves the holder's current health, rounding up,
 * and places a visual two units above the holder; Deactivate destroys the visual.
 */
using UnityEngine;
using UnityEngine.Events;

public class ResurrectRing : ResurrectItem
{
    //data
    public static string staticID = "ResurrectRing";
    GameObject visualPrefab;
    GameObject visualObject;

    //init
    public ResurrectRing ()
    {
        ID = staticID;
        category = Category.Defense;
        isCursed = true;
        visualPrefab = ChaosBundle.Get ("Assets/Prefabs/Items/ResurrectRing.prefab");
    }

    //methods
    public override void Activate ()
    {
        if (parentEntity == null)
        {
            return;
        }

        // Example: 7 health becomes CeilToInt(3.5) = 4; Deactivate does not restore the lost
        // health.
        parentEntity.health.CurrentHealthValue = Mathf.CeilToInt (parentEntity.health.CurrentHealthValue * 0.5f);
        visualObject = GameObject.Instantiate (visualPrefab, parentEntity.transform.position + Vector3.up * 2, Quaternion.identity, parentEntity.transform);
    }

    public override void Deactivate ()
    {
        if (visualObject != null)
        {
            GameObject.Destroy (visualObject);
        }
    }
}
