/// <summary>
/// The sixteen-direction circle used for directional searches (see
/// Globals.GetCirclePositionVector(16, i)).
/// </summary>
public static class ChaosDirs16
{
	public const int Dirs16Length = 16;
}
