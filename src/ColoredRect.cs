/*
 * Draws a solid quad filling the RectTransform in the Graphic's color, built from four corner
 * vertices and two triangles.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasRenderer))]
public class ColoredRect : Graphic
{
    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();

        float left = rectTransform.rect.xMin;
        float right = rectTransform.rect.xMax;
        float bottom = rectTransform.rect.yMin;
        float top = rectTransform.rect.yMax;

        UIVertex vertex = UIVertex.simpleVert;
        vertex.color = color;

        vertex.position = new Vector3(left, bottom);
        vh.AddVert(vertex);

        vertex.position = new Vector3(left, top);
        vh.AddVert(vertex);

        vertex.position = new Vector3(right, top);
        vh.AddVert(vertex);

        vertex.position = new Vector3(right, bottom);
        vh.AddVert(vertex);

        // Vertices run bottom-left, top-left, top-right, bottom-right; the two triangles share the
        // 0–2 diagonal.
        vh.AddTriangle(0, 1, 2);
        vh.AddTriangle(2, 3, 0);
    }
}
