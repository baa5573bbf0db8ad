/*
 * Draws the same ring as PolygonOutline, but each outer and inner vertex takes its color from a
 * Gradient multiplied by the Graphic's color, so that color acts as a tint.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasRenderer))]
public class PolygonOutlineGradient : Graphic
{
    public enum GradientMode
    {
        Horizontal,
        Vertical,
        Distance
    }

    public Gradient gradient = new Gradient();
    public GradientMode gradientMode;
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

        // No base color is set, because every vertex gets its own color below.
        UIVertex vertex = UIVertex.simpleVert;

        for (int i = 0; i < sides; i++)
        {
            float t = 1 - (1f * i / sides);
            float angle = t * Mathf.PI * 2;

            float cos = Mathf.Cos(angle);
            float sin = Mathf.Sin(angle);

            float ti = 0;
            float to = 0;

            switch (gradientMode)
            {
                case GradientMode.Horizontal:
                    // Folds the index into a tent: 5 sides give 0, 0.5, 1, 0.5, 0. After 1 - ti,
                    // the right-side vertex 0 reads gradient(1) and the opposite side gradient(0),
                    // with inner matching outer.
                    ti = i / (sides - 1f);
                    ti = ti > .5f ? (1 - ti) * 2 : ti * 2;
                    to = ti;
                    break;

                case GradientMode.Vertical:
                    // Maps sin from -1..1 to 0..1, so the top reads gradient(0) and the bottom
                    // gradient(1).
                    ti = sin * .5f + .5f;
                    to = ti;
                    break;

                case GradientMode.Distance:
                    // Colors across the band: the outer edge reads gradient(0) and the inner edge
                    // gradient(1).
                    ti = 1;
                    to = 0;
                    break;
            }

            vertex.position = new Vector2(center.x + radiusX * cos, center.y + radiusY * sin);
            // Multiplying by color tints the gradient; with white it passes unchanged, and the
            // color's alpha scales the gradient's alpha.
            vertex.color = gradient.Evaluate(1 - ti) * color;
            vh.AddVert(vertex);

            vertex.position = new Vector2(center.x + (radiusX - thickness) * cos, center.y + (radiusY - thickness) * sin);
            vertex.color = gradient.Evaluate(1 - to) * color;
            vh.AddVert(vertex);
        }

        for (int i = 0; i < vertexSize - 2; i += 2)
        {
            // Same winding as PolygonOutline: even indices outer, odd inner, and the last pair
            // closed back to the first.
            vh.AddTriangle(i, i + 2, i + 3);
            vh.AddTriangle(i + 3, i + 1, i);
        }

        vh.AddTriangle(vertexSize - 2, 0, 1);
        vh.AddTriangle(1, vertexSize - 1, vertexSize - 2);
    }
}
