/*
 * Shows a mesh supplied from elsewhere, such as GemLine's, through its own MeshFilter.
 */
using UnityEngine;

public class GemLineMask : MonoBehaviour
{
    private MeshFilter meshFilter;

    // Use this for initialization
    void Start()
    {
        meshFilter = (MeshFilter)GetComponent("MeshFilter");
    }

    public void SetMesh(Mesh mesh)
    {
        meshFilter.sharedMesh = mesh;
    }
}
