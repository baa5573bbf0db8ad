// Stand-in for Unity's renderers, cameras and lights (Renderer, MeshRenderer, MeshFilter, Camera, Light, LineRenderer): state only, nothing is drawn.
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Keeps renderer, mesh, line, light and camera state as plain fields and draws nothing.
    /// Reading material or materials gives the renderer its own copy of each shared material on
    /// first access. A weak table records which renderer made each copy, so a renderer reuses only
    /// its own copies.
    /// </summary>
    public class Renderer : Component
    {
        static readonly ConditionalWeakTable<Material, Renderer> s_Owner = new ConditionalWeakTable<Material, Renderer>();

        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set => m_Materials = value != null ? (Material[])value.Clone() : new Material[0];
        }

        // The renderer's own copy, made on first access (as Unity does); a clone's renderer makes its own.
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0) return null;
                return Own(0);
            }
            set => sharedMaterial = value;
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++) Own(i);
                return (Material[])m_Materials.Clone();
            }
            set => sharedMaterials = value;
        }

        Material Own(int i)
        {
            var m = m_Materials[i];
            if (m == null) return null;
            if (s_Owner.TryGetValue(m, out var owner) && ReferenceEquals(owner, this)) return m;
            var copy = new Material(m);
            copy.name = m.name + " (Instance)";
            s_Owner.Add(copy, this);
            return m_Materials[i] = copy;
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// Unlike Unity, where reading mesh gives the filter its own copy of the mesh, this stub
        /// returns and sets the shared mesh itself.
        /// </summary>
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = new Vector3[0];

        public int positionCount
        {
            get => m_Positions.Length;
            set { var p = new Vector3[Mathf.Max(0, value)]; System.Array.Copy(m_Positions, p, Mathf.Min(p.Length, m_Positions.Length)); m_Positions = p; }
        }

        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;

        public float aspect => (float)Screen.width / Screen.height;

        // The first enabled camera, on an active object, tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        // Perspective: from the near plane through the screen point (pixels, origin bottom left).
        public Ray ScreenPointToRay(Vector3 position)
        {
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float x = (position.x / Screen.width * 2f - 1f) * tan * aspect;
            float y = (position.y / Screen.height * 2f - 1f) * tan;
            Vector3 dir = transform.rotation * new Vector3(x, y, 1f);
            return new Ray(transform.position + dir * nearClipPlane, dir);
        }
    }
}
