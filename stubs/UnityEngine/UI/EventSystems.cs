// Stand-in for the Unity engine's event system data (UnityEngine.EventSystems): the argument type of selection calls.
namespace UnityEngine.EventSystems
{
    public class BaseEventData { }
}
