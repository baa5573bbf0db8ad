using MIConvexHull;
using UnityEngine;

public class Cell3 : TriangulationCell<Vertex3, Cell3>
{
    private Vector3? center;

    // The mean of the cell's four vertices: a point of the cell itself.
    public Vector3 Center
    {
        get
        {
            if (center == null)
            {
                Vector3 sum = Vector3.zero;
                foreach (Vertex3 vertex in Vertices)
                {
                    sum += new Vector3((float)vertex.x, (float)vertex.y, (float)vertex.z);
                }
                center = sum / 4;
            }
            return center.Value;
        }
    }
}
