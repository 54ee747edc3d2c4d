/*
 * Runs the credits scene. On start it fades the overlay in from black, then waits until its own
 * Animator has played or a skip is requested, then fades to black. Once that fade has played, it
 * hides both animations and either loads the title screen or opens the death summary.
 */
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;

public class Credits : MonoBehaviour {

	private ChaosQuickStopwatch delayStopwatch = new ChaosQuickStopwatch(2f);

	Animator anim;
	/// <summary>
	/// Static, so it can be set before this scene loads. True leads to TitleScreen and false to the
	/// death summary.
	/// </summary>
	public static bool transitionToTitle = true;

	private bool transitionToNextScene;
	private bool transitionCalled;

	void Awake() {
		anim = GetComponent<Animator>();
	}

	void Start () {
		GameController.overlayEffects.anim.Play("BlackToTrans", -1, 0);
		delayStopwatch.IsRunning = true;
	}

	void Update() {
		if(!transitionToNextScene) {
			if(anim.AnimPlayed() || SkipRequested()) {
				transitionToNextScene = true;
				GameController.overlayEffects.anim.Play("FadeToBlack", -1, 0);
			}
		}
		else {
			// Update keeps running after the fade, so this flag keeps the scene change to one
			// call.
			if(!transitionCalled) {
				if(GameController.overlayEffects.anim.AnimPlayed()) {
					GameController.overlayEffects.anim.Play("Hidden", -1, 0);
					anim.Play("Hide", -1, 0);
					if(transitionToTitle) {
						GameController.LoadLevel("TitleScreen");
					}
					else {
						GameUI.deathSummary.Activate(0);
					}
					transitionCalled = true;
				}
			}
		}
	}

	private bool SkipRequested() {
		// Input is ignored while the stopwatch started in Start is running.
		if(delayStopwatch.IsRunning) { return false; }
		// A non-null result from either lookup means some device pressed that button.
		return (InputController.GetAnyDeviceButtonDown("Confirm") != null || InputController.GetAnyDeviceButtonDown("Cancel") != null);
	}
}
