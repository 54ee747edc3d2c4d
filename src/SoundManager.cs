/*
 * Plays game sound from one persistent object: a fixed pool of AudioSources plays effects looked
 * up by ID, and per-track AudioSources on a child object play music. Awake keeps the first
 * instance, builds the pool and both tables, and hooks scene loads so each load clears the pool
 * and picks music from the scene name. PlayAudioWithDistance wraps PlayAudio, records the claimed
 * slot and marks it busy; Update then rescales each recorded sound by its distance from
 * CameraController.V2Position every frame and frees the slot when the sound ends. Music changes
 * run one crossfade at a time.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class SoundManager : MonoBehaviour {
	/// <summary>
	/// Holds the first instance to run Awake; later copies destroy their own GameObject, and
	/// PlayBGM starts its coroutine on this object, so music needs Awake to have run.
	/// </summary>
	private static SoundManager instance = null;
	public static SoundManager Instance {
		get { return instance; }
	}

	/// <summary>
	/// Returns a new random pitch between 0.9 and 1.1 each time it is read, not a stored value;
	/// PlayIfNotPlaying uses it for each restart by default.
	/// </summary>
	public static float StandardPitchRange {
		get { return Random.Range(0.9f, 1.1f); }
	}

	/// <summary>
	/// One entry of the ID-to-clip table: the loaded clip, its base volume and the mixer group path
	/// that PlayAudio looks up in mixerGroupDict, so that path must be one of the three keys
	/// InitializeMixerGroups adds.
	/// </summary>
	[System.Serializable]
	public class SoundClip {
		public string audioID; // Name of the sound clip
		public string prefabPath; // Full path or prefab with .wav extension
		public string mixerGroupPath; // Full path to mixer group assigned to this clip.
		public float volume; // Range of 0-1
		public AudioClip audioClip;

		// Constructor
		// Clamps given volume to 0-1 by default
		public SoundClip(string id, string prefabPath, float vol, string mixerGroup = gameMixerGroup) {
			// The clip is fetched from ChaosBundle by path at construction; a null result is
			// logged but the entry is still kept in the table.
			this.audioID = id;
			// Clamping means table volumes above 1 are stored as 1, e.g. RoomVictory's 1.25
			// becomes 1.0.
			this.volume = Mathf.Clamp01(vol);
			this.mixerGroupPath = mixerGroup;
			this.audioClip = ChaosBundle.GetSfx(prefabPath);

			if (this.audioClip == null) {
				Debug.Log("Missing sound file: " + id + " - " + prefabPath);
			}
		}
	}

	/// <summary>
	/// Tracks one distance-attenuated sound in the pool slot it occupies, so Update can recompute
	/// its volume from either a fixed location or a moving transform and free the slot when the
	/// sound ends.
	/// </summary>
	public class AudioWithDistVar {
		public string audioID;
		public Vector2 location;
		/// <summary>
		/// When set, Update reads this transform's position each frame instead of location, and a
		/// looping sound is stopped once the transform compares equal to null after being
		/// destroyed.
		/// </summary>
		public Transform sourceTrans = null;
		public AudioSource audioSource;
		public int sourceIndex;
		/// <summary>
		/// A negative value, -1 by default, tells Update to use the clip's table volume instead.
		/// </summary>
		public float overrideVolume;

		public AudioWithDistVar (string ID, Vector2 loc, Transform trans, AudioSource source, int index, float overrideVol = -1f) {
			this.audioID = ID;
			this.location = loc;
			this.sourceTrans = trans;
			this.audioSource = source;
			this.sourceIndex = index;
			this.overrideVolume = overrideVol;
			// Creating an entry marks its pool slot busy, which is what steers GetAudioSource away
			// from the slot; ResetSource or a scene load frees it again.
			availableAudioSources[this.sourceIndex] = false;
		}
	}

	/// <summary>
	/// Scales every table volume once after LoadSoundClipDict; at 1 it leaves them unchanged.
	/// </summary>
	private static float globalClipVolumeModifier = 1f;
	/// <summary>
	/// Pool of AudioSources added in Initialize; audioWithDistVars and availableAudioSources are
	/// parallel arrays indexed by the same slot number.
	/// </summary>
	public static AudioSource[] audioSources;
	/// <summary>
	/// Must not change after Initialize, since the arrays are sized from it once and every loop
	/// over the pool runs to this count.
	/// </summary>
	public static int audioSourceCount = 50;
	/// <summary>
	/// Slot most recently handed out by GetAudioSource; PlayAudioWithDistance reads it right after
	/// PlayAudio to know which slot to record.
	/// </summary>
	public static int currentAudioSourceIndex = 0;
	private static int nextAudioSourceIndex = 0;

	/// <summary>
	/// Keyed by audio ID; filled by LoadSoundClipDict and, for external files, by
	/// LoadExternalSoundFile.
	/// </summary>
	private static Dictionary<string, SoundClip> soundClipDict;
	private static Dictionary<string, float> soundPlayedTime; // Last time the sound was played, used for cooling down replays.
	private const float minTimeForReplay = 0.05f; // 50ms for sounds that try to play within 50ms of another instance of the same sound.
	/// <summary>
	/// IDs listed here are still rejected by PlayAudio, only without the log line.
	/// </summary>
	private static List<string> missingList = new List<string>();

	// MIXERS
	public AudioMixer masterMixer;
	/// <summary>
	/// Maps the three mixer path constants to groups; static and built once, so later instances
	/// reuse it.
	/// </summary>
	private static Dictionary<string, AudioMixerGroup> mixerGroupDict;

	// PAUSE
	public static List<AudioSource> pausedAudioSourceList;
	/// <summary>
	/// Set by TogglePause; while true, PlayIfNotPlaying leaves looping sounds alone.
	/// </summary>
	public static bool isPaused = false;

	// DISTANCE VARIABLES...
	public static AudioWithDistVar[] audioWithDistVars;
	/// <summary>
	/// True means GetAudioSource may pick the slot; only distance sounds mark a slot false, so a
	/// plain PlayAudio sound's slot can be handed to the next request while it still plays.
	/// </summary>
	public static bool[] availableAudioSources;
	/// <summary>
	/// Per-frame scratch reference for Update's loop.
	/// </summary>
	private AudioWithDistVar audioVar;
	/// <summary>
	/// Shared scratch values overwritten by each play, stop and distance call.
	/// </summary>
	private static AudioSource playSource;
	private static AudioSource distanceSource;
	private static AudioClip stopClip;
	private static float distanceVolume;

	// AUDIO
	public static bool muteAudio = false; // True = no sound, false = sound
	private static System.Collections.Generic.Dictionary<string, Vector2> queuedAudioDict = new System.Collections.Generic.Dictionary<string, Vector2>(); // Key - soundName, Value - soundOrigin.

	public void Awake() {
		// A second manager destroys itself before touching any static state, so the first
		// instance's pool and tables stay in use.
		if (instance != null && instance != this) {
			Destroy(this.gameObject);
			return;
		}
		else {
			instance = this;
		}

		// Initialize rebuilds the static pool arrays on this object, so it has to run before any
		// play call or scene-load handler.
		Initialize();

		// Reset all audio sources on scene load.
		UnityEngine.SceneManagement.SceneManager.sceneLoaded -= AutoPlayBGM;
		UnityEngine.SceneManagement.SceneManager.sceneLoaded -= ResetAllAudioSources;
		// Subscribing right after the removals keeps a single registration of each handler even if
		// Awake runs again.
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += AutoPlayBGM;
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += ResetAllAudioSources;
		// Keeps the manager, its pooled sources and the BGM child across scene loads.
		DontDestroyOnLoad(this.gameObject);
	}

	public void Update() {
		// Walks every slot: an entry is freed when its source was destroyed, when a loop's owner
		// transform is gone, or when a one-shot stopped playing; otherwise its volume is
		// recomputed as base volume times distance factor, e.g. table volume 0.25 at 6 units with
		// the 24-unit range gives 0.25 × 0.75 = 0.1875, and in a boss scene the factor is 1.
		for (int i = 0; i < audioSourceCount; i++) {
			audioVar = audioWithDistVars[i];
			if (audioVar == null) {
				continue;
			}

			if (audioVar.audioSource == null) {
				// AudioSource was destroyed by the scene.
				ResetSource(audioVar.sourceIndex, i); 
				continue;
			}

			// Looping sounds never stop by themselves, so their lifetime follows the owner
			// transform rather than isPlaying.
			if (audioVar.audioSource.loop) {
				// Continuous sound - Stop playing if object is destroyed.
				if (audioVar.sourceTrans == null) {
					audioVar.audioSource.Stop();
					ResetSource(audioVar.sourceIndex, i);
					continue;
				}
			}
			else {
				// Single instance sound - Reset check.
				if (!audioVar.audioSource.isPlaying) {
					ResetSource(audioVar.sourceIndex, i);
					continue;
				}
			}

			// Adjust relative sound volume everyframe, respective to distance from listener.
			audioVar.audioSource.volume = 
				((audioVar.overrideVolume >= 0f) ? audioVar.overrideVolume : soundClipDict[audioVar.audioID].volume) // Difference is here, apply prefab volume if no override volume.
				* ((inBossScene) ? 1f : GetPercentageVolume(
					(audioVar.sourceTrans == null) ? audioVar.location : (Vector2)audioVar.sourceTrans.position, standardMaxDistance));
		}
	}

	/// <summary>
	/// Clears our audio with dist vars index specified at parameter. Required when AudioSource becomes null, or audio instance naturally completes.
	/// </summary>
	/// <param name="sourceIndex"></param>
	/// <param name="distIndex"></param>
	private void ResetSource(int sourceIndex, int distIndex) {
		// Frees the slot for GetAudioSource and drops the entry so Update skips it; the
		// AudioSource is not stopped here, which is why Update stops a loop before calling this.
		availableAudioSources[sourceIndex] = true;
		audioWithDistVars[distIndex] = null;
	}

	/// <summary>
	/// Clears references to all audio sources, called from SceneManager, subject to destruction in new scene.
	/// </summary>
	/// <param name="scene"></param>
	/// <param name="loadSceneMode"></param>
	private static bool inBossScene = false;
	/// <summary>
	/// Runs on every scene load: rewinds the slot index, forgets paused sources, stops each pooled
	/// source and marks every slot free. Music is left to AutoPlayBGM. It then stores
	/// NextLevelLoader.InBossScene's result, which makes Update and PlayAudioWithDistance use a
	/// distance factor of 1.
	/// </summary>
	static void ResetAllAudioSources(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode loadSceneMode) {
		currentAudioSourceIndex = 0;
		// Clear paused audio sources.
		pausedAudioSourceList.Clear();

		for (int i = 0; i < audioSourceCount; i++) {
			audioWithDistVars[i] = null;
			availableAudioSources[i] = true;

			if (audioSources[i] != null) {
				audioSources[i].Stop();
			}
		}
		inBossScene = NextLevelLoader.InBossScene(string.Empty);
	}

	/// <summary>
	/// Returns the AudioSource at the provided index of our private dictionary. Increments our audioSourceIndex.
	/// </summary>
	/// <returns></returns>
	public static AudioSource GetAudioSource () {
		// Advances one slot past the last one handed out, wrapping 49 to 0, then scans all slots
		// from there for the first free one; e.g. from 3 with slots 4 and 5 busy it returns 6. If
		// every slot is busy, the advanced slot is returned anyway and the caller takes it over.
		currentAudioSourceIndex++;
		if (currentAudioSourceIndex == audioSourceCount) {
			currentAudioSourceIndex = 0;
		}

		for (int i = 0; i < audioSourceCount; i++) {
			nextAudioSourceIndex = (currentAudioSourceIndex + i) % audioSourceCount;
			if (availableAudioSources[nextAudioSourceIndex]) {
				currentAudioSourceIndex = nextAudioSourceIndex;
				break;
			}
		}

		return audioSources[currentAudioSourceIndex];
	}

	/// <summary>
	/// Plays the specified audio as ALWAYS A TWO DIMENSIONAL SOUND WHICH IS NOT AFFECTED BY DISTANCE! The majority of sounds in the game should NOT use this method - instead, use PlayAudioWithDistance().
	/// </summary>
	/// <param name="audioID">Audio name as defined in SoundManager.</param>
	/// <param name="pitch">Override pitch as a float. Use a range value via Random.Range() to get variance in sounds played. Defaults to original pitch. </param>
	/// <param name="ignoreTimeRestriction">Bypasses TimeScale to ensure it is played.</param>
	/// <param name="overrideVolume">Set to a float greater than 0 to override the built-in volume for the sound specified by audioID.</param>
	/// <returns>AudioSource - null if not found.</returns>
	public static AudioSource PlayAudio (string audioID, float pitch = 1f, bool ignoreTimeRestriction = false, float overrideVolume = -1f, float percentageVolume = -1f) {
		// Muting turns every play into a no-op returning null, including the distance and looping
		// helpers built on this.
		if (muteAudio) {
			return null;
		}

		// Make sure sound exists.
		if (!soundClipDict.ContainsKey(audioID)) {
			// Unknown IDs return null, so callers must handle a null source.
			if (!missingList.Contains(audioID)) {
				Debug.Log("AudioID not found: " + audioID);
			}
			return null;
		}

		// Make sure sound isn't repeating too rapidly.
		if (!ignoreTimeRestriction) {
			if (soundPlayedTime.ContainsKey(audioID)) {
				if ((Time.time - soundPlayedTime[audioID]) < minTimeForReplay) {
					return null;
				}
			}
		}

		// The chosen slot may still be playing a 2D sound, which the Stop below cuts off.
		playSource = GetAudioSource();
		if (playSource == null) {
			return null;
		}

		playSource.Stop();
		// Routes through the clip's mixer group; a mixerGroupPath that is not a key of
		// mixerGroupDict throws here.
		playSource.outputAudioMixerGroup = mixerGroupDict[soundClipDict[audioID].mixerGroupPath];
		playSource.clip = soundClipDict[audioID].audioClip;
		// Exactly -1 means the table volume; percentageVolume then scales it, e.g. 0.25 × a 0.5
		// distance factor = 0.125.
		playSource.volume = (overrideVolume == -1f) ? soundClipDict[audioID].volume : overrideVolume;
		if (percentageVolume != -1f) {
			playSource.volume *= percentageVolume;
		}

		playSource.pitch = pitch;
		playSource.Play();
		// Recorded only after a successful start, so rejected calls do not extend the cooldown.
		soundPlayedTime[audioID] = Time.time; // Reset played time.
		// Cleared after Play so a slot reused from a looping sound plays once;
		// PlayAudioWithDistance may set it back.
		playSource.loop = false;
		return playSource;
	}

	/// <summary>
	/// Needs to be called from an audio that needs to change pitch over its lifetime.
	/// </summary>
	/// <param name="curAudioSrc"></param>
	/// <returns></returns>
	private IEnumerator AdjustPitchWithTimeScale (AudioSource curAudioSrc) {
		float originalPitch = curAudioSrc.pitch;
		while (Time.timeScale < 1f) {
			curAudioSrc.pitch = originalPitch * (Time.timeScale * 1.25f); // Sound is affected slightly less than time, so we have to tweak slightly.
			yield return null;
		}
	}

	/// <summary>
	/// Plays audio that is affected by distance.
	/// </summary>
	/// <param name="audioID">Audio name as defined in SoundManager</param>
	/// <param name="soundOrigin">Position where the audio should be listened.</param>
	/// <param name="originTrans">Transform from which the sound originates from. prioritized over soundOrigin if present.</param>
	/// <param name="maxDistFromListener">If we're this far from the sound origin, the source plays at 0 volume.</param>
	/// <param name="overrideVol">Set to a float greater than 0 to override the built-in volume for the sound specified by audioID.</param>
	/// <returns></returns>
	public static AudioSource PlayAudioWithDistance (string audioID, Vector2? soundOrigin = null, Transform originTrans = null, float maxDistFromListener = standardMaxDistance, float overrideVol = -1f, float overridePitch = 1f, bool ignoreTimeRestriction = false, bool loop = false) {
		// A transform takes precedence over soundOrigin; with neither, nothing plays.
		if (originTrans != null) {
			soundOrigin = (Vector2)originTrans.position;
		}

		if (soundOrigin == null) {
			return null;
		}

		// Sounds at or beyond maxDistFromListener get factor 0 and are dropped here, before any
		// slot is taken.
		distanceVolume = (inBossScene) ? 1f : GetPercentageVolume((Vector2)soundOrigin, maxDistFromListener);
		if (distanceVolume <= 0f) {
			return null;
		}

		// The distance factor goes in as percentageVolume, so the starting volume already matches
		// what Update will compute.
		distanceSource = SoundManager.PlayAudio(audioID, overridePitch, ignoreTimeRestriction, overrideVol, distanceVolume);

		if (distanceSource == null) {
			return null;
		}
		distanceSource.loop = loop;

		// Relies on PlayAudio having just set currentAudioSourceIndex through GetAudioSource, so
		// nothing may claim a slot between these calls; the new entry marks that slot busy and
		// replaces any entry already stored there.
		audioWithDistVars[currentAudioSourceIndex] = new AudioWithDistVar(audioID, (Vector2)soundOrigin, originTrans, distanceSource, currentAudioSourceIndex, overrideVol);
		return distanceSource;
	}

	/// <summary>
	/// Queues a one-time sound of provided audioID at the given sound origin to be played later.
	/// </summary>
	/// <param name="audioID">Determines which sound gets played.</param>
	/// <param name="soundOrigin">Position where the sound origin comes from.</param>
	public static void PlayAudioQueue(string audioID, Vector2 soundOrigin) {
		queuedAudioDict[audioID] = soundOrigin;
	}

	/// <summary>
	/// Continues calling PlayAudioWithDistance while the given audio source is not playing. Reset when the audio dict index destroys.
	/// </summary>
	/// <param name="audioID">Determines which sound gets played.</param>
	/// <param name="givenAudio">The audio source currently playing this sound</param>
	/// <param name="originTrans">Enemy (transform) that this sound always follows.</param>
	/// <returns></returns>
	public static AudioSource PlayIfNotPlaying(string audioID, AudioSource givenAudio, Transform originTrans, bool useStdPitchOverride = true, float overridePitch = -1f, float overrideVolume = -1f) {
		// While paused, or once the owner is gone, the given source is returned untouched so a
		// paused loop is not restarted.
		if (isPaused || originTrans == null)
			return givenAudio;
		
		// Callers pass back the previous return value: a new looping distance sound starts only
		// when that source is missing or stopped, and Update keeps it alive until originTrans is
		// destroyed.
		if (givenAudio == null || !givenAudio.isPlaying) {
			givenAudio = PlayAudioWithDistance(audioID, null, originTrans, 
				overrideVol: overrideVolume, overridePitch: (useStdPitchOverride) ? StandardPitchRange : overridePitch);
			// loop is set after PlayAudioWithDistance registers the entry; Update reads the flag
			// each frame, so the slot is treated as continuous from its next check.
			if (givenAudio != null)
				givenAudio.loop = true;
		}
		return givenAudio;
	}

	/// <summary>
	/// A missing transform counts as full volume rather than silence.
	/// </summary>
	public static float GetPercentageVolume (Transform givenTrans, float maxDist = standardMaxDistance) {
		return (givenTrans == null) ? 1f: 
			GetPercentageVolume((Vector2)givenTrans.position, maxDist);
	}

	// Lowest distance is 100%, returns 0 if at standardMaxDist.
	public static float GetPercentageVolume (Vector2 soundOrigin, float maxDist = standardMaxDistance) {
		// Falls off linearly with distance; e.g. 12 units away with the 24-unit default gives 1 −
		// 12/24 = 0.5, and 30 units clamps to 0. An origin of exactly Vector2.zero returns 1.
		return (soundOrigin == Vector2.zero) ? 1f :
			Mathf.Clamp01(
				1f - (Vector2.Distance(soundOrigin, CameraController.V2Position)
					/ maxDist));
	}

	/// <summary>
	/// Stops all audio sources playing the specified sound - usually shouldn't be used.
	/// </summary>
	/// <param name="audioID"></param>
	public static void StopAudio (string audioID) {
		// Matches sources by clip reference, so every pooled source holding that clip stops
		// whether or not its slot is tracked; an ID missing from the table throws
		// KeyNotFoundException.
		stopClip = soundClipDict[audioID].audioClip;
		for (int i = 0; i < audioSourceCount; i++) {
			if (audioSources[i].clip == stopClip) {
				audioSources[i].Stop();
			}
		}
	}

	/// <summary>
	/// Pauses all audio.
	/// </summary>
	/// <param name="givenStatus"></param>
	public static void TogglePause (bool givenStatus = true) {
		// Only pooled effect sources are paused; music sources live on the BGM object and keep
		// playing.
		isPaused = givenStatus;
		if (givenStatus) {
			for (int i = 0; i < audioSourceCount; i++) {
				// Sources already paused report not playing, so a second pause call does not add
				// them twice.
				if (audioSources[i].isPlaying) {
					audioSources[i].Pause();
					pausedAudioSourceList.Add(audioSources[i]);
				}
			}
		}
		else {
			// Calls Play on exactly the sources recorded at pause time, then forgets them; sources
			// started during the pause are not in the list.
			foreach (AudioSource paused in pausedAudioSourceList) {
				paused.Play();
			}
			pausedAudioSourceList.Clear();
		}
	}

	// BGM
	private static Dictionary<string, AudioSource> bgmDict;
	private static GameObject bgmGameObject;
	/// <summary>
	/// Mixer group paths, used both as keys in mixerGroupDict and as each clip's routing.
	/// </summary>
	private const string gameMixerGroup = "Master/SFX/Game";
	private const string uiMixerGroup = "Master/SFX/UI";
	private const string bgmMixerGroup = "Master/BGM";
	/// <summary>
	/// Clip paths are built as base + folder + ID + extension, e.g.
	/// Assets/Sounds/Allies/Artisan0.wav.
	/// </summary>
	private const string baseResourcePath = "Assets/Sounds/";
	private const string soundFormat = ".wav";
	/// <summary>
	/// Folder prefix read by AddClipToDict; LoadSoundClipDict reassigns it before each group, so
	/// each call's path depends on the last assignment.
	/// </summary>
	private string currentResourcePath = string.Empty;
	/// <summary>
	/// currentBGM is the audible track; nextBGM only matters during a transition.
	/// </summary>
	private static AudioSource currentBGM, nextBGM;
	private static bool nextBGMExists;
	/// <summary>
	/// Full music volume is 0.25 and a fade moves 0.25 per second of game time, so a full crossfade
	/// takes about one second.
	/// </summary>
	private const float baseBGMVol = 0.25f;
	private const float bgmTransitionMultiplier = 0.25f;
	private static float bgmTransitionTimeStep;

	public static void PlayBGM(string givenTrackName) {
		// Needs the singleton to exist; the coroutine runs on it and waits behind any transition
		// in progress.
		instance.StartCoroutine(BGMTransition(givenTrackName));
	}

	public static bool BGMPaused {
		get {
			// A stopped track also reads as paused, as does having no track.
			return currentBGM == null || !currentBGM.isPlaying;
		}
		set {
			// With no track the setter does nothing.
			if (currentBGM == null)
				return;

			if (value) {
				currentBGM.Pause();
				return;
			}
			else {
				currentBGM.UnPause();
				return;
			}
		}
	}

	/// <summary>
	/// Static flag that makes later BGMTransition calls wait their turn.
	/// </summary>
	private static bool bgmTransitionInProgress = false;
	private static IEnumerator BGMTransition(string givenTrackName) {
		if (muteAudio) {
			yield break;
		}

		// Block multiple coroutines
		while (bgmTransitionInProgress) {
			yield return null;
		}
		bgmTransitionInProgress = true;

		// A paused track is unpaused first so the fade-out below runs on a playing track.
		if (BGMPaused) {
			BGMPaused = false;
		}

		// A name with no track, such as the empty name AutoPlayBGM passes in boss scenes, yields
		// null, which fades the current music to silence.
		nextBGM = (bgmDict.ContainsKey(givenTrackName)) ? bgmDict[givenTrackName] : null;
		// Asking for the current track is a no-op; this also covers both being null, so the branch
		// below never starts a null track.
		if (currentBGM == nextBGM) {
			bgmTransitionInProgress = false;
			yield break;
		}

		// With nothing playing, the new track starts at full volume with no fade.
		if (currentBGM == null) {
			currentBGM = nextBGM;
			currentBGM.volume = baseBGMVol;
			currentBGM.Play();
			bgmTransitionInProgress = false;
			yield break;
		}

		nextBGMExists = (nextBGM != null);

		// The incoming track starts silent and rises by the same step the outgoing one falls.
		if (nextBGMExists) {
			nextBGM.volume = 0f;
			nextBGM.Play();
		}

		while (currentBGM.volume > 0f) {
			// Steps use scaled Time.deltaTime, e.g. 0.25 × 1/60 s ≈ 0.0042 per frame at 60 fps, so
			// a 0.25 track drains in about 60 frames; at a time scale of 0 the fade does not
			// advance.
			bgmTransitionTimeStep = (Time.deltaTime * bgmTransitionMultiplier);
			currentBGM.volume -= bgmTransitionTimeStep;
			if (nextBGMExists) {
				nextBGM.volume += bgmTransitionTimeStep;
			}
			yield return null;
		}

		// Volumes are snapped to their end values, since per-frame steps rarely land on them
		// exactly.
		currentBGM.volume = 0f;
		currentBGM.Stop();

		if (nextBGMExists) {
			nextBGM.volume = baseBGMVol;
		}

		// May set currentBGM to null when fading to silence, which the next call treats as nothing
		// playing.
		currentBGM = nextBGM;
		bgmTransitionInProgress = false;
	}

	private void InitializeMixerGroups() {
		// mixerGroupDict is static, so a later instance reuses the groups already found.
		if (mixerGroupDict != null) {
			return; // Already instantiated, don't redo.
		}

		mixerGroupDict = new Dictionary<string, AudioMixerGroup>();
		// Takes the first group matching each path; a path with no match makes the [0] index
		// throw.
		mixerGroupDict[gameMixerGroup] =
			masterMixer.FindMatchingGroups(gameMixerGroup)[0];
		mixerGroupDict[uiMixerGroup] =
			masterMixer.FindMatchingGroups(uiMixerGroup)[0];
		mixerGroupDict[bgmMixerGroup] =
			masterMixer.FindMatchingGroups(bgmMixerGroup)[0];
	}

	private void Initialize() {
		InitializeMixerGroups();
		// Snaps the master mixer to its Default snapshot with zero transition time.
		masterMixer.FindSnapshot("Default").TransitionTo(0f); // Reset master mixer to default values.

		// Pool arrays are sized from audioSourceCount as it stands now, and every slot starts
		// free.
		audioSources = new AudioSource[audioSourceCount];
		audioWithDistVars = new AudioWithDistVar[audioSourceCount];
		availableAudioSources = new bool[audioSourceCount];
		for (int i = 0; i < audioSourceCount; i++) {
			availableAudioSources[i] = true;
		}

		currentAudioSourceIndex = 0;

		soundClipDict = new Dictionary<string, SoundClip>();
		soundPlayedTime = new Dictionary<string, float>();
		for (int i = 0; i < audioSourceCount; i ++) {
			// Each pooled source is a component on the manager's own GameObject, so it survives
			// scene loads with it; the UI group is only a starting routing that PlayAudio replaces
			// per play.
			audioSources[i] = gameObject.AddComponent<AudioSource>();
			audioSources[i].outputAudioMixerGroup = mixerGroupDict[uiMixerGroup];
		}

		// SoundClip has already clamped table volumes to 0–1 before this scale applies.
		LoadSoundClipDict();
		foreach (SoundClip s in soundClipDict.Values) {
			s.volume *= globalClipVolumeModifier;
		}

		// A leftover BGM object from an earlier Initialize is destroyed and replaced.
		if (bgmGameObject != null) {
			Destroy(bgmGameObject);
		}

		bgmGameObject = new GameObject("BGM");
		bgmGameObject.transform.SetParent(transform);
		// LoadBGMDict adds track sources to the new object only while the static bgmDict is still
		// null.
		LoadBGMDict();

		// ResetAllAudioSources and TogglePause use this list, so it must exist before either runs.
		pausedAudioSourceList = new List<AudioSource>();
	}

	private void AddClipToDict (string newName, float newVolume = 0.25f, string newMixerGroup = gameMixerGroup) {
		// A later call with the same name replaces the earlier entry.
		soundClipDict[newName] = new SoundClip(newName, currentResourcePath + newName + soundFormat, newVolume, newMixerGroup);
	}

	private void AddBGMToDict(string newName, int bundleIndex = 0, bool loopTrack = true) {
		// Each track gets its own AudioSource on the BGM object, so a crossfade can run two tracks
		// at once; tracks start at half of baseBGMVol, 0.125, until a transition sets their
		// volume.
		bgmDict[newName] = bgmGameObject.AddComponent<AudioSource>();
		// bundleIndex is passed to ChaosBundle.GetBgm unchanged; the path is Assets/Sounds/BGM/
		// plus the name plus .wav.
		bgmDict[newName].clip = ChaosBundle.GetBgm(baseResourcePath + "BGM/" + newName + soundFormat, bundleIndex);
		bgmDict[newName].volume = baseBGMVol * 0.5f;
		bgmDict[newName].outputAudioMixerGroup = mixerGroupDict[bgmMixerGroup];
		bgmDict[newName].loop = loopTrack;
	}

	private void LoadBGMDict() {
		// bgmDict is static, so tracks are registered only on the first call.
		if (bgmDict != null) {
			return;
		}

		bgmDict = new Dictionary<string, AudioSource>();
		// Keys must match what AutoPlayBGM passes: level names, or Hub for the PvP scene.
		AddBGMToDict("TitleScreen", 0);
		AddBGMToDict("Tutorial", 0);
		AddBGMToDict("PlayerRoom", 0);
		AddBGMToDict("Hub", 0);
		AddBGMToDict("Credits", 0);

		AddBGMToDict("Earth", 1);
		AddBGMToDict("Fire", 1);
		AddBGMToDict("Ice", 1);
		AddBGMToDict("Boss", 1);
		AddBGMToDict("FinalBoss", 1);

		AddBGMToDict("Ending", 1);
	}

	private void LoadSoundClipDict() {
		// Clearing first drops entries from any earlier load, including externally loaded ones,
		// before re-adding.
		soundClipDict.Clear();

		// ALLIES
		currentResourcePath = baseResourcePath + "Allies/";

		// Each group sets currentResourcePath first; every AddClipToDict below uses that folder
		// until the next assignment.
		AddClipToDict("Artisan0", 0.25f, gameMixerGroup);
		AddClipToDict("Artisan1", 0.25f, gameMixerGroup);
		AddClipToDict("Collector0", 0.25f, gameMixerGroup);
		AddClipToDict("Collector1", 0.25f, gameMixerGroup);
		AddClipToDict("CursedMerchant0", 0.25f, gameMixerGroup);
		AddClipToDict("Doctor0", 0.25f, gameMixerGroup);
		AddClipToDict("Doctor1", 0.25f, gameMixerGroup);
		AddClipToDict("Doctor2", 0.25f, gameMixerGroup);
		AddClipToDict("Jeweler0", 0.3f, gameMixerGroup);
		AddClipToDict("OldWizard0", 0.35f, gameMixerGroup);
		AddClipToDict("OldWizard1", 0.35f, gameMixerGroup);
		AddClipToDict("Shuffler0", 0.3f, gameMixerGroup);
		AddClipToDict("Tailor0", 0.25f, gameMixerGroup);
		AddClipToDict("Virtuoso0", 0.25f, gameMixerGroup);

		// BOSSES
		currentResourcePath = baseResourcePath + "Bosses/";

		// Numbered variants become separate IDs, e.g. EarthBossFlex0 through EarthBossFlex3 and
		// EarthBossHurt0 through EarthBossHurt3.
		for (int i = 0; i < 4; i++) {
			AddClipToDict("EarthBossFlex" + i, 0.25f, gameMixerGroup);
			AddClipToDict("EarthBossHurt" + i, 0.25f, gameMixerGroup);
		}
		AddClipToDict("EarthBossGrunt", 0.1f, gameMixerGroup);
		AddClipToDict("EarthBossHmph", 0.18f, gameMixerGroup);
		
		for (int i = 0; i < 4; i++) {
			AddClipToDict("FinalBossHurt" + i, 0.5f, gameMixerGroup);
		}
		AddClipToDict("FireBossHurt0", 0.5f, gameMixerGroup);
		AddClipToDict("FireBossHurt1", 0.5f, gameMixerGroup);
		AddClipToDict("FireBossHurt2", 0.5f, gameMixerGroup);
		AddClipToDict("FireBossFlex0", 0.25f, gameMixerGroup);
		AddClipToDict("FireBossFlex1", 0.25f, gameMixerGroup);
		AddClipToDict("IceBossHurt0", 0.25f, gameMixerGroup);
		AddClipToDict("IceBossHurt1", 0.25f, gameMixerGroup);
		AddClipToDict("IceBossLaugh", 0.25f, gameMixerGroup);
		AddClipToDict("IceBossLaughAlt", 0.18f, gameMixerGroup);

		// CARDS
		currentResourcePath = baseResourcePath + "Cards/";

		AddClipToDict("CardSelect", 0.9f, gameMixerGroup);
		AddClipToDict("CardShuffle", 0.9f, gameMixerGroup);
		AddClipToDict("CardSpawn", 0.18f, gameMixerGroup);

		// ENEMIES
		// Attacks
		currentResourcePath = baseResourcePath + "Enemies/Attacks/";
		AddClipToDict("ArcherArrow", 0.25f, gameMixerGroup);
		AddClipToDict("ArcherAttackRelease", 0.25f, gameMixerGroup);
		AddClipToDict("ArcherAttackWindup", 0.25f, gameMixerGroup);
		AddClipToDict("FireArrowStart", 0.25f, gameMixerGroup);
		AddClipToDict("FrostArcherIceArrow", 0.25f, gameMixerGroup);
		AddClipToDict("FrostArcherIceArrowShower", 0.25f, gameMixerGroup);
		AddClipToDict("GhoulAttack", 0.25f, gameMixerGroup);
		AddClipToDict("KnightAttack", 0.25f, gameMixerGroup);
		AddClipToDict("LancerAttackWindup", 0.3f, gameMixerGroup);
		AddClipToDict("MageFireballForm", 0.25f, gameMixerGroup);
		AddClipToDict("MageFireballRelease", 0.25f, gameMixerGroup);
		AddClipToDict("RogueAttack", 0.25f, gameMixerGroup);
		AddClipToDict("RogueStealth", 0.25f, gameMixerGroup);
		// Blob
		currentResourcePath = baseResourcePath + "Enemies/Blob/";
		AddClipToDict("BlobAttack", 0.25f, gameMixerGroup);
		AddClipToDict("BlobHurt", 0.25f, gameMixerGroup);
		AddClipToDict("BlobDead", 0.25f, gameMixerGroup);
		// Coffin
		currentResourcePath = baseResourcePath + "Enemies/Coffin/";
		AddClipToDict("CoffinJump", 0.25f, gameMixerGroup);
		AddClipToDict("CoffinLand", 0.25f, gameMixerGroup);
		// General
		currentResourcePath = baseResourcePath + "Enemies/General/";
		AddClipToDict("EnemyCast", 0.1f, gameMixerGroup);
		// EnemyDead and EnemyDead0 through EnemyDead6 are distinct IDs with their own volumes.
		AddClipToDict("EnemyDead", 0.5f, gameMixerGroup);
		for (int i = 0; i < 7; i++) {
			AddClipToDict("EnemyDead" + i, 0.25f, gameMixerGroup);
		}
		for (int i = 0; i < 5; i++) {
			AddClipToDict("EnemyHurt" + i, 0.25f, gameMixerGroup);
		}
		// MovingStatue
		currentResourcePath = baseResourcePath + "Enemies/MovingStatue/";
		AddClipToDict("MovingStatueDead", 0.55f, gameMixerGroup);
		AddClipToDict("MovingStatueRoar", 0.35f, gameMixerGroup);
		// Other
		currentResourcePath = baseResourcePath + "Enemies/Other/";
		AddClipToDict("TurretSpawn", 0.25f, gameMixerGroup);
		AddClipToDict("TurretAttack", 0.25f, gameMixerGroup);
		AddClipToDict("TurretDead", 0.25f, gameMixerGroup);
		AddClipToDict("LaserOrbWindup", 0.25f, gameMixerGroup);
		AddClipToDict("LaserOrbShoot", 0.35f, gameMixerGroup);
		AddClipToDict("RushChargeUp", 0.2f, gameMixerGroup);
		AddClipToDict("AirWindup", 0.2f, gameMixerGroup);

		// ENVIRONMENT
		currentResourcePath = baseResourcePath + "Environment/";

		AddClipToDict("BookClose", 0.14f, gameMixerGroup);
		AddClipToDict("CeramicBreak", 0.25f, gameMixerGroup);
		AddClipToDict("DoorClose", 0.3f, gameMixerGroup);
		AddClipToDict("DoorOpen", 0.3f, gameMixerGroup);
		AddClipToDict("ExitPortal", 0.75f, gameMixerGroup);
		AddClipToDict("FloorSpike", 0.3f, gameMixerGroup);
		AddClipToDict("GrassCut", 0.9f, gameMixerGroup);
		for (int i = 0; i < 4; i++) {
			AddClipToDict("PaperFlap" + i, 0.25f, gameMixerGroup);
		}
		AddClipToDict("Portal", 0.18f, gameMixerGroup);
		AddClipToDict("Switch", 0.35f, gameMixerGroup);
		AddClipToDict("WoodBreak", 0.25f, gameMixerGroup);
		AddClipToDict("WoodCreak", 0.3f, gameMixerGroup);

		// FOOTSTEPS
		currentResourcePath = baseResourcePath + "Footsteps/";

		AddClipToDict("HeavyFootstep", 0.32f, gameMixerGroup);
		AddClipToDict("LightFootstep", 0.4f, gameMixerGroup);
		AddClipToDict("MetalFootstep", 0.25f, gameMixerGroup);
		AddClipToDict("PlayerFootstep", 0.125f, gameMixerGroup);
		AddClipToDict("PlayerFootstepAlt", 0.125f, gameMixerGroup);
		AddClipToDict("RunSpeed", 0.25f, gameMixerGroup);

		// GENERIC
		currentResourcePath = baseResourcePath + "Generics/";

		AddClipToDict("BubblePop", 0.25f, gameMixerGroup);
		AddClipToDict("BubblePopAlt", 0.25f, gameMixerGroup);
		AddClipToDict("BuyCursedRelic", 0.25f, gameMixerGroup);
		AddClipToDict("BuyEmpoweredArcana", 0.25f, gameMixerGroup);
		AddClipToDict("ChaosFormFlutter", 0.25f, gameMixerGroup);
		AddClipToDict("ChaosFormLong", 0.35f, gameMixerGroup);
		AddClipToDict("ChaosFormShort", 0.25f, gameMixerGroup);
		AddClipToDict("CrowdCheer", 0.1f, gameMixerGroup);
		AddClipToDict("CrowdMurmur", 0.025f, gameMixerGroup);
		AddClipToDict("DropItem", 0.25f, gameMixerGroup);
		AddClipToDict("DropSpell", 0.25f, gameMixerGroup);
		AddClipToDict("EarthExplosion", 0.25f, gameMixerGroup);
		AddClipToDict("EarthExplosionShort", 0.25f, gameMixerGroup);
		AddClipToDict("EarthLoop", 0.25f, gameMixerGroup);
		AddClipToDict("Fall", 0.25f, gameMixerGroup);
		AddClipToDict("FireChargeup", 0.25f, gameMixerGroup);
		AddClipToDict("FireSpinLoop", 0.25f, gameMixerGroup);
		AddClipToDict("IceBreak", 0.25f, gameMixerGroup);
		AddClipToDict("IceExplode", 0.25f, gameMixerGroup);
		AddClipToDict("IceForm", 0.25f, gameMixerGroup);
		AddClipToDict("IceForm2", 0.25f, gameMixerGroup);
		AddClipToDict("IceFormQuick", 0.25f, gameMixerGroup);
		AddClipToDict("IceSolidify", 0.35f, gameMixerGroup);
		AddClipToDict("MetalBreak", 0.35f, gameMixerGroup);
		AddClipToDict("PopClear", 1f, gameMixerGroup);
		AddClipToDict("Resurrect", 0.5f, gameMixerGroup);
		AddClipToDict("RockExplode", 0.25f, gameMixerGroup);
		AddClipToDict("RockForm", 0.25f, gameMixerGroup);
		AddClipToDict("RockFormShort", 0.25f, gameMixerGroup);
		AddClipToDict("SlowEffect", 0.125f, gameMixerGroup);
		AddClipToDict("StandardChargeup", 0.25f, gameMixerGroup);
		AddClipToDict("StandardHeavySwing", 0.25f, gameMixerGroup);
		AddClipToDict("StandardJump", 0.25f, gameMixerGroup);
		AddClipToDict("StandardSlam", 0.25f, gameMixerGroup);
		AddClipToDict("StandardSpin", 0.25f, gameMixerGroup);
		AddClipToDict("StandardSpinSingle", 0.25f, gameMixerGroup);
		AddClipToDict("StandardThrow", 0.25f, gameMixerGroup);
		AddClipToDict("StaticCrackle", 0.25f, gameMixerGroup);
		AddClipToDict("Stretch", 0.35f, gameMixerGroup);
		AddClipToDict("StunEffect", 0.25f, gameMixerGroup);
		AddClipToDict("StunRecover", 0.25f, gameMixerGroup);
		AddClipToDict("Teleport", 0.125f, gameMixerGroup);
		AddClipToDict("WaterExplode", 0.25f, gameMixerGroup);
		AddClipToDict("WaterLoop", 0.25f, gameMixerGroup);
		AddClipToDict("Woosh", 0.9f, gameMixerGroup);

		// IMPACTS
		currentResourcePath = baseResourcePath + "Impacts/";

		AddClipToDict("ImpactAir", 0.22f, gameMixerGroup);
		AddClipToDict("ImpactChaos", 0.25f, gameMixerGroup);
		AddClipToDict("ImpactEarth", 0.25f, gameMixerGroup);
		AddClipToDict("ImpactEarthAlt", 0.25f, gameMixerGroup);
		AddClipToDict("ImpactEvade", 0.25f, gameMixerGroup);
		AddClipToDict("ImpactFire", 0.25f, gameMixerGroup);
		AddClipToDict("ImpactGuard", 0.25f, gameMixerGroup);
		AddClipToDict("ImpactIce", 0.25f, gameMixerGroup);
		AddClipToDict("ImpactLightning", 0.25f, gameMixerGroup);
		AddClipToDict("ImpactNegate", 0.25f, gameMixerGroup);
		AddClipToDict("ImpactPhysicalHeavy", 0.25f, gameMixerGroup);
		AddClipToDict("ImpactPhysicalLight", 0.25f, gameMixerGroup);
		AddClipToDict("ImpactPoison", 0.25f, gameMixerGroup);
		AddClipToDict("ImpactReflect", 1f, gameMixerGroup);
		AddClipToDict("ImpactShield", 0.25f, gameMixerGroup);
		AddClipToDict("ImpactWater", 0.25f, gameMixerGroup);

		// ITEMS
		currentResourcePath = baseResourcePath + "Items/";

		AddClipToDict("Coin", 0.12f, gameMixerGroup);
		AddClipToDict("CoinDebt", 0.12f, gameMixerGroup);
		AddClipToDict("Gem", 0.12f, gameMixerGroup);
		AddClipToDict("GemSpawn", 0.25f, gameMixerGroup);
		AddClipToDict("GoldSpawn", 0.35f, gameMixerGroup);
		AddClipToDict("Heal", 0.15f, gameMixerGroup);
		AddClipToDict("HealSpawn", 0.35f, gameMixerGroup);
		AddClipToDict("Powerup", 0.1f, gameMixerGroup);
		AddClipToDict("TreasureFare", 0.15f, gameMixerGroup);

		// OTHER
		currentResourcePath = baseResourcePath + "Other/";

		AddClipToDict("Broom", 0.2f, gameMixerGroup);
		AddClipToDict("BroomAlt", 0.2f, gameMixerGroup);
		AddClipToDict("ChaosLightningCrackle", 0.5f, gameMixerGroup);
		AddClipToDict("Chime", 0.25f, gameMixerGroup);
		AddClipToDict("ColdWind", 0.25f, gameMixerGroup);
		AddClipToDict("CrestSpinUp", 0.5f, gameMixerGroup);
		AddClipToDict("DisplayGlassShatter", 0.6f, gameMixerGroup);
		AddClipToDict("Drill", 0.4f, gameMixerGroup);
		AddClipToDict("EarthChargeUp", 0.2f, gameMixerGroup);
		AddClipToDict("EarthCrumble", 0.22f, gameMixerGroup);
		AddClipToDict("EarthRumble", 0.22f, gameMixerGroup);
		AddClipToDict("EnemyFireballImpact", 0.2f, gameMixerGroup);
		AddClipToDict("Explosion2", 0.15f, gameMixerGroup);
		AddClipToDict("ExplosionPop", 0.15f, gameMixerGroup);
		AddClipToDict("ExplosionShort", 0.15f, gameMixerGroup);
		AddClipToDict("FallRecover", 0.25f, gameMixerGroup);
		AddClipToDict("Fizzle", 0.15f, gameMixerGroup);
		AddClipToDict("FlameLight", 0.1f, gameMixerGroup);
		AddClipToDict("FloorVictory", 0.6f, gameMixerGroup);
		AddClipToDict("Frozen", 0.2f, gameMixerGroup);
		AddClipToDict("GasEscape", 0.03f, gameMixerGroup);
		AddClipToDict("PartyHorn", 0.3f, gameMixerGroup);
		AddClipToDict("PoisonEffect", 0.25f, gameMixerGroup);
		AddClipToDict("PortalShine", 0.4f, gameMixerGroup);
		AddClipToDict("PopSnap", 0.2f, gameMixerGroup);
		AddClipToDict("ReflectShieldBreak", 0.5f, gameMixerGroup);
		AddClipToDict("ReflectShieldComplete", 0.5f, gameMixerGroup);
		AddClipToDict("ReflectShieldForm", 0.5f, gameMixerGroup);
		AddClipToDict("RockPunchImpact", 0.12f, gameMixerGroup);
		AddClipToDict("RoomLock", 0.5f, gameMixerGroup);
		// Values above 1, such as 1.25 here, are clamped to 1 by SoundClip.
		AddClipToDict("RoomVictory", 1.25f, gameMixerGroup);
		AddClipToDict("RoomVictoryUnlock", 0.5f, gameMixerGroup);
		AddClipToDict("Rumble", 0.35f, gameMixerGroup);
		AddClipToDict("Shatter", 0.15f, gameMixerGroup);
		AddClipToDict("SlashIntro", 0.3f, gameMixerGroup);
		AddClipToDict("Spin", 0.4f, gameMixerGroup);
		AddClipToDict("StageVictory", 0.4f, gameMixerGroup);
		AddClipToDict("StandardChestOpen", 0.25f, gameMixerGroup);
		AddClipToDict("StandardChestSpawn", 0.25f, gameMixerGroup);
		AddClipToDict("SwordDraw", 0.3f, gameMixerGroup);
		AddClipToDict("Thud", 0.25f, gameMixerGroup);
		AddClipToDict("WhipSwing", 0.3f, gameMixerGroup);
		AddClipToDict("WindHowl", 0.12f, gameMixerGroup);
		AddClipToDict("WindHowlShort", 0.15f, gameMixerGroup);

		// PLAYER
		currentResourcePath = baseResourcePath + "Player/";

		AddClipToDict("PlayerDead", 0.35f, gameMixerGroup);
		AddClipToDict("PlayerOverdrive", 0.25f, gameMixerGroup);
		AddClipToDict("PlayerOverdriveActivate", 0.25f, gameMixerGroup);
		AddClipToDict("PlayerOverdriveExpire", 0.25f, gameMixerGroup);

		// SPELLS
		currentResourcePath = baseResourcePath + "Spells/";

		AddClipToDict("AquaBeamLoop", 0.25f, gameMixerGroup);
		AddClipToDict("AquaBeamStart", 0.25f, gameMixerGroup);
		AddClipToDict("AquaPrisonImpact", 0.25f, gameMixerGroup);
		AddClipToDict("AquaPrisonLoop", 0.25f, gameMixerGroup);
		AddClipToDict("AquaVortex", 0.35f, gameMixerGroup);
		AddClipToDict("BallLightningEnd", 0.25f, gameMixerGroup);
		AddClipToDict("BallLightningLoop", 0.15f, gameMixerGroup);
		AddClipToDict("BlazingBlitzEnd", 0.375f, gameMixerGroup);
		AddClipToDict("Blizzard", 0.25f, gameMixerGroup);
		AddClipToDict("BlizzardLoop", 0.25f, gameMixerGroup);
		AddClipToDict("BlizzardShort", 0.25f, gameMixerGroup);
		AddClipToDict("BoltClaymore", 0.25f, gameMixerGroup);
		AddClipToDict("BoltRailBasic", 0.2f, gameMixerGroup);
		AddClipToDict("BoulderShield", 0.25f, gameMixerGroup);
		AddClipToDict("ChaosBall", 0.25f, gameMixerGroup);
		AddClipToDict("ChaosBarrier", 0.35f, gameMixerGroup);
		AddClipToDict("ChaosBeamLoop", 0.25f, gameMixerGroup);
		AddClipToDict("ChaosBeamStart", 0.35f, gameMixerGroup);
		AddClipToDict("ChaosPillar", 0.35f, gameMixerGroup);
		AddClipToDict("ChaosStormEnd", 0.35f, gameMixerGroup);
		AddClipToDict("ChaosStormLoop", 0.35f, gameMixerGroup);
		AddClipToDict("ChaosStormStart", 0.35f, gameMixerGroup);
		AddClipToDict("Charm", 0.25f, gameMixerGroup);
		AddClipToDict("ChessPiece", 0.25f, gameMixerGroup);
		AddClipToDict("ChurningEarth", 0.25f, gameMixerGroup);
		AddClipToDict("CombustionWave", 0.25f, gameMixerGroup);
		AddClipToDict("CombustionWaveEnd", 0.35f, gameMixerGroup);
		AddClipToDict("DelugeBomb", 0.35f, gameMixerGroup);
		AddClipToDict("DragonStomp", 0.25f, gameMixerGroup);
		AddClipToDict("EarthDust", 0.35f, gameMixerGroup);
		AddClipToDict("EarthPebble", 0.4f, gameMixerGroup);
		AddClipToDict("ElectricField", 0.25f, gameMixerGroup);
		AddClipToDict("FireArcEnd", 0.25f, gameMixerGroup);
		AddClipToDict("FireArcStart", 0.25f, gameMixerGroup);
		AddClipToDict("FireballCast", 0.25f, gameMixerGroup);
		AddClipToDict("FireBlast", 0.25f, gameMixerGroup);
		AddClipToDict("FireBlastODEnd", 0.25f, gameMixerGroup);
		AddClipToDict("FireBlastODLoop", 0.25f, gameMixerGroup);
		AddClipToDict("FireBlastODStart", 0.25f, gameMixerGroup);
		AddClipToDict("FireWallLoop", 0.125f, gameMixerGroup);
		AddClipToDict("FireWallStart", 0.2f, gameMixerGroup);
		AddClipToDict("FlameStrikeBasic", 0.25f, gameMixerGroup);
		AddClipToDict("FrostBlast", 0.25f, gameMixerGroup);
		AddClipToDict("GaleBoomerang", 0.25f, gameMixerGroup);
		AddClipToDict("GroundSlam", 0.35f, gameMixerGroup);
		AddClipToDict("HomingMissile", 0.25f, gameMixerGroup);
		AddClipToDict("IceBlast", 0.12f, gameMixerGroup);
		AddClipToDict("IceDaggerBasic", 0.25f, gameMixerGroup);
		AddClipToDict("IceDash", 0.25f, gameMixerGroup);
		AddClipToDict("IceField", 0.3f, gameMixerGroup);
		AddClipToDict("IceSeeker", 0.125f, gameMixerGroup);
		AddClipToDict("IceShake", 0.18f, gameMixerGroup);
		AddClipToDict("IceShakeLong", 0.18f, gameMixerGroup);
		AddClipToDict("IceSwordSwing", 0.25f, gameMixerGroup);
		AddClipToDict("IceTrapArm", 0.25f, gameMixerGroup);
		AddClipToDict("IgnitionOrbForm", 0.25f, gameMixerGroup);
		AddClipToDict("IgnitionOrbLoop", 0.25f, gameMixerGroup);
		AddClipToDict("IonSpike", 0.25f, gameMixerGroup);
		AddClipToDict("LightningBurst", 0.25f, gameMixerGroup);
		AddClipToDict("LightningPinball", 0.2f, gameMixerGroup);
		AddClipToDict("LightningStrike", 0.18f, gameMixerGroup);
		AddClipToDict("MeteorExplosion", 0.25f, gameMixerGroup);
		AddClipToDict("MeteorLoop", 0.25f, gameMixerGroup);
		AddClipToDict("MortalCoil", 0.25f, gameMixerGroup);
		AddClipToDict("RockThrowBasic", 0.25f, gameMixerGroup);
		AddClipToDict("RockThrowShort", 0.25f, gameMixerGroup);
		AddClipToDict("ShatterStone", 0.35f, gameMixerGroup);
		AddClipToDict("Shockwave", 0.2f, gameMixerGroup);
		AddClipToDict("StandardDash", 0.25f, gameMixerGroup);
		AddClipToDict("SummonRock", 0.25f, gameMixerGroup);
		AddClipToDict("SummonShark", 0.35f, gameMixerGroup);
		AddClipToDict("SummonSharkExplosion", 0.25f, gameMixerGroup);
		AddClipToDict("SummonSnowman", 0.25f, gameMixerGroup);
		AddClipToDict("SwordStorm", 0.0625f, gameMixerGroup);
		AddClipToDict("TeleStrike", 0.25f, gameMixerGroup);
		AddClipToDict("ThrowBoulder", 0.25f, gameMixerGroup);
		AddClipToDict("ThunderClap", 0.45f, gameMixerGroup);
		AddClipToDict("TornadoEnd", 0.35f, gameMixerGroup);
		AddClipToDict("TornadoLoop", 0.25f, gameMixerGroup);
		AddClipToDict("TornadoStart", 0.25f, gameMixerGroup);
		AddClipToDict("VacuumExplosion", 0.6f, gameMixerGroup);
		AddClipToDict("VacuumExplosionForm", 0.6f, gameMixerGroup);
		AddClipToDict("VacuumShot", 0.3f, gameMixerGroup);
		AddClipToDict("VineWaveEnd", 0.25f, gameMixerGroup);
		AddClipToDict("VineWaveLoop", 0.25f, gameMixerGroup);
		AddClipToDict("VineWhip", 0.25f, gameMixerGroup);
		AddClipToDict("WaterArcBasic", 0.25f, gameMixerGroup);
		AddClipToDict("WindArrowEnd", 0.25f, gameMixerGroup);
		AddClipToDict("WindArrowStart", 0.25f, gameMixerGroup);
		AddClipToDict("WindCircle", 0.18f, gameMixerGroup);
		AddClipToDict("WindSlashBasic", 0.25f, gameMixerGroup);

		// UI
		currentResourcePath = baseResourcePath + "UI/";

		// UI clips route to the UI mixer group; every group above uses the game group.
		AddClipToDict("Dialog", 0.5f, uiMixerGroup);
		AddClipToDict("Equip", 0.12f, uiMixerGroup);
		AddClipToDict("HealthLow", 0.25f, uiMixerGroup);
		AddClipToDict("ItemActivate", 0.4f, uiMixerGroup);
		AddClipToDict("ItemDeactivate", 0.4f, uiMixerGroup);
		AddClipToDict("ItemReady", 0.4f, uiMixerGroup);
		AddClipToDict("LightBeamWindup", 0.6f, uiMixerGroup);
		AddClipToDict("LightFillScreen", 0.6f, uiMixerGroup);
		AddClipToDict("MenuBuy", 0.18f, uiMixerGroup);
		AddClipToDict("MenuClose", 0.25f, uiMixerGroup);
		AddClipToDict("MenuError", 0.25f, uiMixerGroup);
		AddClipToDict("MenuMove", 0.15f, uiMixerGroup);
		AddClipToDict("MenuOpen", 0.25f, uiMixerGroup);
		AddClipToDict("MetalBell", 0.1f, uiMixerGroup);
		AddClipToDict("RelicChestOpen", 1.25f, uiMixerGroup);
		AddClipToDict("RelicChestOpenFull", 1.25f, uiMixerGroup);
		AddClipToDict("UnlockNotifierIntro", 0.55f, uiMixerGroup);
		AddClipToDict("UnlockNotifierOutro", 0.6f, uiMixerGroup);
		AddClipToDict("WoodPickUp", 1.25f, uiMixerGroup);
		AddClipToDict("Correct", 0.5f, uiMixerGroup);
	}

	// Rough setup of external loading...

	private List<string> externalSFXList = new List<string>();

	/// <summary>
	/// Starts a sequential load of each name in externalSFXList from the Sounds folder under
	/// Application.dataPath.
	/// </summary>
	public void LoadFromExternalFolder() {
		StartCoroutine(LoadAllExternalSoundFiles());
	}

	private void LoadExternal(string givenName) {
		StartCoroutine(LoadExternalSoundFile(givenName));
	}

	private IEnumerator LoadAllExternalSoundFiles() {
		// Switches currentResourcePath to a file URL, so AddClipToDict calls made afterwards build
		// paths under it too.
		currentResourcePath = "file://" + Application.dataPath + "/Sounds/";

		Debug.LogError("STARTING: Current sound directory: " + currentResourcePath);
		int externalCount = externalSFXList.Count;
		int counter = 0;
		while (counter < externalCount) {
			// Waiting on each file coroutine before starting the next keeps the shared
			// externalClip field in use by one load at a time.
			yield return StartCoroutine(LoadExternalSoundFile(externalSFXList[counter]));
			counter++;
			yield return null;
		}

		// Then waits until no clip is still decoding.
		while (externalClipLoadCount > 0) {
			yield return null;
		}
		yield return null;

		Debug.LogError("FINISHED loading sound files");
	}

	private int externalClipLoadCount = 0;
	private AudioClip externalClip;
	private IEnumerator LoadExternalSoundFile(string givenName) {
		// WWW fetches the file URL; a request error ends this load with nothing added.
		WWW loader = new WWW(currentResourcePath + givenName + soundFormat);
		yield return loader;

		if (loader.error != null) {
			loader.Dispose();
			yield break;
		}

		// Builds a 2D, non-streamed WAV clip, asks it to load its data and names it after the ID.
		externalClip = loader.GetAudioClip(false, false, AudioType.WAV);
		externalClip.LoadAudioData();
		externalClip.name = givenName;

		if (externalClip == null || externalClip.loadState.Equals(AudioDataLoadState.Failed)) {
			loader.Dispose();
			yield break;
		}

		// The counter stays raised only while this clip decodes, letting LoadAllExternalSoundFiles
		// wait for it.
		externalClipLoadCount++;
		while (externalClip.loadState == AudioDataLoadState.Loading) {
			yield return null;
		}

		externalClipLoadCount--;
		// A clip that ends up unloaded is skipped.
		if (externalClip.loadState == AudioDataLoadState.Unloaded) {
			loader.Dispose();
			yield break;
		}
		
		// AddClipToDict creates the entry with the default 0.25 volume and game group, then the
		// downloaded clip replaces whatever ChaosBundle returned for that path.
		AddClipToDict(givenName);
		soundClipDict[givenName].audioClip = externalClip;

		loader.Dispose();
	}

	// ************ STANDARD METHODS ************

	private const float standardMaxDistance = 24f; // In unity units.

	public void AutoPlayBGM(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode loadSceneMode) {
		string sceneName = scene.name;
		// Boss scenes pass a name no track has, fading music out; PvP reuses the Hub track; any
		// other scene plays the track keyed by the loaded level's name, and a level with no such
		// track also fades to silence.
		if (sceneName.Contains("Boss")) {
			PlayBGM(string.Empty);
		}
		else if (sceneName == "PvP") {
			PlayBGM("Hub");
		} 
		else {
			PlayBGM(Application.loadedLevelName);
		}
	}

	void OnDestroy() {
		// Only the registered instance unhooks the scene handlers; a destroyed duplicate returned
		// from Awake before subscribing.
		if (instance != this) {
			return;
		}
		UnityEngine.SceneManagement.SceneManager.sceneLoaded -= this.AutoPlayBGM;
		UnityEngine.SceneManagement.SceneManager.sceneLoaded -= ResetAllAudioSources;
	}

	public static void PlayMenuAudio(bool open) {
		if (open) {
			// Menu sounds pass true to bypass the 0.05 s replay cooldown, so rapid menu input is
			// not dropped by it.
			PlayAudio("MenuOpen", 1f, true);
		}
		else {
			PlayAudio("MenuClose", 1f, true);
		}
	}

	public static void PlayConfirmAudio() {
		PlayAudio("Equip", 1f, true);
	}

	public static void PlayErrorAudio() {
		PlayAudio("MenuError", 1f, true);
	}

	public static void PlayCancelAudio() {
	}
}
