/// <summary>
/// Asset folders that prefab paths are built from.
/// </summary>
public static class Constants
{
	public const string Effects = "Assets/Prefabs/Effects/";
}
