using MIConvexHull;
using UnityEngine;

public class Cell3 : TriangulationCell<Vertex3, Cell3>
{
    private Vector3? center;

    // The centre of the sphere through the cell's four vertices.
    public Vector3 Center
    {
        get
        {
            if (center == null)
            {
                Vertex3 a = Vertices[0];
                double[,] m = new double[3, 3];
                double[] r = new double[3];
                for (int i = 0; i < 3; i++)
                {
                    Vertex3 b = Vertices[i + 1];
                    m[i, 0] = b.x - a.x;
                    m[i, 1] = b.y - a.y;
                    m[i, 2] = b.z - a.z;
                    r[i] = 0.5 * (m[i, 0] * m[i, 0] + m[i, 1] * m[i, 1] + m[i, 2] * m[i, 2]);
                }
                double det = Det(m, -1, r);
                center = new Vector3((float)(a.x + Det(m, 0, r) / det), (float)(a.y + Det(m, 1, r) / det), (float)(a.z + Det(m, 2, r) / det));
            }
            return center.Value;
        }
    }

    // Determinant of m with column c replaced by r (Cramer's rule); c = -1 keeps m.
    static double Det(double[,] m, int c, double[] r)
    {
        double E(int i, int j) => j == c ? r[i] : m[i, j];
        return E(0, 0) * (E(1, 1) * E(2, 2) - E(1, 2) * E(2, 1))
             - E(0, 1) * (E(1, 0) * E(2, 2) - E(1, 2) * E(2, 0))
             + E(0, 2) * (E(1, 0) * E(2, 1) - E(1, 1) * E(2, 0));
    }
}
