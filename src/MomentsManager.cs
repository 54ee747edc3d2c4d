/*
 * Captures "moment" screenshots during play, keeps up to five per MomentType, and plays them as a
 * cross-faded slideshow once the death summary is active. LateUpdate takes a default shot of each
 * non-paused player whenever the per-instance stopwatch is not running; ScreenShot moves the main
 * camera, renders into a RenderTexture and copies a centred region into that type's container
 * before restoring the camera. Activate picks one random texture per type, shuffles them into the
 * album, and HandleMomentViewing then steps through it, alternating two RawImages. Nearly all
 * state is static, so Init, run from Awake, must come before any call to ScreenShot, Activate or
 * Reset.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using Chaos.ArrayExtensions;

public class MomentsManager : MonoBehaviour {
	public static Texture2D[] momentsAlbum;
	private static int momentsTypeCount;
	private static int momentsAlbumIndex = 0;
	public static Dictionary<MomentType, MomentTypeContainer> momentsDict;
	public static List<MomentType> momentTypeList;
	private static RenderTexture rendTex;
	/// <summary>
	/// Shared cooldown for every screenshot: while it reports running, ScreenShot drops all
	/// requests except Death ones.
	/// </summary>
	private static ChaosQuickStopwatch sscdStopwatch = new ChaosQuickStopwatch(6f);
	/// <summary>
	/// Gates the default shots for all players; a new round starts only once this no longer reports
	/// running.
	/// </summary>
	private ChaosQuickStopwatch momentStopwatch = new ChaosQuickStopwatch(15f);
	private static float transitionTime = 1f;
	private static float momentTransitionDelayTime = 3.5f;
	/// <summary>
	/// Starts at -1, and Reset puts it back there; each slide that is shown replaces it with a new
	/// stopwatch of momentTransitionDelayTime.
	/// </summary>
	private static int momentTransitionStopwatchID = -1;
	private static Image momentsBorder;
	private static RawImage[] momentsViewer;
	private static bool deathSummaryActive;
	private static bool activeViewer;
	private static Vector3 originalCameraPos;
	private static Vector3 newCameraPos;

	/// <summary>
	/// Holds a fixed pool of five textures per moment type and reuses them instead of allocating
	/// new ones per shot.
	/// </summary>
	public class MomentTypeContainer {
		private static int maxCount = 5;
		private int momentCount;
		private int momentIndex;
		private Texture2D[] momentArr;

		public MomentTypeContainer() {
			momentArr = new Texture2D[maxCount];
			for (int i = 0; i < maxCount; i++) {
				momentArr[i] = new Texture2D(0, 0, TextureFormat.RGB24, false);
			}
			momentCount = 0;
		}

		/// <summary>
		/// Fills slots in order until all five are used, then overwrites a random slot; a sixth
		/// call, for example, replaces one of indices 0 to 4. ReadPixels reads from
		/// RenderTexture.active, so this only works while ScreenShot has its render texture bound,
		/// and Apply then uploads the copied pixels.
		/// </summary>
		public void TakeMoment(int givenWidth, int givenHeight, Rect givenDimensions) {
			if (momentCount < maxCount) {
				momentIndex = momentCount;
				momentCount++;
			}
			else {
				momentIndex = Random.Range(0, maxCount);
			}
			momentArr[momentIndex].Resize(givenWidth, givenHeight);
			momentArr[momentIndex].ReadPixels(givenDimensions, 0, 0);
			momentArr[momentIndex].Apply();
		}

		/// <summary>
		/// Returns a random filled slot, or null when this type has no moments yet.
		/// </summary>
		public Texture2D GetMoment() {
			if (momentCount > 0) {
				return momentArr[Random.Range(0, momentCount)];
			}
			return null;
		}

		/// <summary>
		/// Only the counters are cleared; the textures stay allocated and are overwritten by later
		/// shots.
		/// </summary>
		public void Reset() {
			momentCount = 0;
			momentIndex = 0;
		}
	}

	/// <summary>
	/// False before Activate has built the album, or when every type came back empty.
	/// </summary>
	private static bool MomentsExist {
		get {
			if (momentsAlbum != null) {
				for (int i = 0; i < momentsTypeCount; i++) {
					if (momentsAlbum[i] != null) {
						return true;
					}
				}
			}
			return false;
		}
	}

	private void Awake() {
		Init();
	}

	private void Init() {
		// The order of this list fixes each type's album slot: six types give six slots.
		momentTypeList = new List<MomentType>() {
			MomentType.Default,	MomentType.Store, MomentType.Enemy,
			MomentType.Death, MomentType.Damage, MomentType.Overdrive
		};
		momentsTypeCount = momentTypeList.Count;
		momentsAlbum = new Texture2D[momentsTypeCount];
		InitDictionary();
		momentsBorder = GetComponent<Image>();
		momentsViewer = new RawImage[2];
		momentsViewer[0] = transform.Find("MomentsViewer1").GetComponent<RawImage>();
		momentsViewer[0].enabled = false;
		momentsViewer[1] = transform.Find("MomentsViewer2").GetComponent<RawImage>();
		momentsViewer[1].enabled = false;
	}

	/// <summary>
	/// Existing containers are reset rather than replaced, so repeated Reset calls do not
	/// reallocate their textures.
	/// </summary>
	private static void InitDictionary() {
		if (momentsDict == null) {
			momentsDict = new Dictionary<MomentType, MomentTypeContainer>();
		}
		MomentType tempType;
		for (int i = 0; i < momentTypeList.Count; i++) {
			tempType = momentTypeList[i];
			if (momentsDict.ContainsKey(tempType) && momentsDict[tempType] != null) {
				momentsDict[tempType].Reset();
			}
			else {
				momentsDict[tempType] = new MomentTypeContainer();
			}
		}
	}

	public void LateUpdate() {
		HandleDefaultMoment();
		HandleMomentViewing();
	}

	private void HandleDefaultMoment() {
		// Default shots stop once the slideshow is showing.
		if (deathSummaryActive) {
			return;
		}
		if (!momentStopwatch.IsRunning) {
			momentStopwatch.IsRunning = true;
			foreach (Player p in GameController.activePlayers) {
				if (p.fsm.currentStateName != "Paused") {
					ScreenShotPlayer(p);
				}
			}
		}
	}

	/// <summary>
	/// A type with no moments leaves its slot null; Shuffle then randomises the order in which
	/// slots are shown.
	/// </summary>
	private static void CreateMomentsAlbum() {
		for (int i = 0; i < momentsTypeCount; i++) {
			momentsAlbum[i] = momentsDict[momentTypeList[i]].GetMoment();
		}
		momentsAlbum.Shuffle();
	}

	public static void ScreenShotPlayer(Player p, MomentType mType = MomentType.Default) {
		if (p == null || p.cameraLockTransform == null) {
			return;
		}
		// Aims 1.5 units ahead of the player's camera lock point, in the direction the player
		// faces.
		ScreenShot(p.cameraLockTransform.position + (Vector3)Entity.GetFacingDirectionVector(p.facingDirection) * 1.5f, mType);
	}

	public static void ScreenShot(Vector3 position, MomentType mType = MomentType.Default) {
		// Death shots bypass the cooldown, but they still restart it.
		if (mType != MomentType.Death && sscdStopwatch.IsRunning) {
			return;
		}
		sscdStopwatch.IsRunning = true;
		// Example: a 1920x1080 screen with a full camera rect gives 1920x1080; a single player
		// then gets a 960x540 moment (0.5 scale), while coop gets 1440x810 (0.75 scale).
		int screenShotWidth = (int)((float)Screen.width * Camera.main.rect.width);
		int screenShotHeight = (int)((float)Screen.height * Camera.main.rect.height);
		int momentWidth = screenShotWidth;
		int momentHeight = screenShotHeight;
		originalCameraPos = Camera.main.transform.position;
		if (GameController.coopOn) {
			momentWidth = Mathf.FloorToInt(momentWidth * .75f);
			momentHeight = Mathf.FloorToInt(momentHeight * .75f);
		}
		else {
			momentWidth = Mathf.FloorToInt(momentWidth * .5f);
			momentHeight = Mathf.FloorToInt(momentHeight * .5f);
		}
		newCameraPos = position;
		// Keeps the camera's own depth so that only x and y move to the target.
		newCameraPos.z = originalCameraPos.z;
		Camera.main.transform.position = newCameraPos;
		// Half the moment size, such as 480x270 for 960x540, so the capture rectangle is centred
		// on the target's screen point.
		Vector3 tempOffset = new Vector3(Mathf.FloorToInt(momentWidth * .5f), Mathf.FloorToInt(momentHeight * .5f), 0f);
		Vector3 tempMomentPosition = Camera.main.WorldToScreenPoint(position) - tempOffset;
		Rect tempMomentBounds = new Rect(tempMomentPosition.x, tempMomentPosition.y, momentWidth, momentHeight);
		// Reallocates the render texture only when the screen or camera-rect size has changed.
		if (rendTex == null || rendTex.width != screenShotWidth || rendTex.height != screenShotHeight) {
			rendTex = new RenderTexture(screenShotWidth, screenShotHeight, 24);
			rendTex.filterMode = FilterMode.Point;
		}
		Camera.main.targetTexture = rendTex;
		RenderTexture.active = rendTex;
		// Filters are switched on only for this one render, and the pixels are read before the
		// target and the active texture are cleared.
		GameController.cameraController.ToggleMomentFilters(true);
		Camera.main.Render();
		momentsDict[mType].TakeMoment(momentWidth, momentHeight, tempMomentBounds);
		GameController.cameraController.ToggleMomentFilters(false);
		Camera.main.targetTexture = null;
		RenderTexture.active = null;
		Camera.main.transform.position = originalCameraPos;
	}

	private void HandleMomentViewing() {
		// Advances only when the summary is active, the transition stopwatch check passes and at
		// least one moment exists. A null slot is skipped without starting a new timer, so the
		// next slot is tried on the next frame; the index wraps from 5 back to 0 with six types.
		if (deathSummaryActive && ChaosStopwatch.Check(momentTransitionStopwatchID) && MomentsExist) {
			if (momentsAlbum[momentsAlbumIndex] != null) {
				momentTransitionStopwatchID = ChaosStopwatch.Begin(momentTransitionDelayTime);
				MomentTransition(momentsAlbumIndex, activeViewer);
				activeViewer = !activeViewer;
			}
			momentsAlbumIndex++;
			momentsAlbumIndex %= momentsTypeCount;
		}
	}

	/// <summary>
	/// A viewer value of true fades viewer 1 in over viewer 0, false does the reverse, and the
	/// caller flips it after every slide.
	/// </summary>
	private void MomentTransition(int index, bool viewer) {
		if (viewer) {
			momentsViewer[1].texture = momentsAlbum[index];
			momentsViewer[1].CrossFadeAlpha(1f, transitionTime, true);
			momentsViewer[0].CrossFadeAlpha(0f, transitionTime, true);
		}
		else {
			momentsViewer[0].texture = momentsAlbum[index];
			momentsViewer[0].CrossFadeAlpha(1f, transitionTime, true);
			momentsViewer[1].CrossFadeAlpha(0f, transitionTime, true);
		}
	}

	/// <summary>
	/// Both viewers start at alpha 0, so the first transition fades in from empty.
	/// </summary>
	public static void Activate() {
		deathSummaryActive = true;
		CreateMomentsAlbum();
		if (MomentsExist) {
			momentsBorder.enabled = true;
			momentsViewer[0].enabled = true;
			momentsViewer[1].enabled = true;
		}
		else {
			momentsBorder.enabled = false;
			momentsViewer[0].enabled = false;
			momentsViewer[1].enabled = false;
		}
		momentsViewer[0].canvasRenderer.SetAlpha(0f);
		momentsViewer[1].canvasRenderer.SetAlpha(0f);
		activeViewer = false;
		momentsAlbumIndex = 0;
	}

	/// <summary>
	/// Clears the album and counters and hides the viewers, so Activate must rebuild everything for
	/// the next summary.
	/// </summary>
	public static void Reset() {
		InitDictionary();
		momentsBorder.enabled = false;
		momentsViewer[0].enabled = false;
		momentsViewer[1].enabled = false;
		momentTransitionStopwatchID = -1;
		deathSummaryActive = false;
		momentsAlbumIndex = 0;
		for (int i = 0; i < momentsTypeCount; i++) {
			momentsAlbum[i] = null;
		}
	}
}
