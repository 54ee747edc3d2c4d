/// <summary>
/// A block of floor reserved for a group of enemies; spawnPositions holds the blocks taken in
/// the room being decorated (EnemyDecorator clears them per room).
/// </summary>
public class EnemyDecoration : Decoration
{
	public EnemyDecoration(string name, int rowCount, int colCount) : base(name, rowCount, colCount)
	{
		mode = DecorationMode.Room;
	}
}
