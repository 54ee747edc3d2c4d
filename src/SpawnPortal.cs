using UnityEngine;

/// <summary>
/// Pooled portal flash played where something appears or vanishes: enemies, teleports and
/// respawning players. Spawn moves the pooled instance, tints it and restarts its animation.
/// </summary>
public class SpawnPortal : MonoBehaviour
{
    public static string prefabPath = "Assets/Prefabs/Effects/SpawnPortal.prefab";

    public static Color enemyColor = new Color(1f, 0f, 0f, 0.9f);
    public static Color allyColor = new Color(0f, 1f, 1f, 0.9f);

    private Animator anim;
    private SpriteRenderer[] spriteRenderers;

    private void Awake()
    {
        anim = GetComponent<Animator>();
        spriteRenderers = GetComponentsInChildren<SpriteRenderer>(true);
    }

    /// <summary>
    /// Calling it again on the same instance moves the portal and starts it over.
    /// </summary>
    public void Spawn(Vector3 position, Color color, float scale = 1f, bool shakeCamera = false)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        transform.position = position;
        transform.localScale = new Vector3(scale, scale, 1f);

        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            spriteRenderers[i].color = color;
        }

        if (anim != null)
        {
            anim.Play("Spawn", -1, 0f);
        }

        if (shakeCamera)
        {
            CameraController.ShakeCamera(0.5f);
        }
    }
}
