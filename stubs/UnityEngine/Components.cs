// Stand-in of Unity's built-in components (renderers, camera, colliders, audio, particles): inert holders of what the scripts set.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }
        // The renderer's own material (made on first use when it has none).
        public Material material { get { return sharedMaterial ?? (sharedMaterial = new Material(null)); } set { sharedMaterial = value; } }
        public ShadowCastingMode shadowCastingMode { get; set; }
        public bool receiveShadows { get; set; }
        public bool motionVectors { get; set; }
        public LightProbeUsage lightProbeUsage { get; set; }
        public ReflectionProbeUsage reflectionProbeUsage { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }

        internal MaterialPropertyBlock m_Block;
        public void SetPropertyBlock(MaterialPropertyBlock properties) { m_Block = properties; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public enum DepthTextureMode { None = 0, Depth = 1 }

    public sealed class Camera : Behaviour
    {
        public DepthTextureMode depthTextureMode { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture { get; set; }

        // The first enabled camera on an active object.
        public static Camera main
        {
            get
            {
                // Unlike Unity, which gives the first enabled camera tagged MainCamera, this stub
                // ignores tags and gives any enabled camera on an active object, searching each
                // root's hierarchy in turn.
                foreach (GameObject root in StandIn.Roots)
                    foreach (Camera c in root.GetComponentsInChildren<Camera>())
                        if (c.enabled && c.gameObject.activeInHierarchy) return c;
                return null;
            }
        }

        // Nothing is drawn: world and screen points are the same.
        public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
    }

    public class Collider : Component { }

    public class Collider2D : Behaviour { }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }

        internal bool m_Playing;
        public void Play() { m_Playing = true; }
        public void Stop() { m_Playing = false; }

        /// <summary>
        /// Empty here, so nothing plays; Unity creates a temporary object at the position that
        /// plays the clip and is destroyed when the clip ends.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
    }

    public enum ParticleSystemSimulationSpace { World = 1 }

    public sealed class ParticleSystem : Component
    {
        internal ParticleSystemSimulationSpace m_SimulationSpace;
        internal bool m_StartRotation3D;
        internal MinMaxCurve m_StartRotationX, m_StartRotationY, m_StartRotationZ;

        // Nothing is emitted.
        public bool isEmitting { get { return false; } }
        public MainModule main { get { return new MainModule { m_PS = this }; } }

        public struct MainModule
        {
            internal ParticleSystem m_PS;
            public ParticleSystemSimulationSpace simulationSpace { get { return m_PS.m_SimulationSpace; } set { m_PS.m_SimulationSpace = value; } }
            public bool startRotation3D { get { return m_PS.m_StartRotation3D; } set { m_PS.m_StartRotation3D = value; } }
            public MinMaxCurve startRotationX { get { return m_PS.m_StartRotationX; } set { m_PS.m_StartRotationX = value; } }
            public MinMaxCurve startRotationY { get { return m_PS.m_StartRotationY; } set { m_PS.m_StartRotationY = value; } }
            public MinMaxCurve startRotationZ { get { return m_PS.m_StartRotationZ; } set { m_PS.m_StartRotationZ = value; } }
        }

        public struct MinMaxCurve
        {
            internal float m_Constant;
            public MinMaxCurve(float constant) { m_Constant = constant; }
        }

        public struct Particle { }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0 }
    public enum LightProbeUsage { Off = 0 }
    public enum ReflectionProbeUsage { Off = 0 }
}
