/*
 * Keeps Application.targetFrameRate equal to fpsCap, using -1 when the cap is zero, negative or
 * above maxFps, and persists across scenes. Every three seconds RefreshFps samples the frame rate;
 * after slow samples it writes a cap of 0 to PlayerPrefs and adopts it.
 */
using UnityEngine;

public class FpsCap : MonoBehaviour {
	public int fpsCap = 60;
	private int errorCount = 0;
	public int minFps = 9;
	public int maxFps = 61;

	// Use this for initialization
	void Awake () {
		DontDestroyOnLoad(gameObject);
	}

	void Start () {
		InvokeRepeating("RefreshFps", 3f, 3f);
	}

	// Update is called once per frame
	void Update () {
		if (Application.targetFrameRate != fpsCap) {
			if (fpsCap > 0) {
				if (fpsCap > maxFps) {
					Application.targetFrameRate = -1;
				}
				else {
					Application.targetFrameRate = fpsCap;
				}
			}
			else {
				Application.targetFrameRate = -1;
			}
		}
	}

	void RefreshFps () {
		if (Application.targetFrameRate == -1) {
			if (fpsCap < minFps) {
				PlayerPrefs.SetInt("fpsCap", 0);
				fpsCap = PlayerPrefs.GetInt("fpsCap");
			}
			return;
		}
		if (Time.timeScale > 0) {
			if (Time.deltaTime == 0f) {
				PlayerPrefs.SetInt("fpsCap", 0);
				fpsCap = PlayerPrefs.GetInt("fpsCap");
			}
			else if (1f / Time.deltaTime <= (fpsCap - 5)) {
				if (Time.timeScale <= 1f) {
					errorCount++;
				}
				if (errorCount >= 2) {
					PlayerPrefs.SetInt("fpsCap", 0);
					fpsCap = PlayerPrefs.GetInt("fpsCap");
					errorCount = 0;
				}
			}
		}
	}

	void OnDestroy () {
		print("SOMETHING DESTROYED THE FPS CAP");
	}
}
