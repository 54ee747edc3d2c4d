// Stands in for the engine's Time: a clock that EngineLoop advances by a fixed step scaled by timeScale.
namespace UnityEngine
{
	/// <summary>
	/// Frames advance by the step the host passes in. So realtimeSinceStartup counts those steps,
	/// not wall-clock time, and smoothDeltaTime is unsmoothed. This class stores maximumDeltaTime
	/// and captureFramerate but never applies them.
	/// </summary>
	public static class Time
	{
		private static float scaledDelta;
		private static float unscaledDelta;
		private static float fixedStep = 0.02f;
		private static float frameTime;
		private static float fixedClock;
		private static bool inFixed;

		public static float time { get { return inFixed ? fixedClock : frameTime; } }
		public static float deltaTime { get { return inFixed ? fixedStep : scaledDelta; } }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get { return unscaledDelta; } }
		public static float fixedTime { get { return fixedClock; } }
		public static float fixedUnscaledTime { get { return fixedClock; } }
		public static float fixedDeltaTime { get { return fixedStep; } set { fixedStep = value; } }
		public static float fixedUnscaledDeltaTime { get { return fixedStep; } }
		public static float timeScale { get; set; } = 1f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static float smoothDeltaTime { get { return scaledDelta; } }
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float timeSinceLevelLoad { get { return frameTime - levelLoadTime; } }
		public static bool inFixedTimeStep { get { return inFixed; } }
		public static int captureFramerate { get; set; }

		private static float levelLoadTime;

		internal static void ResetClock()
		{
			scaledDelta = unscaledDelta = frameTime = fixedClock = levelLoadTime = 0f;
			unscaledTime = 0f;
			frameCount = 0;
			timeScale = 1f;
			fixedStep = 0.02f;
			inFixed = false;
		}

		internal static void MarkLevelLoad() { levelLoadTime = frameTime; }

		internal static void BeginFrame(float step)
		{
			frameCount++;
			unscaledDelta = step;
			unscaledTime += step;
			scaledDelta = step * timeScale;
			frameTime += scaledDelta;
		}

		/// <summary>True while another fixed step fits in the scaled time that has passed.</summary>
		internal static bool NextFixedStep()
		{
			if (fixedStep <= 0f || fixedClock + fixedStep > frameTime + 1E-05f)
				return false;
			fixedClock += fixedStep;
			inFixed = true;
			return true;
		}

		internal static void EndFixedSteps() { inFixed = false; }
	}
}
