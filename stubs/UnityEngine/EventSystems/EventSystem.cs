// Stands in for the engine's EventSystem: the UI's event dispatcher; no pointer or navigation events are raised here.
namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
	}
}
