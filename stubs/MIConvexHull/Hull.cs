// Stand-in for the MIConvexHull library: an incremental convex hull in 3D (and 4D for Delaunay), written from the game's callers.
using System;
using System.Collections.Generic;

namespace MIConvexHull
{
    public interface IVertex
    {
        double[] Position { get; }
    }

    public abstract class ConvexFace<TVertex, TFace> where TVertex : IVertex where TFace : ConvexFace<TVertex, TFace>
    {
        /// <summary>
        /// Only Vertices is kept in this stub; MIConvexHull's ConvexFace also carries Normal and
        /// Adjacency.
        /// </summary>
        public TVertex[] Vertices { get; set; }
    }

    public class ConvexHull<TVertex, TFace> where TVertex : IVertex where TFace : ConvexFace<TVertex, TFace>, new()
    {
        public IEnumerable<TVertex> Points { get; internal set; }
        public IEnumerable<TFace> Faces { get; internal set; }
    }

    public class ConvexHullCreationResult<TVertex, TFace> where TVertex : IVertex where TFace : ConvexFace<TVertex, TFace>, new()
    {
        public ConvexHull<TVertex, TFace> Result { get; internal set; }
    }

    public static class ConvexHull
    {
        // Faces of the hull of the points; each face's vertices are wound so that
        // cross(v1 - v0, v2 - v0) points out of the hull.
        public static ConvexHullCreationResult<TVertex, TFace> Create<TVertex, TFace>(IList<TVertex> data, double tolerance = 1e-10)
            where TVertex : IVertex where TFace : ConvexFace<TVertex, TFace>, new()
        {
            var points = new double[data.Count][];
            for (int i = 0; i < points.Length; i++) points[i] = data[i].Position;
            var faces = new List<TFace>();
            var used = new List<TVertex>();
            var seen = new HashSet<int>();
            // This stub always builds a three-dimensional hull from the first three coordinates of
            // each Position, whereas MIConvexHull takes the dimension from the vertices' Position
            // length.
            foreach (var f in Hull.Build(points, 3, tolerance))
            {
                var v = new TVertex[3];
                for (int k = 0; k < 3; k++)
                {
                    v[k] = data[f.V[k]];
                    if (seen.Add(f.V[k])) used.Add(v[k]);
                }
                faces.Add(new TFace { Vertices = v });
            }
            return new ConvexHullCreationResult<TVertex, TFace> { Result = new ConvexHull<TVertex, TFace> { Points = used, Faces = faces } };
        }
    }

    // Incremental (beneath-beyond) hull in d dimensions. Points are centred and scaled to the
    // unit box first; a point within tolerance of the current hull is left out.
    internal static class Hull
    {
        internal class Face
        {
            public int[] V;
            public double[] N;
            public double Offset;
            public bool Dead;
        }

        internal static List<Face> Build(double[][] input, int d, double eps)
        {
            int n = input.Length;
            var faces = new List<Face>();
            if (n <= d) return faces;
            var p = Normalize(input, d);

            // initial simplex: each next point farthest from the affine hull of those chosen
            var simplex = new List<int>();
            int first = 0;
            for (int i = 1; i < n; i++) if (p[i][0] < p[first][0]) first = i;
            simplex.Add(first);
            var basis = new List<double[]>();
            while (simplex.Count <= d)
            {
                int best = -1; double bestDist = eps; double[] bestDir = null;
                for (int i = 0; i < n; i++)
                {
                    var r = Sub(p[i], p[first]);
                    foreach (var b in basis) { double t = Dot(r, b); for (int k = 0; k < d; k++) r[k] -= t * b[k]; }
                    double len = Math.Sqrt(Dot(r, r));
                    if (len > bestDist) { bestDist = len; best = i; bestDir = r; }
                }
                if (best < 0) return faces; // flat input: no hull
                for (int k = 0; k < d; k++) bestDir[k] /= bestDist;
                basis.Add(bestDir);
                simplex.Add(best);
            }
            var inside = new double[d];
            foreach (int i in simplex) for (int k = 0; k < d; k++) inside[k] += p[i][k] / (d + 1);
            for (int skip = 0; skip <= d; skip++)
            {
                faces.Add(MakeFace(p, Without(simplex.ToArray(), skip), inside, d));
            }

            var ridges = new Dictionary<long, int[]>();
            var inSimplex = new HashSet<int>(simplex);
            for (int i = 0; i < n; i++)
            {
                if (inSimplex.Contains(i)) continue;
                ridges.Clear();
                int count = faces.Count;
                for (int f = 0; f < count; f++)
                {
                    var face = faces[f];
                    if (face.Dead || Dot(face.N, p[i]) - face.Offset <= eps) continue;
                    face.Dead = true;
                    for (int skip = 0; skip < d; skip++)
                    {
                        var r = Without(face.V, skip);
                        long key = Key(r);
                        if (!ridges.Remove(key)) ridges.Add(key, r);
                    }
                }
                foreach (var r in ridges.Values)
                {
                    var v = new int[d];
                    Array.Copy(r, v, d - 1);
                    v[d - 1] = i;
                    faces.Add(MakeFace(p, v, inside, d));
                }
                if (faces.Count > 4 * count + 64) faces.RemoveAll(f => f.Dead);
            }
            faces.RemoveAll(f => f.Dead);
            return faces;
        }

        static double[][] Normalize(double[][] input, int d)
        {
            int n = input.Length;
            int dim = d == 4 ? 3 : d; // d == 4: 3D points lifted onto the paraboloid
            var min = new double[dim]; var max = new double[dim];
            for (int k = 0; k < dim; k++) { min[k] = double.MaxValue; max[k] = double.MinValue; }
            foreach (var q in input) for (int k = 0; k < dim; k++) { min[k] = Math.Min(min[k], q[k]); max[k] = Math.Max(max[k], q[k]); }
            double scale = 0;
            for (int k = 0; k < dim; k++) scale = Math.Max(scale, max[k] - min[k]);
            if (scale == 0) scale = 1;
            var p = new double[n][];
            for (int i = 0; i < n; i++)
            {
                p[i] = new double[d];
                for (int k = 0; k < dim; k++) p[i][k] = (input[i][k] - (min[k] + max[k]) * 0.5) / scale;
                if (d == 4) p[i][3] = p[i][0] * p[i][0] + p[i][1] * p[i][1] + p[i][2] * p[i][2];
            }
            return p;
        }

        static Face MakeFace(double[][] p, int[] v, double[] inside, int d)
        {
            var rows = new double[d - 1][];
            for (int k = 1; k < d; k++) rows[k - 1] = Sub(p[v[k]], p[v[0]]);
            var normal = new double[d];
            var minor = new double[d - 1, d - 1];
            for (int c = 0; c < d; c++)
            {
                for (int r = 0; r < d - 1; r++)
                    for (int k = 0, j = 0; k < d; k++) if (k != c) minor[r, j++] = rows[r][k];
                normal[c] = ((c & 1) == 0 ? 1 : -1) * Det(minor, d - 1);
            }
            double len = Math.Sqrt(Dot(normal, normal));
            if (len > 0) for (int c = 0; c < d; c++) normal[c] /= len;
            double offset = Dot(normal, p[v[0]]);
            if (Dot(normal, inside) > offset)
            {
                (v[d - 2], v[d - 1]) = (v[d - 1], v[d - 2]);
                for (int c = 0; c < d; c++) normal[c] = -normal[c];
                offset = -offset;
            }
            return new Face { V = v, N = normal, Offset = offset };
        }

        static double Det(double[,] m, int n)
        {
            if (n == 1) return m[0, 0];
            if (n == 2) return m[0, 0] * m[1, 1] - m[0, 1] * m[1, 0];
            return m[0, 0] * (m[1, 1] * m[2, 2] - m[1, 2] * m[2, 1])
                 - m[0, 1] * (m[1, 0] * m[2, 2] - m[1, 2] * m[2, 0])
                 + m[0, 2] * (m[1, 0] * m[2, 1] - m[1, 1] * m[2, 0]);
        }

        // The indices without the one at `skip`, in order.
        internal static int[] Without(int[] v, int skip)
        {
            var r = new int[v.Length - 1];
            for (int k = 0, j = 0; k < v.Length; k++) if (k != skip) r[j++] = v[k];
            return r;
        }

        internal static long Key(int[] r)
        {
            var s = (int[])r.Clone();
            Array.Sort(s);
            long key = 0;
            foreach (int i in s) key = (key << 21) | (uint)i;
            return key;
        }

        static double[] Sub(double[] a, double[] b)
        {
            var r = new double[a.Length];
            for (int k = 0; k < r.Length; k++) r[k] = a[k] - b[k];
            return r;
        }

        static double Dot(double[] a, double[] b)
        {
            double s = 0;
            for (int k = 0; k < a.Length; k++) s += a[k] * b[k];
            return s;
        }
    }
}
