/*
 * Runs a scripted ending sequence once a player's floor contact enters this object's trigger.
 * Awake looks up the boss objects by scene path and hides all of them except the final boss. The
 * trigger gathers the other players onto the one who entered, and SpawnBosses then pauses
 * everyone, steers the camera and staggers the three boss reveal coroutines. It then works through
 * a chain of dialogs and unlocks, and finally restores the camera and unpauses. Update loops a
 * crowd clip through two static fields shared by every instance.
 */
using UnityEngine;
using System.Collections;
using Chaos;
using Chaos.AnimatorExtensions;

public class EndingRoomEventHandler : MonoBehaviour
{
	/// <summary>
	/// When overrideCameraLocks is set, SpawnBosses restores the camera using the negation of the
	/// two value flags below instead of the camera's own lock state.
	/// </summary>
	public bool overrideCameraLocks;
	public bool overrideVertLockValue;
	public bool overrideHoriLockValue;

    protected Collider2D triggerCollider;
	public Vector3 bossCameraOffset;
	/// <summary>
	/// Left at Vector3.zero, this means the camera returns to wherever it stood when the sequence
	/// started.
	/// </summary>
	public Vector3 cameraLockPosition = Vector3.zero;
	private BossNpc finalBoss;
	private GameObject finalBossObj;
	private BossNpc fireBoss;
	private GameObject fireBossObj;
	private BossNpc earthBoss;
	private GameObject earthBossObj;
	private BossNpc iceBoss;
	private GameObject iceBossObj;
	private Animator iceWheelAnim;
	private BossNpc[] bosses;
	public Transform playerWinItemTrans;
	public Animator playerWinItemAnim;
	public Transform playerWinItemSpriteTrans;

	public static bool playCrowdAudio;
	public static AudioSource crowdAudio;

    private void Awake()
    {
        triggerCollider = GetComponent<BoxCollider2D>();
		// GameObject.Find returns only active objects, so every boss must be active in the scene
		// at load; the bosses are hidden only after all lookups are done.
		finalBossObj = GameObject.Find("EndingStage/BossNpcs/FinalBoss");
		finalBoss = finalBossObj.GetComponent<BossNpc>();
		earthBossObj = GameObject.Find("EndingStage/BossNpcs/EarthBoss");
		earthBoss = earthBossObj.GetComponent<BossNpc>();
		iceBossObj = GameObject.Find("EndingStage/BossNpcs/IceBoss");
		iceBoss = iceBossObj.GetComponent<BossNpc>();
		iceWheelAnim = iceBossObj.transform.Find("IceWheel").GetComponent<Animator>();
		fireBossObj = GameObject.Find("EndingStage/BossNpcs/FireBoss");
		fireBoss = fireBossObj.GetComponent<BossNpc>();
		// GetComponentsInChildren without its include-inactive flag skips inactive objects, which
		// is another reason this runs before any boss is hidden.
		bosses = GameObject.Find("EndingStage").GetComponentsInChildren<BossNpc>();
		for(int i = 0; i < bosses.Length; i++)
		{
			if(bosses[i].gameObject != finalBossObj)
			{
				bosses[i].gameObject.SetActive(false);
			}
		}
    }

	private void Start()
	{
		playCrowdAudio = true;
	}

	public void Update()
	{
		if(playCrowdAudio)
		{
			// A new clip starts whenever none exists or the previous one has finished, so the
			// cheer repeats back to back.
			if(crowdAudio == null || !crowdAudio.isPlaying)
			{
				string clip = "CrowdCheer";
				float lowVolume = .02f;
				float highVolume = .125f;
				// Volume is fixed when each clip starts. The height of this object above the
				// camera is multiplied by .125, clamped to 0–1, and used to blend .02 to .125.
				// Four units above gives 0.5 and a volume of .0725; at or below the camera it is
				// .02.
				crowdAudio = SoundManager.PlayAudio(clip, 
					1f, 
					false, 
					Mathf.Lerp(lowVolume, highVolume, Mathf.Clamp01((transform.position.y - GameController.cameraController.transform.position.y) * .125f)),
					-1f);
			}
		}
		else if(crowdAudio != null)
		{
			// Once playCrowdAudio is cleared, the next Update stops the source and drops the
			// reference, so a later restart creates a fresh one.
			crowdAudio.Stop();
			crowdAudio = null;
		}
	}

	private void OnTriggerEnter2D(Collider2D col)
    {
        if(col.gameObject.tag == "Player")
        {
            // Only these named contact children count; the Player component lives on their parent,
            // which is read next.
            if(col.gameObject.name == "AllyFloorContact" ||
                col.gameObject.name == "IgnoreFloorContact")
            {
				// Disabling the trigger first keeps the sequence from starting twice.
				triggerCollider.enabled = false;
				int playerID = col.transform.parent.gameObject.GetComponent<Player>().playerID;
				foreach(Player p in GameController.activePlayers)
				{
					if(p.playerID != playerID)
					{
						// If the first teleport attempt reports failure, it is retried once with
						// the last argument false.
						if(!p.TeleportToPartner(playerID, true, true))
						{
							p.TeleportToPartner(playerID, true, false);
						}
					}
				}
				StartCoroutine(SpawnBosses()); 
			}
		}		
    }

	private IEnumerator SpawnFireBoss()
	{
		FireBoss.PlaySpawnEffects(fireBossObj.transform.position);
		yield return Globals.waitForQuarter;
		fireBossObj.SetActive(true);
	}

	private IEnumerator SpawnEarthBoss()
	{
		int tempRefInt = 0;
		EarthBoss.SpawnIntroPillars(earthBossObj.transform.position, null, ref tempRefInt, .5f);
		earthBossObj.SetActive(true);
		// The earth boss is switched to Hidden right after activation and held for
		// Globals.waitForOne before Intro starts.
		earthBoss.anim.Play("Hidden", -1, 0);
		yield return Globals.waitForOne;
		earthBoss.anim.Play("Intro", -1, 0);
		yield return null;
	}

	private IEnumerator SpawnIceBoss()
	{
		iceBossObj.SetActive(true);
		iceBoss.anim.Play("Intro", -1, 0);
		// Waiting a frame lets the Play call take effect before AnimPlayed is polled. The wheel's
		// Fold is then set to its end at normalized time 1.
		yield return null;
		while(!iceBoss.anim.AnimPlayed())
		{
			yield return null;
		}
		iceWheelAnim.Play("Fold", -1, 1f);
		yield return null;
	}

	public IEnumerator SpawnBosses()
	{	
		CameraController camCon = GameController.cameraController;
		// The camera target and lock state are captured before the override, so the final move can
		// put them back.
		Vector3 cameraLook = cameraLockPosition == Vector3.zero ? camCon.transform.position : cameraLockPosition;
		// With overrideCameraLocks on, an override value of true yields a lock of false, and vice
		// versa.
		bool horiLock = overrideCameraLocks ? !overrideHoriLockValue : camCon.HoriMoveOnly;
		bool vertLock = overrideCameraLocks ? !overrideVertLockValue : camCon.VertMoveOnly;
		GameController.PauseAllPlayers(true);
		camCon.OverrideAndMoveCameraToLocation(null, 
			finalBossObj.transform.position + bossCameraOffset,
			2f, false, true, true, true);
		
		// Each Spawn coroutine is started without being waited on, so the reveals overlap. Fire
		// starts first, ice a quarter-wait later and earth .125 s after that, and the dialog
		// begins 1.25 s later.
		yield return Globals.waitForOne;
		StartCoroutine(SpawnFireBoss());
		yield return Globals.waitForQuarter;
		StartCoroutine(SpawnIceBoss());
		yield return new WaitForSeconds(.125f);
		StartCoroutine(SpawnEarthBoss());
		yield return new WaitForSeconds(1.25f);
		// HandleDialog is polled every frame until it returns true; each dialog below uses the
		// same pattern.
		while(!GameUI.dialogManager.HandleDialog("FinalBoss-Ending0"))
		{
			yield return null;
		}
		finalBoss.anim.Play("Summon", -1, 0f);
		playerWinItemTrans.position = finalBossObj.transform.position + Vector3.up * 2f;
		playerWinItemAnim.Play("Spawn", -1, 0f);
		ParticleEffect pEffect = PoolManager.GetPoolItem<ParticleEffect>("SparkleEffect");
		pEffect.followTransform = playerWinItemSpriteTrans;
		pEffect.Play(3f);
		yield return null;
		// Until the win item's spawn animation finishes, each frame the stopwatch is not running
		// it gets a new random .35–.5 delay and a chime plays.
		ChaosQuickStopwatch sw = new ChaosQuickStopwatch(.5f);
		while(!playerWinItemAnim.AnimPlayed())
		{
			if(!sw.IsRunning)
			{
				sw.SetDelay(Random.Range(.35f, .5f));
				SoundManager.PlayAudio("Chime", Random.Range(1f, 1.5f));
			}
			yield return null;
		}
		
		yield return Globals.waitForOne;
		while(!GameUI.dialogManager.HandleDialog("FinalBoss-Ending1"))
		{
			yield return null;
		}
		Item.IsUnlocked(PlayerWinItem.staticID, true);
		playerWinItemAnim.Play("Hidden", -1, 0f);
		pEffect.Stop();
		PlayerRunData winnerData = RunData.GetWinnerData();
		// In co-op with winner data, the notice goes to activePlayers at the winner's playerID, so
		// that ID must also be a valid list index; otherwise player 0 gets it.
		GameController.activePlayers[GameController.coopOn && winnerData != null ? winnerData.playerID : 0].newItemNoticeUI.Display(TextManager.GetItemName(PlayerWinItem.staticID), 
			IconManager.GetItemIcon(PlayerWinItem.staticID));
		SoundManager.PlayAudio("Powerup");
		finalBoss.anim.Play("SummonRecovery", -1, 0f);
		yield return new WaitForSeconds(1.5f);

		string arcanaID = LootManager.GetLockedChaosArcana();
		// An empty id means no arcana is locked, and the Ending2 dialog, unlock and achievement
		// are skipped.
		if(arcanaID != string.Empty)
		{
			while(!GameUI.dialogManager.HandleDialog("FinalBoss-Ending2"))
			{
				yield return null;
			}
			GameController.activePlayers[0].HandleSkillUnlock(arcanaID, false);
			AchievementManager.UnlockAchievement(Achievement.UnlockThreeChaos);
			yield return new WaitForSeconds(1.5f);
		}
		while(!GameUI.dialogManager.HandleDialog("FinalBoss-Ending3"))
		{
			yield return null;
		}
		camCon.OverrideAndMoveCameraToLocation(null, 
			cameraLook,
			1f, false, true, horiLock, vertLock);

		// Players stay paused until the camera override has finished its return move.
		while(camCon.overrideCameraUpdate)
		{
			yield return null;
		}
		
		GameController.PauseAllPlayers(false);
		yield break;
	}
}
