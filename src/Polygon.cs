/*
 * Draws a filled regular polygon inscribed in the ellipse that fits the rect, as a triangle fan
 * around a center vertex in the Graphic's color; SetSides triggers a mesh rebuild.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasRenderer))]
public class Polygon : Graphic
{
    [Space(10), Min(3)] public int sides = 8;

    public void SetSides (int value)
    {
        // Fewer than three sides cannot enclose an area, so smaller values are raised to 3.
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

        UIVertex vertex = UIVertex.simpleVert;
        vertex.color = color;

        for (int i = 0; i < sides; i++)
        {
            // The angle runs down from 2π, so vertex 0 is at the right and the rest go clockwise;
            // with 4 sides the order is right, bottom, left, top.
            float t = 1 - (1f * i / sides);
            float angle = t * Mathf.PI * 2;

            float cos = Mathf.Cos(angle);
            float sin = Mathf.Sin(angle);

            vertex.position = new Vector2(center.x + radiusX * cos, center.y + radiusY * sin);
            vh.AddVert(vertex);
        }

        // Center vertex
        vertex.position = new Vector2(center.x, center.y);
        vh.AddVert(vertex);

        for (int i = 0; i < sides; i++)
        {
            // Index sides is the center vertex. Each triangle joins a rim vertex, the next one and
            // the center, and the triangle after the loop closes the fan from the last rim vertex
            // back to vertex 0.
            vh.AddTriangle(i, i + 1, sides);
        }

        vh.AddTriangle(sides - 1, 0, sides);
    }
}
