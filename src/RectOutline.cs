/*
 * Draws a rectangular frame in the Graphic's color. Four outer corners sit on the rect edges and
 * four inner corners are moved in by thickness; the band between them is filled and the middle
 * left empty.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasRenderer))]
public class RectOutline : Graphic
{
    [Min(0)] public float thickness = 10;

    public void SetThickness (float value)
    {
        thickness = value;
        SetVerticesDirty();
    }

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


        // Inner corners follow the outer order (bottom-left, top-left, top-right, bottom-right),
        // so each inner index is its outer index plus 4.
        vertex.position = new Vector3(left + thickness, bottom + thickness);
        vh.AddVert(vertex);

        vertex.position = new Vector3(left + thickness, top - thickness);
        vh.AddVert(vertex);

        vertex.position = new Vector3(right - thickness, top - thickness);
        vh.AddVert(vertex);

        vertex.position = new Vector3(right - thickness, bottom + thickness);
        vh.AddVert(vertex);


        // Two triangles per side: the left band is 0-1-5-4, the top 1-2-6-5, the right 2-3-7-6 and
        // the bottom 3-0-4-7.
        vh.AddTriangle(0, 1, 5);
        vh.AddTriangle(5, 4, 0);
        vh.AddTriangle(1, 2, 6);
        vh.AddTriangle(6, 5, 1);
        vh.AddTriangle(2, 3, 7);
        vh.AddTriangle(7, 6, 2);
        vh.AddTriangle(3, 0, 4);
        vh.AddTriangle(4, 7, 3);
    }
}
