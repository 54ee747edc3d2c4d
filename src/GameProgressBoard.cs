/*
 * Draws a board of stage circles and moves one or two player pieces from the stage just reached to
 * the next one. Start sizes the stage and dimmer arrays from the boss count, spawns both pieces
 * from a cached prefab and hides the board. Enable fills the tier slots once through
 * InitializeTierOrders, sets piece colours, fades the board in and calls SetPlayerPiece.
 * SetPlayerPiece places the pieces and starts MovePlayerPiece, which sets pieceFinishedMoving when
 * the move ends. Enable does nothing useful before Start has run, because InitializeTierOrders
 * returns early and graphicComps is still unset.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GameProgressBoard : MonoBehaviour
{
	#region Public dependencies
	public RectTransform iceBossCircle;
	public RectTransform iceLevel0;
	public RectTransform iceLevel1;
	public Image iceBossDimmer;
	public Image iceLevel0Dimmer;
	public Image iceLevel1Dimmer;

	public RectTransform fireBossCircle;
	public RectTransform fireLevel0;
	public RectTransform fireLevel1;
	public Image fireBossDimmer;
	public Image fireLevel0Dimmer;
	public Image fireLevel1Dimmer;

	public RectTransform earthBossCircle;
	public RectTransform earthLevel0;
	public RectTransform earthLevel1;
	public Image earthBossDimmer;
	public Image earthLevel0Dimmer;
	public Image earthLevel1Dimmer;

	public RectTransform finalBossCircle;
	public Image finalBossDimmer;

	public RectTransform startCircle;
	public Image startCircleDimmer;

	public RectTransform p1Piece;
	public RectTransform p2Piece;
	public Animator p1PieceAnim;
	public Animator p2PieceAnim;
	public Image p1PieceCrown;
	public Image p2PieceCrown;
	public Image p1PieceImage;
	public Image p2PieceImage;

	/// <summary>
	/// Index 0 is P1's offset and index 1 is P2's, so in coop the two pieces sit diagonally apart
	/// instead of stacking on one point.
	/// </summary>
	public Vector2[] coopPieceOffset = new Vector2[] { new Vector2(15.0f, -15.0f), new Vector2(-15.0f, 15.0f) };

	/// <summary>
	/// Indexed by tier, this holds the anchored position given to that tier's boss circle in
	/// InitializeTierOrders, so it needs one entry per tier.
	/// </summary>
	public Vector2[] stagePositions;
	/// <summary>
	/// Start replaces this array: slot 0 is the start circle, the last slot is the final boss, and
	/// each tier fills three slots in between (level 0, level 1, boss).
	/// </summary>
	public RectTransform[] stagesInOrder;
	public RectTransform[] bossesInOrder;
	public Image[] dimmersInOrder;
    #endregion
    
    #region Private dependencies
    /// <summary>
    /// Static, so the prefab is loaded once and shared by every board.
    /// </summary>
    private static GameObject _gamePiecePrefab;
    public static GameObject GamePiecePrefab
    {
        get
        {
            if(_gamePiecePrefab == null)
            {//Doing this as opposed to on Awake just incase game progress board becomes a child of a player sometime
                _gamePiecePrefab = ChaosBundle.Get("Assets/Prefabs/UI/PlayerGamePiece.prefab");
            }
            return _gamePiecePrefab;
        }
    }
    
    /// <summary>
    /// Passed stages get a translucent black overlay; defaultColor has zero alpha, so the dimmer
    /// stays invisible on stages not yet passed.
    /// </summary>
    private static Color disabledColor = new Color(0.0f, 0.0f, 0.0f, 0.66f);
	private static Color defaultColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);

	//Helpers
	private bool initializationReady = false;
	/// <summary>
	/// Stays false until InitializeTierOrders finishes, so Enable keeps retrying the tier setup
	/// until it succeeds.
	/// </summary>
	private bool initialized = false;
	/// <summary>
	/// Captured after both pieces are spawned, so ToggleFade fades the pieces along with the board.
	/// </summary>
	private Graphic[] graphicComps;
	#endregion

	#region Public interface
	/// <summary>
	/// Cleared when a move starts and set by MovePlayerPiece a short pause after the pieces land.
	/// </summary>
	public bool pieceFinishedMoving = false;
	public bool visible = false;
	#endregion

	#region Monobehaviour hooks
	void Start()
	{
		// With 3 bosses this gives 3 * 3 + 2 = 11 slots: 0 for the start, 1 to 9 for the tiers and
		// 10 for the final boss.
		stagesInOrder = new RectTransform[GameController.bossLevelNameDict.Count * 3 + 2];
		bossesInOrder = new RectTransform[GameController.bossLevelNameDict.Count];
		dimmersInOrder = new Image[stagesInOrder.Length];

		stagesInOrder[0] = startCircle;
		stagesInOrder[stagesInOrder.Length - 1] = finalBossCircle;

		dimmersInOrder[0] = startCircleDimmer;
		dimmersInOrder[dimmersInOrder.Length - 1] = finalBossDimmer;

        // Both pieces are parented to the board; P1 is created second, so as the later sibling it
        // draws above P2.
        p2Piece = Globals.ChaosInst<RectTransform>(GamePiecePrefab, transform);
        p1Piece = Globals.ChaosInst<RectTransform>(GamePiecePrefab, transform);
        p1Piece.gameObject.name = "P1Piece";
		p2Piece.gameObject.name = "P2Piece";

		p1PieceImage = p1Piece.Find("PlayerPieceBase/PlayerImage").GetComponent<Image>();
		p2PieceImage = p2Piece.Find("PlayerPieceBase/PlayerImage").GetComponent<Image>();

		p1PieceCrown = p1Piece.Find("PlayerPieceBase/CrownImage").GetComponent<Image>();
		p2PieceCrown = p2Piece.Find("PlayerPieceBase/CrownImage").GetComponent<Image>();

		p1PieceAnim = p1Piece.GetComponent<Animator>();
		p2PieceAnim = p2Piece.GetComponent<Animator>();

		// Each piece gets its own material copy, so SetPlayerColors can give each one a different
		// _PaletteIndex.
		p1PieceImage.material = new Material(p1PieceImage.material);
		p2PieceImage.material = new Material(p2PieceImage.material);

		graphicComps = GetComponentsInChildren<Graphic>();

		// A zero duration hides the board at once.
		ToggleFade(false, 0.0f);

		initializationReady = true;
	}
	#endregion

	#region Public interface via private
	public void SetPlayerPiece()
	{
		// Picks the stage just cleared, and the piece then moves one slot further. For example,
		// tierCount 1 and stageCount 0 give 3, tier 0's boss circle, so the piece moves to slot 4,
		// tier 1's first level.
		int targetStage = GameController.tierCount * 3 + Mathf.Clamp(GameController.stageCount, 0, 2);

		p1PieceCrown.enabled = false;
		p2PieceCrown.enabled = false;

		if(!GameController.coopOn)
			p2Piece.gameObject.SetActive(false);
		else
		{
			p2Piece.gameObject.SetActive(true);
			// Crowns are only shown once a stage has been played. A player1Wins value other than
			// 0, 1 or -1 leaves both crowns off, as set above.
			if(targetStage > 0)
			{
				switch (GameController.levelSummary.player1Wins)
				{
				case 0: //Tie
					p1PieceCrown.enabled = true;
					p2PieceCrown.enabled = true;
					break;
				case 1: //P1 win
					p1PieceCrown.enabled = true;
					p2PieceCrown.enabled = false;
					break;
				case -1: //P2 win
					p1PieceCrown.enabled = false;
					p2PieceCrown.enabled = true;
					break;
				}
			}
		}

		pieceFinishedMoving = false;
		// P1 starts on the stage's exact position even in coop; the coroutine then moves it along
		// the offset path.
		p1Piece.position = stagesInOrder[targetStage].position;

		if(GameController.coopOn)
		{
			p2Piece.position = stagesInOrder[targetStage].position + (Vector3)coopPieceOffset[1];
			p2PieceAnim.Play("Idle");
		}
		p1PieceAnim.Play("Idle");

		// With targetStage 3, dimmers 0 to 2 turn dark at once and slot 3 is left for the
		// coroutine to fade while the piece leaves it.
		for (int i = 0; i < dimmersInOrder.Length; i++)
		{
			if(i <= targetStage - 1)
				dimmersInOrder[i].color = disabledColor;
			else
				dimmersInOrder[i].color = defaultColor;
		}

		// The coroutine reads slot targetStage + 1, so targetStage must be below the last index.
		StartCoroutine(MovePlayerPiece(targetStage));
	}
	#endregion

	#region Coroutines
	IEnumerator MovePlayerPiece(int stageIndex)
	{
		// Holds the pieces still for 0.25 seconds before the bounce starts.
		ChaosQuickStopwatch delayStopWatch = new ChaosQuickStopwatch(0.25f);
		delayStopWatch.IsRunning = true;

		while(delayStopWatch.IsRunning)
			yield return null;

		// Random start points in the Bounce clip keep the two pieces out of step.
		p1PieceAnim.Play("Bounce", -1, Random.value);
		if(GameController.coopOn)
			p2PieceAnim.Play("Bounce", -1, Random.value);

		bool p1PieceLanded = false;

		ChaosQuickStopwatch pieceStopWatch = new ChaosQuickStopwatch(1.5f);
		pieceStopWatch.IsRunning = true;
        Vector2 startPos = stagesInOrder[stageIndex].position;
        Vector2 endPos = stagesInOrder[stageIndex + 1].position;
		while(pieceStopWatch.IsRunning)
		{
			if(GameController.coopOn)
			{//P2 first
				// P2 follows the full timeline, while P1 runs 0.33 ahead. P1 therefore lands once
				// TimePercentage reaches 0.67 and then stops moving until the snap below.
				p2Piece.position = Vector2.Lerp(startPos + coopPieceOffset[1], endPos + coopPieceOffset[1], pieceStopWatch.TimePercentage);
				if(!p1PieceLanded)
				{
					if(pieceStopWatch.TimePercentage + 0.33f >= 1.0f)
					{
						p1PieceAnim.Play("Land", -1, 0.0f);
						p1PieceLanded = true;
					}
					else
						{p1Piece.position = Vector2.Lerp(startPos + coopPieceOffset[0], endPos + coopPieceOffset[0], pieceStopWatch.TimePercentage + 0.33f);}
				}
			}
			else
				p1Piece.position = Vector2.Lerp(startPos, endPos, pieceStopWatch.TimePercentage);
			// The stage being left darkens in step with the move.
			dimmersInOrder[stageIndex].color = Color.Lerp(defaultColor, disabledColor, pieceStopWatch.TimePercentage);
			yield return null;
		}

		if(GameController.coopOn)
		{
			// Snaps both pieces to their final spots, since the last lerp frame may stop short of
			// the end.
			p1Piece.position = endPos + coopPieceOffset[0];
			p2Piece.position = endPos + coopPieceOffset[1];
			p2PieceAnim.Play("Land", -1, 0.0f);
		}
		else
		{
			p1PieceAnim.Play("Land", -1, 0.0f);
			p1Piece.position = endPos;
		}
		
		dimmersInOrder[stageIndex].color = disabledColor;
		// The extra 0.25 seconds lets the Land animation play before callers see the move as
		// finished.
		yield return new WaitForSeconds(0.25f);
		pieceFinishedMoving = true;
		//set pieceFinishedMoving to true to have the reward info pop-up
	}
	#endregion

	#region Helper methods
	public void InitializeTierOrders()
	{
		if(!initializationReady)
			return;

		// Steps over tier blocks: i = 1, 4, 7… and tierFor = (i - 1) / 3 gives 0, 1, 2. A scene
		// name other than Ice, Earth or Fire leaves that block's slots unchanged.
		for (int i = 1; i < stagesInOrder.Length - 1; i += 3)
		{
			int tierFor = (i - 1) / 3;
			switch (NextLevelLoader.GetCurrentTierScene(tierFor))
			{
			case "Ice":
				iceBossCircle.anchoredPosition = stagePositions[tierFor];
				stagesInOrder[i] = iceLevel0;
				stagesInOrder[i + 1] = iceLevel1;
				stagesInOrder[i + 2] = iceBossCircle;
				bossesInOrder[tierFor] = iceBossCircle;

				dimmersInOrder[i] = iceLevel0Dimmer;
				dimmersInOrder[i + 1] = iceLevel1Dimmer;
				dimmersInOrder[i + 2] = iceBossDimmer;
				break;
			case "Earth":
				earthBossCircle.anchoredPosition = stagePositions[tierFor];
				stagesInOrder[i] = earthLevel0;
				stagesInOrder[i + 1] = earthLevel1;
				stagesInOrder[i + 2] = earthBossCircle;
				bossesInOrder[tierFor] = earthBossCircle;

				dimmersInOrder[i] = earthLevel0Dimmer;
				dimmersInOrder[i + 1] = earthLevel1Dimmer;
				dimmersInOrder[i + 2] = earthBossDimmer;
				break;
			case "Fire":
				fireBossCircle.anchoredPosition = stagePositions[tierFor];
				stagesInOrder[i] = fireLevel0;
				stagesInOrder[i + 1] = fireLevel1;
				stagesInOrder[i + 2] = fireBossCircle;
				bossesInOrder[tierFor] = fireBossCircle;

				dimmersInOrder[i] = fireLevel0Dimmer;
				dimmersInOrder[i + 1] = fireLevel1Dimmer;
				dimmersInOrder[i + 2] = fireBossDimmer;
				break;
			}
		}

		initialized = true;
	}

	/// <summary>
	/// Fades every Graphic captured in Start. Because ignoreTimeScale is false, the fade follows
	/// Time.timeScale.
	/// </summary>
	public void ToggleFade(bool fadeIn = true, float duration = 0.25f)
	{
		for (int i = 0; i < graphicComps.Length; i++)
		{
			graphicComps[i].CrossFadeAlpha(fadeIn ? 1.0f : 0.0f, duration, false);
		}
	}

	/// <summary>
	/// A playerID of 0 tints P1's piece, and any other ID tints P2's.
	/// </summary>
	public void SetPlayerColors()
	{
		foreach (Player player in GameController.activePlayers)
		{
			if(player.playerID == 0)
				p1PieceImage.material.SetFloat("_PaletteIndex", (float)player.outfitColorIndex);
			else
				p2PieceImage.material.SetFloat("_PaletteIndex", (float)player.outfitColorIndex);
		}
	}

	/// <summary>
	/// The order matters: the tier slots must be filled before SetPlayerPiece reads stagesInOrder.
	/// </summary>
	public void Enable()
	{
		visible = true;
		if(!initialized)
			InitializeTierOrders();
		SetPlayerColors();
		ToggleFade(true);
		pieceFinishedMoving = false;
		SetPlayerPiece();
	}

	/// <summary>
	/// Only hides the board; the pieces and any running move coroutine are left as they are.
	/// </summary>
	public void Disable()
	{
		visible = false;
		ToggleFade(false);
	}

	#endregion
}
