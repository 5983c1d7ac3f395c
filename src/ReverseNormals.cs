using UnityEngine;

//This script allows you to add inside like effects to any object.
//Works well with 360 spherecast videos.
//Potetial issue:
//It doesn't have Mesh Collider's 'cookingOptions'. Some concave mesh's collider goes wrong.


//A MeshCollider, if there is one, gets the flipped mesh
[RequireComponent(typeof(MeshFilter))]
public class ReverseNormals : MonoBehaviour
{

    void Start()
    {
        MeshFilter filter = GetComponent(typeof(MeshFilter)) as MeshFilter;
        if (filter != null)
        {
            // Reading filter.mesh gives this object its own mesh instance, so the shared asset
            // stays untouched.
            Mesh mesh = filter.mesh;

            // Flipping the normals makes lighting face inward.
            Vector3[] normals = mesh.normals;
            for (int i = 0; i < normals.Length; i++)
                normals[i] = -normals[i];
            mesh.normals = normals;

            for (int m = 0; m < mesh.subMeshCount; m++)
            {
                int[] triangles = mesh.GetTriangles(m);
                // Swapping two indices reverses each triangle's winding, so back-face culling
                // shows the inside. Both the normals and the winding have to change.
                for (int i = 0; i < triangles.Length; i += 3)
                {
                    int temp = triangles[i + 0];
                    triangles[i + 0] = triangles[i + 1];
                    triangles[i + 1] = temp;
                }
                mesh.SetTriangles(triangles, m);
            }
        }
        // The collider gets the flipped mesh, so its faces match what is drawn.
        if (GetComponent<MeshCollider>() != null)
            GetComponent<MeshCollider>().sharedMesh = filter.mesh;
    }

}
