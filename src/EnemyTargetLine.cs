/*
 * Tints an enemy's target line according to how far a skill stopwatch has run. Each frame Update
 * reads the percentage of skillTimerID. Below 0.8 it raises the red line's alpha as maxOpacity
 * times that percentage. From 0.8 up to 0.9 it swaps between solid red and translucent white each
 * time a short flash stopwatch ends. At 0.9 or more the line stays solid red. Awake has to set up
 * the colors before Start hands curColor to the line.
 */
using UnityEngine;

public class EnemyTargetLine : TargetLine
{
	/// <summary>
	/// A value of -1 means no skill is being tracked, and Update returns before changing the color.
	/// </summary>
	public int skillTimerID = -1;

	private ChaosQuickStopwatch flashTimer;
	
	public float flashThreshold = .85f;
	public float solidRedThreshold = .9f;

	public float flashInterval = 0.018f;
	public float maxOpacity = .6f;
	
	public Color curColor;
	public Color lineColor0;
	public Color lineColor1;

	bool setColor0 = true;
	
	internal static GameObject _prefab;
	public static GameObject Prefab
	{
		get {
			if (_prefab == null) {
				_prefab = ChaosBundle.Get("Assets/Prefabs/UI/EnemyTargetLine.prefab");
			}
			return _prefab;
		}
	}

	//=========================================================================
	// Awake
	//=========================================================================
	protected override void Awake()
	{
		base.Awake();
		
		// Set up colors
		lineColor0 = new Color(0.8f, 0.0f, 0.0f, 0);
		lineColor1 = new Color(1, 1, 1, 0.75f);
		curColor = lineColor0;
	}

	void Start()
	{
		line.SetColors(curColor, curColor);
	}
	
	//=========================================================================
	// Update
	//=========================================================================
	void Update ()
	{
		if(skillTimerID == -1)
			return;
	
		float tp = ChaosStopwatch.GetTimePercentage(skillTimerID);
		if(tp >= .9f) {
			curColor = lineColor0;
			curColor.a = 1;
		} else if (tp >= .8f) {
			// On the first frame in the 0.8 to 0.9 band a flash stopwatch is created and the alpha
			// jumps to 1. Later frames swap colors only after that stopwatch has stopped running.
			if(flashTimer == null) {
				flashTimer = new ChaosQuickStopwatch(flashInterval);
				flashTimer.IsRunning = true;
				curColor.a = 1;
			}
			else if(!flashTimer.IsRunning) {
				// setColor0 toggles on every swap, so the line switches between red and white once
				// per flashInterval.
				if(setColor0) {
					curColor = lineColor0;
					curColor.a = 1;
					setColor0 = false;
				} else {
					setColor0 = true;
					curColor = lineColor1;
				}
				
				flashTimer = new ChaosQuickStopwatch(flashInterval);
				flashTimer.IsRunning = true;
			}
		} else {
			// With maxOpacity 0.6 and a timer at 50%, the alpha comes out as 0.3. The red or white
			// hue from an earlier frame is kept, and only its alpha changes.
			curColor.a = maxOpacity*tp;		
		}
		
		line.SetColors(curColor, curColor);
	}
}
