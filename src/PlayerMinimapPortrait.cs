/*
 * Keeps a portrait marker on the player's x and y every frame at its own depth, coloured from the
 * player's cape colour when Initialize is called.
 */
using UnityEngine;

public class PlayerMinimapPortrait : MonoBehaviour {
    private static GameObject _prefab;

    public static GameObject Prefab {
        get {
            if(_prefab == null) {
                _prefab = ChaosBundle.Get("Assets/Prefabs/Player/PlayerMinimapPortrait.prefab");
            }

            return _prefab;
        }
    }

    private Transform playerTransform;
    private SpriteRenderer portraitCircleRenderer;
    private SpriteRenderer portraitHoodRenderer;

    private Vector3 updatedPosition;

    private void Awake() {
        portraitCircleRenderer = transform.Find("PortraitCircle").GetComponent<SpriteRenderer>();
        portraitHoodRenderer = transform.Find("PlayerPortraitHood").GetComponent<SpriteRenderer>();
    }

    public void Initialize(Transform playerTrans, Color playerCapeColor) {
        // The circle is the cape colour at 40 percent and fully opaque. The hood multiplies every
        // channel by 1.4, alpha included: cape (0.5, 0.25, 1, 1) gives circle (0.2, 0.1, 0.4, 1)
        // and hood (0.7, 0.35, 1.4, 1.4).
        portraitCircleRenderer.color = new Color(playerCapeColor.r * 0.4f, playerCapeColor.g * 0.4f, playerCapeColor.b * 0.4f, 1);
        portraitHoodRenderer.color = playerCapeColor * 1.4f;

        updatedPosition = new Vector3(playerTrans.position.x, playerTrans.position.y, transform.position.z);
        playerTransform = playerTrans;
    }

    private void LateUpdate() {
        // Stops following before Initialize or once the player transform is destroyed, since Unity
        // compares destroyed objects equal to null.
        if (playerTransform == null) return;

        updatedPosition.x = playerTransform.position.x;
        updatedPosition.y = playerTransform.position.y;

        transform.position = updatedPosition;
    }
}
