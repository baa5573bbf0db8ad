// Stand-in for Unity UI's graphics (UnityEngine.UI.Graphic, VertexHelper, UIVertex, CanvasRenderer): meshes are built, not drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;

        public static UIVertex simpleVert = new UIVertex { color = new Color32(255, 255, 255, 255) };
    }

    public class CanvasRenderer : Component
    {
        /// <summary>
        /// Unity's CanvasRenderer has no vertexCount or triangleCount; in this stub they are filled
        /// by RebuildDirty with the size of the last mesh it built.
        /// </summary>
        public int vertexCount, triangleCount;
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        readonly List<UIVertex> m_Verts = new List<UIVertex>();
        readonly List<int> m_Indices = new List<int>();

        public int currentVertCount => m_Verts.Count;
        public int currentIndexCount => m_Indices.Count;

        public void Clear()
        {
            m_Verts.Clear();
            m_Indices.Clear();
        }

        public void AddVert(UIVertex v) => m_Verts.Add(v);

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            m_Indices.Add(idx0);
            m_Indices.Add(idx1);
            m_Indices.Add(idx2);
        }
    }

    public abstract class Graphic : UIBehaviour
    {
        static readonly List<Graphic> s_Live = new List<Graphic>();
        static Material s_DefaultGraphicMaterial;

        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        bool m_VertsDirty;
        Rect m_BuiltRect;

        public static Material defaultGraphicMaterial => s_DefaultGraphicMaterial ??= new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };

        public virtual Color color
        {
            get => m_Color;
            set { if (m_Color != value) { m_Color = value; SetVerticesDirty(); } }
        }

        public virtual Material material { get => m_Material != null ? m_Material : defaultGraphicMaterial; set => m_Material = value; }

        public RectTransform rectTransform => transform as RectTransform;

        public CanvasRenderer canvasRenderer
        {
            get
            {
                var cr = GetComponent<CanvasRenderer>();
                return cr != null ? cr : gameObject.AddComponent<CanvasRenderer>();
            }
        }

        /// <summary>
        /// This stub only sets the flag that RebuildDirty reads. Unity's SetVerticesDirty also
        /// registers the graphic with the canvas update registry and invokes any registered
        /// dirty-vertices callbacks.
        /// </summary>
        public virtual void SetVerticesDirty() => m_VertsDirty = true;

        protected override void OnEnable()
        {
            if (!s_Live.Contains(this)) s_Live.Add(this);
            SetVerticesDirty();
        }

        protected override void OnDisable() => s_Live.Remove(this);

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            var r = rectTransform != null ? rectTransform.rect : new Rect();
            vh.Clear();
            var v = UIVertex.simpleVert;
            v.color = color;
            v.position = new Vector3(r.xMin, r.yMin); vh.AddVert(v);
            v.position = new Vector3(r.xMin, r.yMax); vh.AddVert(v);
            v.position = new Vector3(r.xMax, r.yMax); vh.AddVert(v);
            v.position = new Vector3(r.xMax, r.yMin); vh.AddVert(v);
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        // End of frame: a dirty (or resized) live graphic is rebuilt into its CanvasRenderer, as the canvas update does.
        internal static void RebuildDirty()
        {
            s_Live.RemoveAll(g => g == null);
            foreach (var g in s_Live.ToArray())
            {
                if (!g.enabled || !g.gameObject.activeInHierarchy) continue;
                var rect = g.rectTransform != null ? g.rectTransform.rect : new Rect();
                if (!g.m_VertsDirty && rect.Equals(g.m_BuiltRect)) continue;
                var vh = new VertexHelper();
                g.OnPopulateMesh(vh);
                var cr = g.canvasRenderer;
                cr.vertexCount = vh.currentVertCount;
                cr.triangleCount = vh.currentIndexCount / 3;
                g.m_BuiltRect = rect;
                g.m_VertsDirty = false;
            }
        }
    }

    public abstract class MaskableGraphic : Graphic { }
}
