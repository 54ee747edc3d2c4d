/*
 * Marks points of interest on the minimap. Each trigger shows an icon when a collider whose
 * GameObject is named AllyMinimapRevealer enters it, or when other code calls Activate with the
 * stage-map flag. Spawn instantiates the shared prefab, sets the indicator type and scales, and
 * adds the instance to the static Triggers list. Activate picks the sprite and, for non-map
 * reveals, sets Level's exit and room flags; it also forwards the type to GameController.compass
 * unless the type is in compassIgnoreArray. Deactivate hides the icon, re-arms the collider,
 * clears the flags and tells the compass. MinimapIcon pairs an indicator type with its sprite.
 */
using System.Collections.Generic;
using Chaos.ArrayExtensions;
using UnityEngine;

public class CompassIndicatorTrigger : MonoBehaviour {
    public static float cameraZPos = -45;
    /// <summary>
    /// Types in this array still show their minimap icon, but Activate and Deactivate never pass
    /// them to the compass.
    /// </summary>
    public static Compass.CompassIndicatorType[] compassIgnoreArray = new Compass.CompassIndicatorType[] { Compass.CompassIndicatorType.Arcana, Compass.CompassIndicatorType.Relic, Compass.CompassIndicatorType.HealthPowerup, Compass.CompassIndicatorType.MiscRoom };

    public bool revealed;
    public bool revealedByStageMap;

    static List<CompassIndicatorTrigger> _triggers;

    public MinimapIcon[] minimapIcons;

    private SpriteRenderer iconRenderer;
    public Sprite iconOverride;

    private BoxCollider2D revealCol;
    public Compass.CompassIndicatorType indicatorType;

    /// <summary>
    /// Maps an indicator type to its index in minimapIcons. It is filled in Awake, where a type
    /// listed twice keeps its last index.
    /// </summary>
    Dictionary<Compass.CompassIndicatorType, int> minimapIconDict;

    public static List<CompassIndicatorTrigger> Triggers {
        get {
            if (_triggers == null) _triggers = new List<CompassIndicatorTrigger>();

            return _triggers;
        }
    }

    void Awake() {
        iconRenderer = GetComponent<SpriteRenderer>();
        revealCol = GetComponent<BoxCollider2D>();

        minimapIconDict = new Dictionary<Compass.CompassIndicatorType, int>();
        for (int i = 0; i < minimapIcons.Length; i++) {
            minimapIconDict[minimapIcons[i].indicatorType] = i;
        }
    }

    void OnTriggerEnter2D(Collider2D col) {
        if (col.gameObject.name == "AllyMinimapRevealer") {
            Activate();
        }
    }

	public void Activate(bool revealedByStageMapVal = false) {
        // If indicatorType has no entry in minimapIcons, the dictionary lookup throws here unless
        // iconOverride is set.
        iconRenderer.sprite = iconOverride == null ? minimapIcons[minimapIconDict[indicatorType]].minimapSprite : iconOverride;
        iconRenderer.enabled = true;
        revealed = true;
        revealedByStageMap = revealedByStageMapVal;

        // A stage-map reveal leaves the collider on. A later player contact then calls Activate
        // with false, which clears revealedByStageMap and sets the Level flags below.
        if (!revealedByStageMap && revealCol != null) {
            revealCol.enabled = false;
        }

        // The player finding the exit, or a special room's marker, lets the exit open that room's
        // portal.
        if (!revealedByStageMap) {
            // The |= keeps a flag true once any trigger has set it, and Deactivate does not clear
            // it.
            Level.exitFound |= indicatorType == Compass.CompassIndicatorType.Exit;
            Level.miscRoomFound |= indicatorType == Compass.CompassIndicatorType.SlotsRoom || indicatorType == Compass.CompassIndicatorType.TailorRoom || indicatorType == Compass.CompassIndicatorType.MiscRoom;
        }

        if (!compassIgnoreArray.Contains(indicatorType)) GameController.compass.Activate(indicatorType, transform.position, null, revealedByStageMapVal);
    }

    public void Deactivate() {
        if (iconRenderer != null)
            iconRenderer.enabled = false;
        
        // Re-enabling the collider lets the next AllyMinimapRevealer contact reveal the icon
        // again.
        if (revealCol != null)
            revealCol.enabled = true;

        revealed = false;
        revealedByStageMap = false;

        if (!compassIgnoreArray.Contains(indicatorType)) GameController.compass.Deactivate(indicatorType);
    }

    public static GameObject _compassIndicatorTriggerPrefab;

    public static GameObject CompassIndicatorTriggerPrefab {
        get {
            if (_compassIndicatorTriggerPrefab == null) {
                _compassIndicatorTriggerPrefab = ChaosBundle.Get("Assets/Prefabs/UI/CompassIndicatorTrigger.prefab");
            }

            return _compassIndicatorTriggerPrefab;
        }
    }

    public static CompassIndicatorTrigger Spawn(Compass.CompassIndicatorType indicatorType, Vector3 position, Transform parentTrans = null, float scaleOverride = 1, float colliderScale = -1) {
        GameObject trigger = Instantiate(CompassIndicatorTriggerPrefab);
        CompassIndicatorTrigger compTrigger = trigger.GetComponent<CompassIndicatorTrigger>();

        if (parentTrans != null) {
            trigger.transform.SetParent(parentTrans);
        }

        // Depth always comes from cameraZPos, whatever z the caller passes.
        trigger.transform.position = new Vector3(position.x, position.y, cameraZPos);

        compTrigger.indicatorType = indicatorType;

        trigger.gameObject.name = "CompassIndicatorTrigger (" + compTrigger.indicatorType.ToString() + ")";

        // The defaults 1 and -1 leave the prefab's icon and collider scale untouched. iconRenderer
        // and revealCol must already have been set by Awake during Instantiate for these lines to
        // work.
        if (scaleOverride != 1) {
            compTrigger.iconRenderer.transform.localScale = new Vector3(scaleOverride, scaleOverride, 1);
        }

        if (colliderScale != -1) {
            compTrigger.revealCol.transform.localScale = new Vector3(colliderScale, colliderScale, 1);
        }

        // Destroyed triggers compare equal to null in Unity, so this drops them from the list
        // before the new one is added.
        Triggers.RemoveAll(t => t == null);

        Triggers.Add(compTrigger);

        return compTrigger;
    }
}

[System.Serializable]
public class MinimapIcon {
    public Compass.CompassIndicatorType indicatorType;
    public Sprite minimapSprite;
}
