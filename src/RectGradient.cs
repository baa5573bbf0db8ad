/*
 * Fills the rect with a blend between the gradient's two ends, sampled only at the four corners
 * and interpolated across a single quad.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasRenderer))]
public class RectGradient : Graphic
{
    public enum GradientMode
    {
        Horizontal,
        Vertical
    }

    public Gradient gradient = new Gradient();
    public GradientMode gradientMode;

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();

        float left = rectTransform.rect.xMin;
        float right = rectTransform.rect.xMax;
        float bottom = rectTransform.rect.yMin;
        float top = rectTransform.rect.yMax;

        UIVertex vertex = UIVertex.simpleVert;
        vertex.color = color;

        // Horizontal gives the left corners gradient(0) and the right corners gradient(1);
        // vertical gives the top corners gradient(0) and the bottom corners gradient(1).
        if (gradientMode == GradientMode.Horizontal)
        {
            vertex.position = new Vector3(left, bottom);
            vertex.color = gradient.Evaluate(0);
            vh.AddVert(vertex);

            vertex.position = new Vector3(left, top);
            vertex.color = gradient.Evaluate(0);
            vh.AddVert(vertex);

            vertex.position = new Vector3(right, top);
            vertex.color = gradient.Evaluate(1);
            vh.AddVert(vertex);
        }
        else
        {
            vertex.position = new Vector3(left, bottom);
            vertex.color = gradient.Evaluate(1);
            vh.AddVert(vertex);

            vertex.position = new Vector3(left, top);
            vertex.color = gradient.Evaluate(0);
            vh.AddVert(vertex);

            vertex.position = new Vector3(right, top);
            vertex.color = gradient.Evaluate(0);
            vh.AddVert(vertex);
        }

        // Bottom-right reads gradient(1) in both modes, so it is added once after the branch.
        vertex.position = new Vector3(right, bottom);
        vertex.color = gradient.Evaluate(1);
        vh.AddVert(vertex);

        // Corners run bottom-left, top-left, top-right, bottom-right; the two triangles share the
        // 0–2 diagonal.
        vh.AddTriangle(0, 1, 2);
        vh.AddTriangle(2, 3, 0);
    }
}
