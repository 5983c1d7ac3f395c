using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Collects vertices, normals, UVs and triangle indices and turns them into a Mesh.
/// </summary>
public class MeshBuilder
{
    public List<Vector3> Vertices = new List<Vector3>();
    public List<Vector3> Normals = new List<Vector3>();
    public List<Vector2> UVs = new List<Vector2>();

    private List<int> _indices = new List<int>();

    public void AddTriangle(int index0, int index1, int index2)
    {
        _indices.Add(index0);
        _indices.Add(index1);
        _indices.Add(index2);
    }

    public void Clear()
    {
        Vertices.Clear();
        Normals.Clear();
        UVs.Clear();
        _indices.Clear();
    }

    /// <summary>
    /// Normals and UVs are set only when there is one per vertex.
    /// </summary>
    public Mesh CreateMesh()
    {
        Mesh mesh = new Mesh();
        mesh.vertices = Vertices.ToArray();
        if (Normals.Count == Vertices.Count)
        {
            mesh.normals = Normals.ToArray();
        }
        if (UVs.Count == Vertices.Count)
        {
            mesh.uv = UVs.ToArray();
        }
        mesh.triangles = _indices.ToArray();
        return mesh;
    }
}
