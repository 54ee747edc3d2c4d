/// <summary>
/// Blocks for extra enemies added around a room's main group.
/// </summary>
public class EnemyAddsDecoration : EnemyDecoration
{
	public static readonly EnemyAddsDecoration Adds1x1 = new EnemyAddsDecoration("Adds1x1", 1, 1);
	public static readonly EnemyAddsDecoration Adds4x4 = new EnemyAddsDecoration("Adds4x4", 4, 4);

	public EnemyAddsDecoration(string name, int rowCount, int colCount) : base(name, rowCount, colCount)
	{
	}
}
