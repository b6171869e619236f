// Stand-in for UnityEngine.GameObject (skeleton; the core runtime fills it in).
namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        public Transform transform { get; internal set; }
    }
}
