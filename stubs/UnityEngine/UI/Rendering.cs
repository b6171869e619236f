// Stand-in for Unity rendering objects (Renderer, MeshRenderer, Material, Texture2D, Sprite, ParticleSystem): holders of their values; nothing is drawn.
namespace UnityEngine
{
    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
    }

    public class Renderer : Component
    {
        Material m_Material;
        public bool enabled { get; set; } = true;
        public Material material
        {
            get { if (m_Material == null) m_Material = new Material { name = "Default-Material (Instance)" }; return m_Material; }
            set { m_Material = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public int width { get; private set; }
        public int height { get; private set; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
        }
    }

    public sealed class ParticleSystem : Component
    {
        public struct EmissionModule
        {
            internal ParticleSystem system;
            public bool enabled { get { return system.emissionEnabled; } set { system.emissionEnabled = value; } }
        }

        bool emissionEnabled = true;
        public int maxParticles { get; set; } = 1000;
        public int particleCount { get; private set; }
        public EmissionModule emission { get { return new EmissionModule { system = this }; } }
        /// <summary>
        /// Particles only add up here, capped at maxParticles. With the default cap, 998 plus
        /// Emit(5) gives 1000, and none ever expire as they do in Unity.
        /// </summary>
        public void Emit(int count) { particleCount = System.Math.Min(maxParticles, particleCount + count); }
    }
}
