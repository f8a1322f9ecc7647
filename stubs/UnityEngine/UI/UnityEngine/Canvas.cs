// Stand-in for the Unity engine: UnityEngine.Canvas (a state holder; nothing is drawn).
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
    }
}
