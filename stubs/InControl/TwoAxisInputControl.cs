// Stand-in for InControl.TwoAxisInputControl: a stick-like pair of axes, with its four directions
// as controls that have press edges of their own.
using UnityEngine;

namespace InControl
{
	public class TwoAxisInputControl
	{
		public float X { get; private set; }
		public float Y { get; private set; }

		public OneAxisInputControl Left { get; } = new OneAxisInputControl();
		public OneAxisInputControl Right { get; } = new OneAxisInputControl();
		public OneAxisInputControl Up { get; } = new OneAxisInputControl();
		public OneAxisInputControl Down { get; } = new OneAxisInputControl();

		public Vector2 Vector
		{
			get { return new Vector2(X, Y); }
		}

		internal void UpdateWithAxes(float x, float y)
		{
			X = x;
			Y = y;
			Left.CommitWithValue(System.Math.Max(0.0f, -x));
			Right.CommitWithValue(System.Math.Max(0.0f, x));
			Down.CommitWithValue(System.Math.Max(0.0f, -y));
			Up.CommitWithValue(System.Math.Max(0.0f, y));
		}
	}
}
