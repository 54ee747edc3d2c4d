/*
 * Draws a marker that sits on a player and turns to point along that player's input, styled
 * differently in co-op and single-player. Initialize must run first, because the initialized flag
 * cleared in Awake gates Update, LateUpdate and Activate. Initialize stores the player and the
 * base colour that each Activate reapplies. A lock set by SetLockPosition overrides following
 * until ReleasePositionLock clears it.
 */
using UnityEngine;
using System;

/// <summary>
/// Indicates during local split-screen co-op which player a player is in control of.
/// </summary>
public class PlayerMarker : MonoBehaviour {

    public SpriteRenderer spriteRenderer;
    public SpriteRenderer outlineRenderer;

    public Sprite glowSprite;
    public Sprite outlineSprite;

    /// <summary>
    /// These fill and outline colours are all white and differ only in alpha.
    /// </summary>
    static Color singlePlayerColor = new Color (1f, 1f, 1f, 0.0784f);

    static Color singleOutlineColor = new Color (1f, 1f, 1f, 0.11764f);
    static Color coopOutlineColor = new Color (1f, 1f, 1f, 0.17f);

    Color coopColor = new Color (1f, 1f, 1f, 0.75f);
    /// <summary>
    /// Keeps the colour passed to Initialize so Activate can restyle from it; coopColor holds the
    /// brightened result.
    /// </summary>
    Color ogCoopColor = new Color (1f, 1f, 1f, 0.75f);

    Transform playerTransform;
    private Player player;
    private bool initialized;

    [HideInInspector]
    public bool isActive;

    private bool lockAtPosition;
    private Vector3 lockPosition;

    public static GameObject _playerMarkerPrefab;
    public static GameObject PlayerMarkerPrefab {
        get {
            if (_playerMarkerPrefab == null) {
                _playerMarkerPrefab = ChaosBundle.Get("Assets/Prefabs/Player/PlayerMarker.prefab");
            }

            return _playerMarkerPrefab;
        } set {
        }
    }

    public void Awake () {
        initialized = false;
    }

    public void Initialize (Player newPlayer, Color pColor) {
        playerTransform = newPlayer.transform;
        player = newPlayer;

        ogCoopColor = pColor;

        SetColors (pColor);

        initialized = true;
    }

    public void SetColors (Color pColor) {
        if (GameController.coopOn) {
            float h, s, v;

            // In co-op the colour is brightened in HSV, raising saturation by 0.12 and value by
            // 0.10, so s 0.5 and v 0.8 become 0.62 and 0.9. The input alpha is then restored,
            // since HSVToRGB returns an opaque colour.
            Color.RGBToHSV (pColor, out h, out s, out v);

            coopColor = Color.HSVToRGB (h, s + 0.12f, v + 0.10f);
            coopColor = new Color (coopColor.r, coopColor.g, coopColor.b, pColor.a);

            spriteRenderer.color = coopColor;
            outlineRenderer.color = coopOutlineColor;
            outlineRenderer.sprite = glowSprite;
        } else {
            outlineRenderer.sprite = outlineSprite;
            spriteRenderer.color = singlePlayerColor;
            outlineRenderer.color = singleOutlineColor;
        }
    }

    public void Activate () {
        if (!initialized) {
            return;
        }

        isActive = true;

        SetColors (ogCoopColor);

        spriteRenderer.enabled = true;
        outlineRenderer.enabled = true;
    }

    public void Disable () {
        isActive = false;

        spriteRenderer.enabled = false;
        outlineRenderer.enabled = false;
    }

    public void SetLockPosition (Vector3 lockPos, bool activate = true) {
        lockPosition = lockPos;
        lockAtPosition = true;
        // activate defaults to true, so locking also shows the marker, though Activate still does
        // nothing before Initialize.
        if (activate) {
            Activate ();
        }
    }

    public void ReleasePositionLock (bool disable = false) {
        lockAtPosition = false;
        if (disable) {
            Disable ();
        }
    }

    public void Update () {
        // Rotation freezes while the player state name contains Pause, Dead or Fall, or while the
        // pause menu is open, so the marker keeps its last heading.
        if (!initialized || player == null || player.currentStateName.Contains("Pause") || player.currentStateName.Contains("Dead") || player.currentStateName.Contains("Fall") || GameUI.pauseMenu.paused) {
            return;
        }

        transform.localEulerAngles = Globals.GetRotationVector (player.GetInputVector ());
    }

    public void LateUpdate () {
        if (!initialized || player == null) {
            return;
        }

        // A lock takes priority, holding the marker at lockPosition instead of the player's
        // position.
        if (lockAtPosition) {
            transform.position = lockPosition;
            return;
        }

        transform.position = playerTransform.position;
    }
}
