// Stands in for the engine's Cursor and CursorLockMode: keeps how the system cursor is locked and whether it shows.
namespace UnityEngine
{
	public enum CursorLockMode
	{
		None = 0,
		Locked = 1,
		Confined = 2
	}

	public static class Cursor
	{
		public static CursorLockMode lockState { get; set; } = CursorLockMode.None;
		public static bool visible { get; set; } = true;
	}
}
