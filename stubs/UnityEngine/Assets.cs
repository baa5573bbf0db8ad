// Stand-in for Unity's assets (Mesh, Material, Shader, Resources): plain data; Resources.Load reads Wavefront .obj meshes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0], _normals = new Vector3[0];
        Color[] _colors = new Color[0];
        int[] _triangles = new int[0];
        public Bounds bounds { get; set; }
        public Vector3[] vertices { get => (Vector3[])_vertices.Clone(); set => _vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public Vector3[] normals { get => (Vector3[])_normals.Clone(); set => _normals = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public Color[] colors { get => (Color[])_colors.Clone(); set => _colors = (Color[])(value ?? new Color[0]).Clone(); }
        public int[] triangles { get => (int[])_triangles.Clone(); set { _triangles = (int[])(value ?? new int[0]).Clone(); RecalculateBounds(); } }
        public int vertexCount => _vertices.Length;
        public void RecalculateBounds()
        {
            if (_vertices.Length == 0) { bounds = default; return; }
            Vector3 min = _vertices[0], max = _vertices[0];
            foreach (var v in _vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            var b = new Bounds(); b.SetMinMax(min, max); bounds = b;
        }
        public void RecalculateNormals()
        {
            var n = new Vector3[_vertices.Length];
            for (int i = 0; i + 2 < _triangles.Length; i += 3)
            {
                int a = _triangles[i], b = _triangles[i + 1], c = _triangles[i + 2];
                var f = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]);
                n[a] += f; n[b] += f; n[c] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            _normals = n;
        }
        /// <summary>
        /// The body is empty in this stub, so tangents are never computed. Unity's
        /// RecalculateTangents builds them from the mesh's normals and UVs.
        /// </summary>
        public void RecalculateTangents() { }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// This stub always returns a new Shader with the given name. Unity returns null when no
        /// shader of that name is found.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name;
            foreach (var kv in source.colors) colors[kv.Key] = kv.Value;
            foreach (var kv in source.floats) floats[kv.Key] = kv.Value;
        }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Color GetColor(string n) => colors.TryGetValue(n, out var c) ? c : Color.white;
        public void SetColor(string n, Color c) => colors[n] = c;
        public float GetFloat(string n) => floats.TryGetValue(n, out var f) ? f : 0f;
        public void SetFloat(string n, float f) => floats[n] = f;
        public void Lerp(Material start, Material end, float t)
        {
            foreach (var k in new HashSet<string>(start.colors.Keys).Union(end.colors.Keys)) colors[k] = Color.Lerp(start.GetColor(k), end.GetColor(k), t);
            foreach (var k in new HashSet<string>(start.floats.Keys).Union(end.floats.Keys)) floats[k] = Mathf.Lerp(start.GetFloat(k), end.GetFloat(k), t);
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        /// <summary>
        /// This stub loads only meshes, read as .obj files from a Resources folder under the app's
        /// base directory, and gives null for any other type. Unity's Resources.Load can load any
        /// asset type found in Resources folders.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (systemTypeInstance != typeof(Mesh)) return null;
            if (cache.TryGetValue(path, out var o) && o) return o;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".obj");
            if (!File.Exists(file)) return null;
            var verts = new List<Vector3>();
            var tris = new List<int>();
            foreach (var line in File.ReadAllLines(file))
            {
                var p = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (p.Length == 0) continue;
                if (p[0] == "v" && p.Length >= 4) verts.Add(new Vector3(F(p[1]), F(p[2]), F(p[3])));
                else if (p[0] == "f")
                {
                    var idx = new List<int>();
                    for (int i = 1; i < p.Length; i++)
                    {
                        int k = int.Parse(p[i].Split('/')[0], CultureInfo.InvariantCulture);
                        idx.Add(k < 0 ? verts.Count + k : k - 1);
                    }
                    for (int i = 1; i + 1 < idx.Count; i++) { tris.Add(idx[0]); tris.Add(idx[i]); tris.Add(idx[i + 1]); }
                }
            }
            var mesh = new Mesh { name = Path.GetFileName(path), vertices = verts.ToArray(), triangles = tris.ToArray() };
            mesh.RecalculateNormals();
            cache[path] = mesh;
            return mesh;
        }
        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);
    }
}
