// Stand-in for UnityEngine.Object: the base of every engine object (skeleton; the core runtime fills it in).
namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }
}
