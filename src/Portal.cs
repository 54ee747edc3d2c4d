/*
 * Teleports every player to a target location when a player's floor contact enters the trigger,
 * tinting the light, sprite and particles with one shared color. Start can spawn a return portal
 * at the target that points back here and spawns none of its own. The teleport coroutine hides and
 * moves the players behind a loading-screen fade, shows a spawn effect at the destination and then
 * reveals and unpauses them.
 */
using System.Collections;
using UnityEngine;

public class Portal : MonoBehaviour
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get(
            "Assets/Prefabs/Environment/Portal.prefab")); }
    }

    private Light portalLight;
    private SpriteRenderer portalSprite;
    private ParticleSystem circlePartSys;
    private ParticleSystem edgePartSys;

    /// <summary>
    /// OnEnable runs before Start on first activation, so this flag keeps the spawn effect from
    /// playing until Start has applied the color.
    /// </summary>
    private bool initialized = false;

    public Color color = Color.cyan;
    public Vector3 targetLocation = Vector3.zero;
    public Vector3 targetSpawnOffset = Vector3.zero;
    public bool createReturnPortal = true;
    public Vector3 returnPortalSpawnOffset = Vector3.zero;

    private WaitForSeconds waitForFadeout = new WaitForSeconds(0.8f);
    private WaitForSeconds waitForSpawnIn = new WaitForSeconds(0.1f);

    public void Awake()
    {
        portalLight = transform.Find("PortalLight").GetComponent<Light>();
        portalSprite = transform.Find("PortalSprite").GetComponent<SpriteRenderer>();
        circlePartSys = transform.Find("CircleEmitter").GetComponent<ParticleSystem>();
        edgePartSys = transform.Find("EdgeEmitter").GetComponent<ParticleSystem>();
    }

    public void Start()
    {
        portalLight.color = color;
        portalSprite.color = color;
        circlePartSys.startColor = color;
        circlePartSys.Play();
        edgePartSys.startColor = color;
        edgePartSys.Play();

        // Instantiate runs Awake at once but Start only later, so the fields set below are in
        // place before the return portal's own Start reads them. Clearing createReturnPortal keeps
        // the pair from spawning portals endlessly.
        if (createReturnPortal)
        {
            Portal returnPortal = GameObject.Instantiate(Prefab, targetLocation,
                                          Quaternion.identity).GetComponent<Portal>();
            returnPortal.color = color;
            returnPortal.targetLocation = transform.position;
            returnPortal.targetSpawnOffset = returnPortalSpawnOffset;
            returnPortal.createReturnPortal = false;
        }
        initialized = true;
        PlayPortalEffect();
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.tag == "Player")
        {
            // Only these named child colliders count, and their parent must carry a living Player.
            if (col.gameObject.name == "AllyFloorContact" ||
                col.gameObject.name == "IgnoreFloorContact")
            {
                Player player = col.gameObject.transform.parent.
                                     GetComponent<Player>();
                if (player == null || player.IsDead)
                {
                    return;
                }
                StartCoroutine(TeleportPlayer());
            }
        }
    }

    private void PlayPortalEffect()
    {
        if (initialized)
        {
            SpawnPortal portal = PoolManager.GetPoolItem<SpawnPortal>();
            if (portal != null && transform != null)
            {
                portal.Spawn(transform.position, color);
            }
        }
    }

    void OnEnable()
    {
        PlayPortalEffect();
    }

    void OnDisable()
    {
        PlayPortalEffect();
    }

    IEnumerator TeleportPlayer()
    {
        foreach (Player player in GameController.activePlayers)
        {
            // If any non-null player is unavailable the whole teleport is dropped and no one is
            // moved.
            if (player != null && player.IsAvailable == false)
            {
                yield break;
            }
        }
        GameUI.dialogManager.Deactivate(true);

        SoundManager.PlayAudio("Portal");

        GameController.loadingScreen.Enable(false);
        GameController.loadingScreen.SetPromptText(string.Empty);

        // A zero offset is written back as Vector3.down, so later teleports keep it. For a target
        // of (10, 5, 0) players land at (10, 4, 0).
        if (targetSpawnOffset == Vector3.zero)
        {
            targetSpawnOffset = Vector3.down;
        }
        foreach (Player player in GameController.activePlayers)
        {
            if (player == null || player.IsDead)
            {
                continue;
            }
            player.transform.position = targetLocation + targetSpawnOffset;
            player.FaceTarget(player.transform.position + Vector3.down);
            player.Hide();
        }
        // Players stay paused and hidden through the fade-out wait and the spawn-effect wait, 0.9
        // seconds in all, before being shown again.
        GameController.PauseAllPlayers(true);
        GameController.loadingScreen.queueDisableOnly = true;
        GameController.loadingScreen.FadeOut();

        yield return waitForFadeout;

        PoolManager.GetPoolItem<SpawnPortal>().Spawn(targetLocation + targetSpawnOffset, color);
        
        yield return waitForSpawnIn;

        foreach (Player player in GameController.activePlayers)
        {
            // Shows every non-null entry, including players skipped above because they were dead.
            if (player != null)
            {
                player.Show();
            }
        }
        GameController.PauseAllPlayers(false);
    }
}
