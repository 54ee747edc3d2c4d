// Stands in for the engine's Canvas: nothing is drawn; the UI below it keeps its values.
namespace UnityEngine
{
	public class Canvas : Behaviour
	{
		public int sortingOrder { get; set; }
	}
}
