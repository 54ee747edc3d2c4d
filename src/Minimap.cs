/*
 * Draws the small stage minimap with a camera that follows the main camera and shows the revealed
 * parts of a tile grid. InitStageVars picks the grid, finds or creates the Meshes/Minimap
 * container under the level, and calls GenerateMinimapMeshes. That method cuts the grid into
 * square blocks revealDistance tiles wide and builds one hidden mesh section for each block that
 * has drawable tiles. The static sectionCount and revealedSectionCount are reset by generation and
 * raised or lowered by the sections as they are shown and hidden. They feed RevealedPercentage,
 * which Update writes to the on-screen text every frame. Scene loads, Activate and Disable switch
 * the camera, while SetFontSize and SetSizePercentage adjust the text layout and the camera
 * viewport.
 */
using Chaos.ArrayExtensions;
using Chaos.TransformExtensions;
using UnityEngine;
using UnityEngine.UI;

public class Minimap : MonoBehaviour {
    public enum MinimapMode {
        STAGE_ARCHITECT,
        CRAFTED_ROOM,
        CRAFTED_ROOM_FINAL
    }

    /// <summary>
    /// The single live instance; Awake destroys any other copy that wakes up later.
    /// </summary>
    private static Minimap instance;
    private Player player;
    private GameObject level;
    private Transform minimapTrans;
    public Camera minimapCamera;

    public static float minimapZVal = -40;
    /// <summary>
    /// The viewport captured in Awake; SetSizePercentage scales its width and height.
    /// </summary>
    public static Rect minimapOriginalRect;
    public static float minimapSizePercentage;

    TileGrid tileGrid;

    private MinimapMode mode;

    TileSet tileSet;

    /// <summary>
    /// Side length, in tiles, of each minimap block and of its reveal collider.
    /// </summary>
    int revealDistance = 4;

    /// <summary>
    /// sectionCount counts only blocks that produced geometry. MinimapSection raises and lowers
    /// revealedSectionCount as sections are shown and hidden.
    /// </summary>
    public static int sectionCount, revealedSectionCount;

    Text revealPercentageText;

    Text floorIndicatorText;

    Transform enemyIndicatorTrans;
    RectTransform enemySkullsTrans;
    Vector2 enemySkullsAnchoredPos;

    public static Minimap Instance {
        get {
            return instance;
        }
    }

    public static float RevealedVal {
        get {
            return (float)revealedSectionCount / (float)sectionCount;
        }
    }

    public static string RevealedPercentage {
        get {
            // With no sections there is nothing to divide by, so the text reads 0%.
            if (sectionCount <= 0) {
                return "0%";
            }

            // The ratio is clamped to 0..1, then "P0" formats it as a whole percentage in the
            // current culture. For example, 1 of 4 sections gives 0.25, shown as 25 percent.
            var percentage = Mathf.Clamp01((float)revealedSectionCount / (float)sectionCount);
            return percentage.ToString("P0");
        }
    }

    void Awake() {
        // Keeps the first Minimap alive across scenes (DontDestroyOnLoad below) and removes any
        // later copy.
        if (instance != null && instance != this) {
            Destroy(gameObject);
            return;
        }

        instance = this;

        minimapCamera = GetComponent<Camera>();
        minimapOriginalRect = minimapCamera.rect;
        minimapSizePercentage = 1;

        tileSet = TileSet.Factory("MinimapTileSet");

        revealPercentageText = transform.Find("TransparentBGCanvas/RevealPercentage").GetComponent<Text>();

        floorIndicatorText = transform.Find("TransparentBGCanvas/FloorIndicator").GetComponent<Text>();

        enemyIndicatorTrans = transform.Find("TransparentBGCanvas/EnemyIndicator");
        enemySkullsTrans = (RectTransform) transform.Find("TransparentBGCanvas/EnemyIndicator/Skulls");
        // The baseline anchored position that SetFontSize offsets from on each call.
        enemySkullsAnchoredPos = enemySkullsTrans.anchoredPosition;

        TextManager.AddUIRef("minimap-enemyIcons", enemyIndicatorTrans.GetComponent<Text>(), true);
        TextManager.AddUIRef(string.Empty, floorIndicatorText, true);
        TextManager.AddUIRef(string.Empty, revealPercentageText, true);
        
		DontDestroyOnLoad(this.gameObject);
    }

    public void GenerateMinimapMeshes() {
        // Clears the previous sections and resets both counters, so a regenerated grid starts
        // fully hidden.
        minimapTrans.DestroyChildren(true);

        sectionCount = 0;
        revealedSectionCount = 0;

        // The outer loops step one block at a time. With revealDistance 4, r and c take the values
        // 0, 4, 8 and so on, and the block at r=8, c=4 covers rows 8..11 and columns 4..7.
        for (int r = 0; r < tileGrid.RowCount; r += revealDistance) {
            for (int c = 0; c < tileGrid.ColCount; c += revealDistance) {
                int maxRow = r + revealDistance;
                int maxCol = c + revealDistance;

                // iterationCount is the tile's column inside the block and rowLevel is its row.
                // They become the quad's x and -y, relative to the block's origin.
                int iterationCount = 0;
                int rowLevel = 0;

                var verts = new System.Collections.Generic.List<Vector3>();
                var indices = new System.Collections.Generic.List<int>();
                var uvs = new System.Collections.Generic.List<Vector2>();

                int totalWallsAdded = 0;

                for (int row = r; row < maxRow; row++) {
                    // iterationCount advances in the loop header, so skipped tiles still move the
                    // next quad one column right and empty cells stay as gaps.
                    for (int col = c; col < maxCol; col++, iterationCount++) {
                        //checking grid bounds
                        if (row >= tileGrid.RowCount || col >= tileGrid.ColCount) {
                            continue;
                        }

                        //don't generate mesh for empty tiles
                        if (tileGrid[row, col] == null) continue;

                        Tile tile = tileGrid[row, col];

                        //don't generate mesh for anything other than floors, walls, pits, or stairs.
                        if (tile.terrain != Tile.TerrainType.Floor && tile.terrain != Tile.TerrainType.Wall && tile.terrain != Tile.TerrainType.Pit && tile.overlay == Tile.OverlayType.None) {
                            continue;
                        }

                        //Or if tiles don't have valid adjacent floor tiles
                        if(
                            tile.terrain != Tile.TerrainType.Pit &&
                            !AdjTileTest.FloorNorth.Test(tileGrid, row, col, 0, 0, 0, 0) &&
                            !AdjTileTest.FloorSouth.Test(tileGrid, row, col, 0, 0, 0, 0) && 
                            !AdjTileTest.FloorEast.Test(tileGrid, row, col, 0, 0, 0, 0) && 
                            !AdjTileTest.FloorWest.Test(tileGrid, row, col, 0, 0, 0, 0)
                            ) {
                            continue;
                        }

                        // These are the four corners of a unit quad: 0 top-right, 1 bottom-right,
                        // 2 top-left, 3 bottom-left. The two triangles below share the edge from 1
                        // to 2.
                        verts.Add(new Vector3(iterationCount + 1, (-rowLevel)));
                        verts.Add(new Vector3(iterationCount + 1, (-rowLevel) - 1));
                        verts.Add(new Vector3(iterationCount, (-rowLevel)));
                        verts.Add(new Vector3(iterationCount, (-rowLevel) - 1));

                        indices.Add(totalWallsAdded);
                        indices.Add(totalWallsAdded + 1);
                        indices.Add(totalWallsAdded + 2);

                        indices.Add(totalWallsAdded + 2);
                        indices.Add(totalWallsAdded + 1);
                        indices.Add(totalWallsAdded + 3);

                        string tileType = "Floor";

                        // Pit wins over an overlay, and an overlay wins over wall terrain;
                        // anything else draws as floor.
                        if (tile.terrain == Tile.TerrainType.Pit) {
                            tileType = "Pit";
                        } else if (tile.overlay != Tile.OverlayType.None) {
                            tileType = "Overlay";
                        } else if (tile.terrain == Tile.TerrainType.Wall) {
                            tileType = "Wall";
                        }

                        var tilePosition = tileSet.GetTilePositionInGrid(tileGrid[row, col], tileType, row, col, tileGrid, false);

                        uvs.AddRange(tileSet.GetUVFromTilePosition(tilePosition));

                        // The base index for the next quad must move past this quad's four
                        // vertices; stepping by revealDistance does that only while it is 4.
                        totalWallsAdded += revealDistance;
                    }

                    //row change, iterationCount = 0, increment rowLevel (positioning) to next row
                    iterationCount = 0;
                    rowLevel++;
                }

                // Blocks with no drawable tile get no object and are not counted.
                if (verts.Count > 0) {
                    GameObject minimapGridGO = new GameObject();
                    minimapGridGO.transform.SetParent(minimapTrans);

                    minimapGridGO.name = "MinimapSection" + sectionCount;
                    minimapGridGO.layer = LayerMask.NameToLayer("Minimap");
                    minimapGridGO.tag = "Minimap";

                    // Places the block at its grid column and negated row, matching the quad
                    // layout inside it.
                    minimapGridGO.transform.localPosition = new Vector3(c, -r);

                    BoxCollider2D minimapCol = minimapGridGO.AddComponent<BoxCollider2D>();
                    minimapCol.size = new Vector2(revealDistance, revealDistance);

                    // The offset centres the collider on the block, which extends right and down
                    // from its origin. A block at (4, -8) gets a collider spanning x 4..8 and y
                    // -8..-12 in the container's space.
                    minimapCol.offset = new Vector2(revealDistance / 2f, -(float)revealDistance / 2f);
                    minimapCol.isTrigger = true;

                    MinimapSection minimapSection = minimapGridGO.AddComponent<MinimapSection>();
                    MeshFilter minimapGridFilter = minimapGridGO.AddComponent<MeshFilter>();
                    Mesh gridMesh = new Mesh();
                    gridMesh.vertices = verts.ToArray();
                    gridMesh.triangles = indices.ToArray();
                    gridMesh.normals = InitMeshNormals(verts.Count);
                    gridMesh.uv = uvs.ToArray();
                    // Vertex colour with 0.65 alpha makes the sections see-through.
                    gridMesh.colors = InitMeshColors(verts.Count, new Color(1, 1, 1, 0.65f));
                    minimapGridFilter.sharedMesh = gridMesh;
                    MeshRenderer minimapGridRenderer = minimapGridGO.AddComponent<MeshRenderer>();
                    minimapGridRenderer.sharedMaterial = tileSet.material;
                    minimapGridRenderer.sortingLayerName = "Default";
                    // Sections start hidden; MinimapSection.Reveal turns the renderer on and
                    // counts it.
                    minimapGridRenderer.enabled = false;

                    sectionCount++;
                }
            }
        }
    }

    public Vector3[] InitMeshNormals(int vertCount) {
        Vector3[] defaultNormals = new Vector3[vertCount];
        for (int i = 0; i < defaultNormals.Length; i++) {
            // Vector3.back is (0, 0, -1), so every normal points toward -z.
            defaultNormals[i] = Vector3.back;
        }

        return defaultNormals;
    }

    public Color[] InitMeshColors(int vertCount, Color newColor) {
        Color[] defaultColors = new Color[vertCount];
        for (int i = 0; i < defaultColors.Length; i++) {
            defaultColors[i] = newColor;
        }

        return defaultColors;
    }

    public void InitStageVars(TileGrid newTileGrid = null) {

        level = Level.levelContainer.gameObject;

        // Falls back to Level.tileGrid when no grid is given.
        tileGrid = newTileGrid;
        if (newTileGrid == null) tileGrid = Level.tileGrid;

        if (level == null)
            return;
        
        var meshContainer = level.transform.Find("Meshes");

        // Without a Meshes container the method returns before any sections are generated.
        if (meshContainer == null) {
            Debug.Log("Minimap: Unable to find mesh container. If custom scene, please reload tileGrid to generate proper mesh containers");
            return;
        }

        // An existing Minimap container is reused as is; only a newly created one gets the
        // mode-specific local position below.
        minimapTrans = level.transform.Find("Meshes/Minimap");

        if (minimapTrans == null) {
            GameObject minimapObj = new GameObject();
            minimapTrans = minimapObj.transform;
            minimapTrans.SetParent(meshContainer);
            if (mode == MinimapMode.CRAFTED_ROOM_FINAL) {
                minimapTrans.localPosition = new Vector3(8, -(8 + WallGenerator.wallHeight), minimapZVal);
            } else if(mode == MinimapMode.CRAFTED_ROOM) {
                minimapTrans.localPosition = new Vector3(0, 0, minimapZVal);
            } else {
                // Keeps the x and y that SetParent gave the new object to hold its world position,
                // and only sets the depth.
                minimapTrans.localPosition = new Vector3(minimapTrans.localPosition.x, minimapTrans.localPosition.y, minimapZVal);
            }
            minimapObj.name = "Minimap";
        }

        GenerateMinimapMeshes();
    }

    void Start() {

    }

    void OnLevelWasLoaded(int level) {
        // OnLevelWasLoaded runs on each scene load. Outside tier scenes the floor label is cleared
        // and the minimap camera is switched off.
        if (!NextLevelLoader.InTierScene()) {
            floorIndicatorText.text = string.Empty;

            Disable();

            return;
        }

        floorIndicatorText.text = GameController.stageTitle;

        Activate();
    }

    public void Disable() {
        minimapCamera.enabled = false;
    }

    public void Activate() {
        SetFontSize();
        minimapCamera.enabled = true;
    }

    public void SetFontSize() {
        // Restores the defaults first, so the language offsets apply to the baseline instead of
        // stacking on a previous call's values.
        enemySkullsTrans.anchoredPosition = enemySkullsAnchoredPos;

        floorIndicatorText.transform.localScale = Vector3.one;
        revealPercentageText.transform.localScale = Vector3.one;

        if(TextManager.currentLanguage == ChaosLang.Spanish) {
            floorIndicatorText.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
            revealPercentageText.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);

            enemySkullsTrans.anchoredPosition = enemySkullsAnchoredPos + new Vector2(24, 0);
        } else if (TextManager.currentLanguage == ChaosLang.Korean) {
            floorIndicatorText.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
            revealPercentageText.transform.localScale = new Vector3(0.9f, 0.9f, 1f);

            enemySkullsTrans.anchoredPosition = enemySkullsAnchoredPos + new Vector2(-72, 0);
        } else if (TextManager.currentLanguage == ChaosLang.Japanese) {
            floorIndicatorText.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
            revealPercentageText.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);

            enemySkullsTrans.anchoredPosition = enemySkullsAnchoredPos + new Vector2(-72, 0);
        } else if (TextManager.currentLanguage == ChaosLang.Chinese) {
            floorIndicatorText.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            revealPercentageText.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);

            enemySkullsTrans.anchoredPosition = enemySkullsAnchoredPos + new Vector2(-50, 0);
        }
    }

    public void SetMinimapRect(Rect givenRect) {
        minimapCamera.rect = givenRect;
    }

    public bool IsActive() {
        return minimapCamera.enabled;
    }

    void LateUpdate() {
        // Follows the main camera in x and y while keeping this object's depth. LateUpdate runs
        // after every Update in the frame.
        transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, transform.position.z);
    }

    void Update() {
        revealPercentageText.text = RevealedPercentage;
    }

    public void SetSizePercentage(float givenValue) {
        // Acts on GameController.minimap. The stored size is double the given value, and the Lerp
        // factor halves it back. For example, givenValue 0.5 gives size 1, the original width and
        // height, and y = Lerp(0.788, 0.188, 0.5) = 0.488. Lerp clamps its factor, so values above
        // 0.5 stop moving y but still grow the rect.
        minimapSizePercentage = givenValue * 2;
        GameController.minimap.SetMinimapRect(new Rect(0.018f, Mathf.Lerp(0.788f, 0.188f, minimapSizePercentage * 0.5f), minimapOriginalRect.width * minimapSizePercentage, minimapOriginalRect.height * minimapSizePercentage));
    }
}
