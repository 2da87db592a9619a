using UnityEngine;

/// <summary>
/// One slice of the snow: vertexA and vertexB are the bottom and top of its front edge (z 0),
/// vertexC the top of its back edge. The drawn top can sit apart from the height that colliders
/// and placement read.
/// </summary>
public class TerrainSlice
{

    public GameObject ownedElement;
    public float goalHeight;
    public float drawingFromHeight;
    public float drawingTimer;

    public Vector3 vertexA;
    public Vector3 vertexB;
    public Vector3 vertexC;

    private float height;

    public TerrainSlice(float x, float bottom, float height, float thickness, GameObject ownedElement)
    {
        this.height = height;
        goalHeight = height;
        drawingFromHeight = height;
        this.ownedElement = ownedElement;

        vertexA = new Vector3(x, bottom, 0f);
        vertexB = new Vector3(x, height, 0f);
        vertexC = new Vector3(x, height, thickness);
    }

    public float GetX()
    {
        return vertexA.x;
    }

    public float GetZ()
    {
        return vertexA.z;
    }

    public float GetHeight()
    {
        return height;
    }

    public void SetHeight(float height)
    {
        this.height = height;
        SetDrawHeight(height);
    }

    /// <summary>
    /// Moves only the drawn top; GetHeight keeps its value.
    /// </summary>
    public void SetDrawHeight(float drawHeight)
    {
        vertexB.y = drawHeight;
        vertexC.y = drawHeight;
    }

    public void SetBottom(float bottom)
    {
        vertexA.y = bottom;
    }

    public float GetThickness()
    {
        return vertexC.z - vertexB.z;
    }

    public void SetThickness(float thickness)
    {
        vertexC.z = vertexB.z + thickness;
    }

    public Vector2 Get2DVector()
    {
        return new Vector2(GetX(), height);
    }
}
