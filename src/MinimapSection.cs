/*
 * One minimap block that stays hidden until revealed and keeps Minimap.revealedSectionCount in
 * step with its visibility. Reveal and Hide change the count and fire minimapRevealEventHandlers
 * only when the renderer's state actually flips, so repeated calls don't count twice. Contact with
 * AllyMinimapRevealer marks the section as player-revealed, turns its collider off and draws it
 * white; other reveals tint it blue. Instances join the static MinimapSections list in Start and
 * leave it on destroy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MinimapSection : MonoBehaviour {
    MeshRenderer meshRenderer;
    BoxCollider2D minimapCol;

    private bool revealedByPlayer = false;

    public delegate void MinimapRevealEvent();

    /// <summary>
    /// Invoked after each reveal or hide that changes the section's visibility.
    /// </summary>
    public static MinimapRevealEvent minimapRevealEventHandlers;

    static List<MinimapSection> _minimapSections;

    public static List<MinimapSection> MinimapSections {
        get {
            if (_minimapSections == null) _minimapSections = new List<MinimapSection>();

            return _minimapSections;
        }
    }

    void Start() {
        meshRenderer = GetComponent<MeshRenderer>();
        minimapCol = GetComponent<BoxCollider2D>();

        MinimapSections.Add(this);
    }

    void OnTriggerEnter2D(Collider2D col) {
        if (col.name == "AllyMinimapRevealer") {
            Reveal(true);
        }
    }

    public void Reveal(bool collidedWithPlayer = false) {
        if (meshRenderer != null && !meshRenderer.enabled) {
            meshRenderer.enabled = true;
            Minimap.revealedSectionCount++;

            if (MinimapSection.minimapRevealEventHandlers != null) MinimapSection.minimapRevealEventHandlers();
        }

        if(!revealedByPlayer && collidedWithPlayer) {
            revealedByPlayer = collidedWithPlayer;
            minimapCol.enabled = false;
        }

        if (!collidedWithPlayer && !revealedByPlayer) {
            meshRenderer.material.color = new Color(0.5f, 0.55f, 0.8f);
        } else {
            meshRenderer.material.color = Color.white;
        }
    }

    public void Hide(bool excludePlayerReveals = false) {
        //Sections revealed by the player can be kept visible
        if (excludePlayerReveals && revealedByPlayer) return;

        if (meshRenderer != null && meshRenderer.enabled) {
            meshRenderer.enabled = false;
            // Re-enabling the collider lets the next player contact reveal the section again.
            minimapCol.enabled = true;
            Minimap.revealedSectionCount--;

            if (minimapRevealEventHandlers != null) minimapRevealEventHandlers();
        }
    }

    void OnDestroy() {
        MinimapSections.Remove(this);
    }
}
