// Stand-in of the engine's UnityEngine.EventSystems namespace: GameController has `using UnityEngine.EventSystems;`
// but uses nothing from it, so the namespace only needs to exist.
namespace UnityEngine.EventSystems
{
	internal static class EventSystemsPlaceholder
	{
	}
}
