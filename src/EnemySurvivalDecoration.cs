/// <summary>
/// Blocks for survival rooms: the room sizes, and EnemyPlaceDeco, the single tile each enemy
/// factory of a survival wave stands on.
/// </summary>
public class EnemySurvivalDecoration : EnemyDecoration
{
	public static readonly EnemySurvivalDecoration EnemyPlaceDeco = new EnemySurvivalDecoration("EnemyPlaceDeco", 1, 1);
	public static readonly EnemySurvivalDecoration Surv4x4 = new EnemySurvivalDecoration("Surv4x4", 4, 4);
	public static readonly EnemySurvivalDecoration Surv6x6 = new EnemySurvivalDecoration("Surv6x6", 6, 6);
	public static readonly EnemySurvivalDecoration Surv8x8 = new EnemySurvivalDecoration("Surv8x8", 8, 8);

	public EnemySurvivalDecoration(string name, int rowCount, int colCount) : base(name, rowCount, colCount)
	{
	}
}
