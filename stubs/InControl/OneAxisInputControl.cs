// Stand-in for InControl.OneAxisInputControl: one value per frame, pressed while it is not zero, with
// the press and release edges against the previous frame.
namespace InControl
{
	public class OneAxisInputControl
	{
		float nextValue;
		float lastValue;
		bool lastState;

		public float Value { get; private set; }

		public bool IsPressed
		{
			get { return Value != 0.0f; }
		}

		public bool WasPressed
		{
			get { return IsPressed && !lastState; }
		}

		public bool WasReleased
		{
			get { return !IsPressed && lastState; }
		}

		internal bool HasChanged
		{
			get { return Value != lastValue; }
		}

		// Starts a frame: the value is built from the sources fed to it until Commit.
		internal void BeginUpdate()
		{
			nextValue = 0.0f;
		}

		// Several sources may feed one control in a frame (WASD and arrows); the largest one wins.
		internal void UpdateWithValue(float value)
		{
			if (System.Math.Abs(value) > System.Math.Abs(nextValue))
			{
				nextValue = value;
			}
		}

		internal void Commit()
		{
			lastState = IsPressed;
			lastValue = Value;
			Value = nextValue;
		}

		internal void CommitWithValue(float value)
		{
			BeginUpdate();
			UpdateWithValue(value);
			Commit();
		}

		public static implicit operator bool(OneAxisInputControl control)
		{
			return control.IsPressed;
		}
	}
}
