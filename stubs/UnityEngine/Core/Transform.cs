// Stand-in for UnityEngine.Transform and RectTransform (skeleton; the core runtime fills it in).
namespace UnityEngine
{
    public class Transform : Component
    {
        public Vector3 position { get; set; }
    }

    public class RectTransform : Transform
    {
    }
}
