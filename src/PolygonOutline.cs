/*
 * Draws a polygonal ring in the Graphic's color: an outer rim on the rect's ellipse and an inner
 * rim pulled in by thickness, joined by quads.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasRenderer))]
public class PolygonOutline : Graphic
{
    [Space(10), Min(0)] public float thickness = 10;
    [Min(3)] public int sides = 8;

    public void SetThickness (float value)
    {
        thickness = value;
        SetVerticesDirty();
    }
    public void SetSides (int value)
    {
        if (value < 3) value = 3;
        sides = value;
        SetVerticesDirty();
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();

        float radiusX = rectTransform.rect.width / 2;
        float radiusY = rectTransform.rect.height / 2;
        Vector2 center = rectTransform.rect.center;
        int vertexSize = sides * 2;

        UIVertex vertex = UIVertex.simpleVert;
        vertex.color = color;

        for (int i = 0; i < sides; i++)
        {
            float t = 1 - (1f * i / sides);
            float angle = t * Mathf.PI * 2;

            float cos = Mathf.Cos(angle);
            float sin = Mathf.Sin(angle);

            vertex.position = new Vector2(center.x + radiusX * cos, center.y + radiusY * sin);
            vh.AddVert(vertex);

            // The inner vertex subtracts thickness from both radii: a 100×60 rect with thickness
            // 10 gives outer radii 50 and 30 and inner radii 40 and 20. A thickness above a radius
            // makes it negative, flipping inner points across the center.
            vertex.position = new Vector2(center.x + (radiusX - thickness) * cos, center.y + (radiusY - thickness) * sin);
            vh.AddVert(vertex);
        }

        for (int i = 0; i < vertexSize - 2; i += 2)
        {
            // Even indices are outer and odd ones inner; each step fills the band between pairs i
            // and i+2, and the pair after the loop joins the last pair to the first.
            vh.AddTriangle(i, i + 2, i + 3);
            vh.AddTriangle(i + 3, i + 1, i);
        }

        vh.AddTriangle(vertexSize - 2, 0, 1);
        vh.AddTriangle(1, vertexSize - 1, vertexSize - 2);
    }
}
