// Stand-in for UnityEngine.Vector2 (skeleton; the value types owner fills it in).
namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }
}
