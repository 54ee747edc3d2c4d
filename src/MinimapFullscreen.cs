/*
 * Shows the whole stage through a second camera that the Map button toggles in tier scenes, hiding
 * the small minimap and the compass while it is open. Activate records whether the small minimap
 * was on before switching it off, and Disable uses that record to switch it and the compass back
 * on. Scene loads, reported through SceneManager.sceneLoaded, set inTierScene and refresh the
 * camera position. While the view is open, LateUpdate keeps the camera halfway between stageOrigin
 * and the mean of Level.AvgTileGridPosition and the main camera. Update closes the view during
 * loading, pausing or outside tier scenes, and otherwise handles the toggle and refreshes the
 * reveal percentage text.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.SceneManagement;

using UnityEngine.Events;

public class MinimapFullscreen : MonoBehaviour {
    static MinimapFullscreen instance = null;

    /// <summary>
    /// Camera position outside tier scenes, and the half-weight anchor in LateUpdate's blend;
    /// SetPosition replaces its z with zPosition.
    /// </summary>
    public static Vector3 stageOrigin = new Vector3(268, -270, -55);

    public static Vector3 stageAvgPos = Vector3.zero;

    /// <summary>
    /// Overwritten in Awake by the object's own depth; SetPosition pins every position to it.
    /// </summary>
    static float zPosition = -55;
    private bool inTierScene = false;

    public static MinimapFullscreen Instance {
        get {
            return instance;
        }
    }

    public Camera minimapCamera;

    GameObject level;

    TileGrid tileGrid;

    Transform minimapTrans;

    Text revealPercentageText;

    Text floorIndicatorText;

    Transform enemyIndicatorTrans;
    RectTransform enemySkullsTrans;
    Vector2 enemySkullsAnchoredPos;

    /// <summary>
    /// Starts true, so a Disable before any Activate in a tier scene switches the small minimap and
    /// the compass on.
    /// </summary>
    private bool minimapWasEnabled = true;

    public bool IsActive {
        get {
            return minimapCamera.enabled;
        }
    }

    void Awake() {
        if (instance != null && instance != this) {
            Destroy(gameObject);
            return;
        }

        instance = this;

        minimapCamera = GetComponent<Camera>();

        //Keeps this GameObject loaded throughout the scenes
        DontDestroyOnLoad(gameObject);

        enemyIndicatorTrans = transform.Find("TransparentBGCanvas/EnemyIndicator");
        enemySkullsTrans = (RectTransform) transform.Find("TransparentBGCanvas/EnemyIndicator/Skulls");
        enemySkullsAnchoredPos = enemySkullsTrans.anchoredPosition;

        revealPercentageText = transform.Find("TransparentBGCanvas/RevealPercentage").GetComponent<Text>();

        floorIndicatorText = transform.Find("TransparentBGCanvas/FloorIndicator").GetComponent<Text>();

        TextManager.AddUIRef("minimap-enemyIcons", transform.Find("TransparentBGCanvas/EnemyIndicator").GetComponent<Text>(), true);
        TextManager.AddUIRef(string.Empty, floorIndicatorText, true);
        TextManager.AddUIRef(string.Empty, revealPercentageText, true);

        // zPosition is captured before ResetPosition, so the first SetPosition keeps the object's
        // current depth.
        zPosition = transform.position.z;

        ResetPosition();
    }

    private void ResetPosition() {
        if (inTierScene) {
            // Stores the grid position for LateUpdate's blend as well as moving there.
            stageAvgPos = Level.AvgTileGridPosition;
            SetPosition(stageAvgPos);
        } else {
            SetPosition(stageOrigin);
        }
    }

    void Start() {
        // Subscribed in Start and removed in OnDestroy, so a destroyed instance is not left on the
        // static sceneLoaded event.
        SceneManager.sceneLoaded += OnSceneLoaded;
        Disable();
    }

    void OnDestroy() {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    public void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode) {
        if (!NextLevelLoader.InTierScene()) {
            floorIndicatorText.text = string.Empty;

            floorIndicatorText.text = GameController.stageTitle;

            // Cleared before Disable, so Disable does not turn the small minimap back on outside a
            // tier scene.
            inTierScene = false;

            if (IsActive) {
                Disable();
            }

            return;
        }

        inTierScene = true;
        floorIndicatorText.text = GameController.stageTitle;

        // Only the position is refreshed for the new stage; the camera keeps its enabled state.
        ResetPosition();
    }

    public void Disable() {
        minimapCamera.enabled = false;

        // The small minimap and compass come back only if the minimap was on when fullscreen
        // opened.
        if (minimapWasEnabled && inTierScene) {
            GameController.minimap.Activate();
            GameController.compass.gameObject.SetActive(true);
        }
    }

    public void Activate() {
        if (!inTierScene) {
            SoundManager.PlayAudio("MenuError");

            return;
        }

        ResetPosition();

        GameController.compass.gameObject.SetActive(false);

        SetFontSize();

        minimapCamera.enabled = true;

        // Must be read before the Disable on the next line; otherwise the small minimap would
        // always count as off and never return.
        minimapWasEnabled = GameController.minimap.IsActive();

        GameController.minimap.Disable();
    }

    void LateUpdate() {
        if (!IsActive || !inTierScene) return;

        // For example, origin (268, -270), stageAvgPos (100, -100) and camera (120, -80) give
        // (134, -135) + (55, -45) = (189, -180). SetPosition then fixes z.
        SetPosition((stageOrigin * 0.5f) + ((stageAvgPos + Camera.main.transform.position) * 0.25f));
    }

    void Update() {
        // Any of these conditions closes an open fullscreen map and skips input and text updates
        // for this frame.
        if (!inTierScene || GameController.minimap == null || LoadingScreen.loading || GameUI.pauseMenu.paused) {
            if (IsActive) {
                Disable();
            }

            return;
        }

        // A non-null result is treated as a press of Map, which toggles the view.
        if (InputController.GetAnyDeviceButtonDown("Map") != null) {
            if (IsActive)
                Disable();
            else
                Activate();
        }

        revealPercentageText.text = Minimap.RevealedPercentage;
    }

    void SetPosition(Vector3 givenPosition) {
        givenPosition.z = zPosition;

        transform.position = givenPosition;
    }

    public void SetFontSize() {
        // Uses the same reset-then-offset pattern as the small minimap, with offsets for this
        // layout. Japanese keeps the default text scale and moves only the skulls.
        enemySkullsTrans.anchoredPosition = enemySkullsAnchoredPos;

        floorIndicatorText.transform.localScale = Vector3.one;
        revealPercentageText.transform.localScale = Vector3.one;

        if (TextManager.currentLanguage == ChaosLang.Spanish) {
            floorIndicatorText.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
            revealPercentageText.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);

            enemySkullsTrans.anchoredPosition = enemySkullsAnchoredPos + new Vector2(5, 0);
        } else if (TextManager.currentLanguage == ChaosLang.Korean) {
            floorIndicatorText.transform.localScale = new Vector3(1.1f, 1.1f, 1f);
            revealPercentageText.transform.localScale = new Vector3(1.1f, 1.1f, 1f);

            enemySkullsTrans.anchoredPosition = enemySkullsAnchoredPos + new Vector2(-24, 0);
            
        } else if (TextManager.currentLanguage == ChaosLang.Japanese) {
            
            enemySkullsTrans.anchoredPosition = enemySkullsAnchoredPos + new Vector2(-24, 0);
        } else if (TextManager.currentLanguage == ChaosLang.Chinese) {
            floorIndicatorText.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            revealPercentageText.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);

            enemySkullsTrans.anchoredPosition = enemySkullsAnchoredPos + new Vector2(-16, 0);
        }
    }
}
