/// <summary>
/// Blocks for a room's main enemy group, by size.
/// </summary>
public class EnemyCoreDecoration : EnemyDecoration
{
	public static readonly EnemyCoreDecoration Core4x4 = new EnemyCoreDecoration("Core4x4", 4, 4);
	public static readonly EnemyCoreDecoration Core6x6 = new EnemyCoreDecoration("Core6x6", 6, 6);
	public static readonly EnemyCoreDecoration Core8x8 = new EnemyCoreDecoration("Core8x8", 8, 8);

	public EnemyCoreDecoration(string name, int rowCount, int colCount) : base(name, rowCount, colCount)
	{
	}
}
