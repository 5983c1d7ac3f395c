/*
 * Sweeps a template mesh along the sampled points of a GeneratorCurve to build a road or zone mesh
 * in the editor, driven by inspector toggles that Update polls. Each build copies the curve's
 * point and rotation arrays. DivideFrontBack then scales the template by RoadWidth and splits its
 * vertices into a begin cap and an end cap. BuildRoadMesh or BuildZoneMesh stretches one template
 * copy over each pair of neighbouring curve points. The builder leaves its result in the shared
 * mesh field, which RebuildMeshCollider then assigns, so the build must run before the collider
 * step. Results live on child objects instantiated from EmptyGeneratorElement, which
 * DeleteLastElement removes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// With this attribute Update also runs outside play mode, so the toggles below act while editing
/// the scene.
/// </summary>
[ExecuteInEditMode]
public class CurveBasedMeshGenerator : MonoBehaviour
{
    /// <summary>
    /// While set, the whole curve is rebuilt on every Update; createElement instead builds once,
    /// over fromPoint to toPoint.
    /// </summary>
    [SerializeField] private bool updateMode = false;
    [SerializeField] private bool createElement = false;
    /// <summary>
    /// Track and zone flags are independent: with both set, one create pass makes two elements, and
    /// the mesh field ends up holding the zone mesh.
    /// </summary>
    [SerializeField] private bool imTrackElement = false;
    [SerializeField] private bool imZoneElement = false;
    [SerializeField] private bool imLowWall = false;
    [SerializeField] private bool deleteLastElement = false;

    [Header("Generator:")]
    [SerializeField] private GeneratorCurve curve = null;

    [Range(0.5f, 100)]
    [SerializeField] private float RoadWidth = 1;
    /// <summary>
    /// Curve point indices: segments fromPoint through toPoint - 1 are built, and a toPoint of 0 is
    /// widened by InitialCheck to the last point.
    /// </summary>
    [SerializeField] private int fromPoint = 0;
    [SerializeField] private int toPoint = 0;
    [SerializeField] private PhysicMaterial asphaltMaterial;
    [SerializeField] private PhysicMaterial wallMaterial;
    [SerializeField] private PhysicMaterial lowWallMaterial;
    /// <summary>
    /// Measured in the template mesh's own z units, not in curve units.
    /// </summary>
    private float PointMatchEpsilon = 1f;

    /// <summary>
    /// Scratch buffers refilled on every build; beginEndIndexes has one entry per template vertex,
    /// true for the begin cap.
    /// </summary>
    private List<Vector3> Vertices = new List<Vector3>();
    private List<Vector3> normals = new List<Vector3>();
    private List<bool> beginEndIndexes = new List<bool>();
    private List<int> beginInd = new List<int>();
    private List<int> endInd = new List<int>();

    private List<Vector3> scaledVertices = new List<Vector3>();
    /// <summary>
    /// These lists are only ever filled, never read, in this class.
    /// </summary>
    private List<Vector3> beginDebugList = new List<Vector3>();
    private List<Vector3> endDebugList = new List<Vector3>();
    private List<Vector3> DivideBeginDebugList = new List<Vector3>();
    private List<Vector3> DivideEndDebugList = new List<Vector3>();

    [Header("Mesh Correction:")]
    [SerializeField] private bool useMeshCorection = false;
    /// <summary>
    /// Added in the segment's local frame, before rotation, and only by BuildZoneMesh.
    /// </summary>
    [SerializeField] private Vector3 meshCorection = Vector3.zero;

    [Header("Pattern:")]
    [SerializeField] private GameObject sourceGO = null;
    [SerializeField] private GameObject EmptyGeneratorElement = null;
    [Header("Pattern (AutoFilled):")]
    [SerializeField] private MeshFilter sourceFilter;
    [SerializeField] private MeshRenderer sourceRend;
    [SerializeField] private Material sourceMaterial;

    /// <summary>
    /// Holds the most recently built mesh; RebuildMeshCollider reads it, and DeleteLastElement
    /// destroys it.
    /// </summary>
    private Mesh mesh = null;
    private MeshBuilder meshBuilder = new MeshBuilder();

    /// <summary>
    /// Point positions and per-point rotations taken from the curve, in the curve object's local
    /// space.
    /// </summary>
    private Vector3[] CurveCoordinates;
    private Quaternion[] CurveCoordinatesRot;
    /// <summary>
    /// Cumulative chord lengths along the first curve span, produced by GenerateSamples.
    /// </summary>
    private float[] sampledLengths;
    private float[] vCoordinate;
    List<Vector3> sourceNormals = new List<Vector3>();
    List<int> sourceTriangles = new List<int>();
    private Mesh sourceMesh;
    private Bounds sourceRendBox;
    Vector3[] sourceVertices;
    private GameObject updateModeElement = null;

    /// <summary>
    /// Destroys every child of this object, not only the newest, and the mesh last built. It walks
    /// from the last index down so the indices still to visit stay valid while children are removed.
    /// </summary>
    private void DeleteLastElement()
    {
        for (int i = this.transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(this.transform.GetChild(i).gameObject);
        }
        if (mesh != null)
        {
            DestroyImmediate(mesh);
        }
        deleteLastElement = false;
    }

    void Update()
    {
        if (deleteLastElement)// Удалить последний созданный меш с контроллера
        {
            DeleteLastElement();
        }

        if (createElement)//должно запуститься только один раз при создании генератора
        {
            if (InitialCheck())
            {
                // Clearing every child first means a create pass leaves only the element or
                // elements it builds.
                DeleteLastElement();

                if (imTrackElement)
                {
                    // Order matters: DivideFrontBack needs CurveCoordinates[0], and the builder
                    // needs the scaled vertices and the cap split that DivideFrontBack fills.
                    CurveCoordinates = curve.CurveCoordinates;
                    CurveCoordinatesRot = curve.CurveCoordinatesRot;
                    VCord();
                    GenerateSamples();
                    DivideFrontBack();
                    GameObject NewElement;
                    // Parenting to this transform lets DeleteLastElement find and remove the
                    // element later.
                    NewElement = Instantiate(EmptyGeneratorElement, this.transform);
                    BuildRoadMesh(NewElement, fromPoint, toPoint);
                    RebuildMeshCollider(NewElement.GetComponent<MeshCollider>());
                    NewElement.isStatic = true;
                }
                if (imZoneElement)
                {
                    CurveCoordinates = curve.CurveCoordinates;
                    CurveCoordinatesRot = curve.CurveCoordinatesRot;
                    VCord();
                    GenerateSamples();
                    DivideFrontBack();
                    GameObject NewElement;
                    NewElement = Instantiate(EmptyGeneratorElement, this.transform);
                    BuildZoneMesh(NewElement, fromPoint, toPoint);
                    RebuildMeshCollider(NewElement.GetComponent<MeshCollider>());
                    // The zone goes on the element that holds the collider, where the car's probe
                    // finds it; the template may already carry one.
                    if (NewElement.GetComponent<ColorBoostZone>() == null)
                    {
                        NewElement.AddComponent<ColorBoostZone>();
                    }
                    NewElement.isStatic = true;
                }
                // Cleared only after a passing check, so a failed check retries on the next
                // Update.
                createElement = false;
            }
        }

        if (updateMode)//работа в UpdateMode
        {
            if (InitialCheck())
            {
                // DeleteLastElement destroys updateModeElement too, and Unity's null check then
                // reports it as null, so the element is re-instantiated on each pass that finds
                // children.
                if (this.transform.childCount > 0)
                {
                    DeleteLastElement();
                }
                if (imTrackElement)
                {
                    CurveCoordinates = curve.CurveCoordinates;
                    CurveCoordinatesRot = curve.CurveCoordinatesRot;
                    VCord();
                    GenerateSamples();
                    DivideFrontBack();
                    if (updateModeElement == null)
                    {
                        updateModeElement = Instantiate(EmptyGeneratorElement, this.transform);
                    }
                    // Update mode always spans the whole curve, from point 0 to the last,
                    // regardless of fromPoint and toPoint.
                    BuildRoadMesh(updateModeElement, 0, curve.PointsToMake - 1);
                    RebuildMeshCollider(updateModeElement.GetComponent<MeshCollider>());
                }
                if (imZoneElement)
                {
                    CurveCoordinates = curve.CurveCoordinates;
                    CurveCoordinatesRot = curve.CurveCoordinatesRot;
                    VCord();
                    GenerateSamples();
                    DivideFrontBack();
                    if (updateModeElement == null)
                    {
                        updateModeElement = Instantiate(EmptyGeneratorElement, this.transform);
                    }
                    BuildZoneMesh(updateModeElement, 0, curve.PointsToMake - 1);
                    RebuildMeshCollider(updateModeElement.GetComponent<MeshCollider>());
                    if (updateModeElement.GetComponent<ColorBoostZone>() == null)
                    {
                        updateModeElement.AddComponent<ColorBoostZone>();
                    }
                }
                createElement = false;
            }
        }
    }

    /// <summary>
    /// Validates inputs and, as a side effect, fills sourceFilter, sourceRend and sourceMaterial and
    /// clamps toPoint. Returns false after logging the first problem found.
    /// </summary>
    private bool InitialCheck()
    {
        if (curve == null)
        {
            Debug.LogError("Curve is Null in " + this.gameObject); return false;
        }
        if (sourceGO == null)
        {
            Debug.LogError("Source Game object is Null in " + this.gameObject);
            return false;
        } 
        else
        {
            sourceFilter = sourceGO.GetComponent<MeshFilter>();
            sourceRend = sourceGO.GetComponent<MeshRenderer>();
            if (sourceFilter == null || sourceRend == null)
            {
                Debug.LogError("No Meshfilter or MeshRenderer in source file"); return false;
            }
            sourceMaterial = sourceRend.sharedMaterial;
        }
        if (curve.Points.Count < 2) { Debug.LogError("less than 2 points in curve"); return false; }
        // Example: with PointsToMake 40, a toPoint of 0 or 55 becomes 39, and 12 stays.
        if (toPoint > curve.PointsToMake - 1 || toPoint == 0)
        {
            toPoint = curve.PointsToMake - 1;
        }
        return true;
    }
    private void VCord()
    {
        // One zero entry per curve point.
        vCoordinate = new float[CurveCoordinates.Length];
        for (int i = 0; i < CurveCoordinates.Length; i++)
        {
            vCoordinate[i] = 0f;
        }
    }
    private void GenerateSamples()
    {
        // Measures the cubic curve of GetPoint by chord lengths, starting at 0, adding the
        // distance at each 0.1 step of t, and closing with the exact endpoint at t = 1, so the
        // last entry is the total length of that polyline.
        Vector3 prev = CurveCoordinates[0];
        Vector3 curr;
        float totalDistance = 0;
        List<float> output = new List<float>(10) { 0 };
        float step = 0.1f;
        for (float t = step; t < 1; t += step)
        {
            curr = GetPoint(t);
            totalDistance += (curr - prev).magnitude;
            output.Add(totalDistance);
            prev = curr;
        }
        curr = GetPoint(1f);
        output.Add(totalDistance + (curr - prev).magnitude);
        sampledLengths = output.ToArray();
    }

    //Формула для вычисления добавочного параметра для выдавливания
    public Vector3 GetPoint(float t)
    {
        // Evaluates a cubic Bezier whose four control points are the first four curve coordinates,
        // so at least four must exist.
        float t2 = t * t;
        float t3 = t2 * t;
        float it = 1f - t;
        float it2 = it * it;
        float it3 = it2 * it;

        return CalculatePoint(t, t2, t3, it, it2, it3);
    }

    private Vector3 CalculatePoint(float t, float t2, float t3, float it, float it2, float it3)
    {
        // Bernstein weights; at t = 0.5 they are 0.125, 0.375, 0.375 and 0.125, summing to 1.
        return CurveCoordinates[0] * it3 +
               CurveCoordinates[1] * (3f * it2 * t) +
               CurveCoordinates[2] * (3f * it * t2) +
               CurveCoordinates[3] * t3;
    }

    private void RebuildMeshCollider(MeshCollider meshCollider)
    {
        // Uses the mesh field, so this must follow the build call that set it.
        meshCollider.sharedMesh = mesh;
        // The material is chosen by this generator's name, with Asphalt tested first; a name
        // containing neither keeps the collider's existing material.
        if (this.name.Contains("Asphalt"))
        {
            meshCollider.material = asphaltMaterial;
        }
        else
        if (this.name.Contains("Wall"))
        {
            if (imLowWall)
            {
                meshCollider.material = lowWallMaterial;
                // Low walls also get a tag, which the wall branch for ordinary walls leaves
                // unchanged.
                meshCollider.gameObject.tag = "SideWallSounds";
            }
            else
            {
                meshCollider.material = wallMaterial;
            }
        }
    }

    private void DivideFrontBack()
    {
        scaledVertices.Clear();
        beginEndIndexes.Clear();
        beginInd.Clear();
        endInd.Clear();
        beginDebugList.Clear();
        endDebugList.Clear();
        DivideBeginDebugList.Clear();
        DivideEndDebugList.Clear();

        // The template is read fresh on each build, so edits to the source mesh take effect on the
        // next pass.
        sourceMesh = sourceFilter.sharedMesh;
        sourceVertices = sourceMesh.vertices;
        sourceRendBox = sourceMesh.bounds;

        // Depth range of the template along z, used only to decide which cap each vertex joins.
        float minZ = sourceVertices[0].z;
        float maxZ = sourceVertices[0].z;
        for (int i = 1; i < sourceVertices.Length; i++)
        {
            if (sourceVertices[i].z < minZ)
            {
                minZ = sourceVertices[i].z;
            }
            else if (sourceVertices[i].z > maxZ)
            {
                maxZ = sourceVertices[i].z;
            }
        }

        for (int i = 0; i < sourceVertices.Length; i++)
        {
            // Net effect per axis is (v - boundsCenter) * RoadWidth / 2. A vertex 3 units right of
            // centre lands 1.5 units right with RoadWidth 1, and 3 units right with RoadWidth 2.
            // An axis with zero extent (a flat template) gives 0 there.
            Vector3 normalizedVertices = new Vector3((sourceVertices[i].x - sourceRendBox.center.x) / Mathf.Max(sourceRendBox.extents.x, Mathf.Epsilon),
                                        (sourceVertices[i].y - sourceRendBox.center.y) / Mathf.Max(sourceRendBox.extents.y, Mathf.Epsilon),
                                        (sourceVertices[i].z - sourceRendBox.center.z) / Mathf.Max(sourceRendBox.extents.z, Mathf.Epsilon));
            Vector3 scaledVertex = new Vector3(CurveCoordinates[0].x + sourceRendBox.extents.x * RoadWidth / 2f * normalizedVertices.x,
                                                CurveCoordinates[0].y + sourceRendBox.extents.y * RoadWidth / 2f * normalizedVertices.y,
                                                CurveCoordinates[0].z + sourceRendBox.extents.z * RoadWidth / 2f * normalizedVertices.z);
            scaledVertices.Add(scaledVertex);
            // Begin wins when a vertex is near both ends, so a template shallower than
            // PointMatchEpsilon puts every vertex in the begin cap. The builders index
            // beginEndIndexes by vertex, so a vertex near neither end joins the nearer one.
            if (Mathf.Abs(sourceVertices[i].z - minZ) < PointMatchEpsilon || sourceVertices[i].z - minZ < maxZ - sourceVertices[i].z)
            {
                DivideBeginDebugList.Add(sourceVertices[i]);
                beginInd.Add(i);
                beginEndIndexes.Add(true);
            }
            else
            {
                DivideEndDebugList.Add(sourceVertices[i]);
                endInd.Add(i);
                beginEndIndexes.Add(false);
            }
        }
    }

    /// <summary>
    /// Lays one template copy per segment between points i and i + 1, moving begin-cap vertices to
    /// point i and end-cap vertices to point i + 1, so each copy stretches to fill its segment and
    /// meets the next copy at the shared point.
    /// </summary>
    private void BuildZoneMesh(GameObject NewElement, int fromPoint, int toPoint) // Ручная сборка зоны на поворотах
    {
        meshBuilder.Clear();
        Vertices.Clear();
        sourceTriangles.Clear();
        sourceNormals.Clear();
        normals.Clear();

        // Template normals are copied per vertex, but RecalculateNormals below replaces them once
        // the mesh exists.
        sourceNormals = sourceMesh.normals.ToList<Vector3>();
        sourceTriangles = sourceMesh.GetTriangles(0).ToList<int>();

        Vector3 diff;
        Quaternion rotation;
        // Each pass appends the full template, so the vertex count is segments × template
        // vertices; 5 segments of a 24-vertex template give 120.
        for (int i = fromPoint; i < toPoint; i++)//счет вершин и треугольников
        {
            for (int j = 0; j < sourceVertices.Length; j++)
            {
                Vector3 finalV;
                if (beginEndIndexes[j])
                {
                    // Undoing CurveCoordinates[0] leaves the scaled template offset; z is then
                    // forced onto the point, so each cap is flattened into a plane.
                    finalV.x = CurveCoordinates[i].x + scaledVertices[j].x - CurveCoordinates[0].x;
                    finalV.y = CurveCoordinates[i].y + scaledVertices[j].y - CurveCoordinates[0].y;
                    finalV.z = CurveCoordinates[i].z;
                    if (useMeshCorection)
                    {
                        finalV.x += meshCorection.x;
                        finalV.y += meshCorection.y;
                        finalV.z += meshCorection.z;
                    }

                    // The cap faces along the segment from i to i + 1, and the curve's own
                    // rotation at i is applied on top, rotating about point i.
                    diff = (CurveCoordinates[i + 1] - CurveCoordinates[i]).normalized;
                    rotation = default(Quaternion);
                    rotation.SetLookRotation(diff);
                    rotation = CurveCoordinatesRot[i] * rotation;
                    finalV = rotation * (finalV - CurveCoordinates[i]) + CurveCoordinates[i];
                    beginDebugList.Add(finalV);
                }
                else
                {
                    finalV.x = CurveCoordinates[i + 1].x + scaledVertices[j].x - CurveCoordinates[0].x;
                    finalV.y = CurveCoordinates[i + 1].y + scaledVertices[j].y - CurveCoordinates[0].y;
                    finalV.z = CurveCoordinates[i + 1].z;
                    if (useMeshCorection)
                    {
                        finalV.x += meshCorection.x;
                        finalV.y += meshCorection.y;
                        finalV.z += meshCorection.z;
                    }

                    // End caps face along the following segment, so this copy's end matches the
                    // next copy's begin at the same point; the last point takes the loop's first
                    // segment when closed, or the previous segment otherwise.
                    if (i + 1 < CurveCoordinates.Length - 1)
                    {
                        diff = (CurveCoordinates[i + 2] - CurveCoordinates[i + 1]).normalized;
                    }
                    else if (curve.ClosedLoop)
                    {
                        diff = (CurveCoordinates[1] - CurveCoordinates[0]).normalized;
                    }
                    else
                    {
                        diff = (CurveCoordinates[i] - CurveCoordinates[i - 1]).normalized;
                    }
                    rotation = default(Quaternion);
                    rotation.SetLookRotation(diff);
                    rotation = CurveCoordinatesRot[i + 1] * rotation;
                    finalV = rotation * (finalV - CurveCoordinates[i + 1]) + CurveCoordinates[i + 1];
                    endDebugList.Add(finalV);
                }
                Vertices.Add(finalV);
                normals.Add(sourceNormals[j]);
                if (sourceMesh.uv.Length == 0)
                {
                    Debug.LogError("Source mesh has not UV inside");
                }
                // The template's v is stretched by this segment's straight length: v 1 over a
                // 2.5-unit segment becomes 2.5.
                float lineLength = Vector3.Distance(CurveCoordinates[i], CurveCoordinates[i + 1]);
                float scaledY = sourceMesh.uv[j].y * lineLength;
                Vector2 UV = new Vector2(sourceMesh.uv[j].x, scaledY);
                meshBuilder.UVs.Add(UV);
            }
        }
        meshBuilder.Vertices.AddRange(Vertices);
        meshBuilder.Normals.AddRange(normals);
        // Copy k reuses the template's triangles with indices shifted by k × template vertices;
        // with 24 vertices, copy 2 adds 48.
        for (int k = 0; k < toPoint - fromPoint; k++)
        {
            for (int i = 0; i < sourceTriangles.Count - 2; i += 3)
            {
                int index1 = sourceTriangles[i] + k * sourceVertices.Length;
                int index2 = sourceTriangles[i + 1] + k * sourceVertices.Length;
                int index3 = sourceTriangles[i + 2] + k * sourceVertices.Length;
                // Only triangles whose three indices fall inside the built vertex list are kept.
                if (index3 < Vertices.Count && index2 < Vertices.Count && index1 < Vertices.Count)
                {
                    meshBuilder.AddTriangle(index1, index2, index3);
                }
            }
        }
        mesh = meshBuilder.CreateMesh();
        // Normals and bounds are recomputed from the bent vertices, since the copied template
        // normals do not follow the rotation.
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        mesh.name = "Code_MESH";
        // The element's filter shares the same mesh the collider gets from RebuildMeshCollider.
        NewElement.GetComponent<MeshFilter>().sharedMesh = mesh;
        NewElement.GetComponent<Renderer>().material = sourceMaterial;
    } // Ручная сборка зоны на поворотах

    /// <summary>
    /// Builds the same segment-by-segment sweep as BuildZoneMesh, with no mesh correction and a
    /// different v scaling.
    /// </summary>
    private void BuildRoadMesh(GameObject NewElement, int fromPoint, int toPoint) // Ручная сборка дороги
    {
        meshBuilder.Clear();
        Vertices.Clear();
        sourceTriangles.Clear();
        sourceNormals.Clear();
        normals.Clear();

        sourceNormals = sourceMesh.normals.ToList<Vector3>();
        sourceTriangles = sourceMesh.GetTriangles(0).ToList<int>();

        int vertexCount = sourceVertices.Length;
        int curveCoordinatesCount = CurveCoordinates.Length;

        Vector3 diff;
        Quaternion rotation;
        for (int i = fromPoint; i < toPoint; i++)//счет вершин и треугольников
        {
            for (int j = 0; j < vertexCount; j++)
            {
                Vector3 finalV;
                if (beginEndIndexes[j])
                {
                    finalV.x = CurveCoordinates[i].x + scaledVertices[j].x - CurveCoordinates[0].x;
                    finalV.y = CurveCoordinates[i].y + scaledVertices[j].y - CurveCoordinates[0].y;
                    finalV.z = CurveCoordinates[i].z;
                    diff = (CurveCoordinates[i + 1] - CurveCoordinates[i]).normalized;
                    rotation = default(Quaternion);
                    rotation.SetLookRotation(diff);
                    rotation = CurveCoordinatesRot[i] * rotation;
                    finalV = rotation * (finalV - CurveCoordinates[i]) + CurveCoordinates[i];
                    beginDebugList.Add(finalV);
                }
                else
                {
                    finalV.x = CurveCoordinates[i + 1].x + scaledVertices[j].x - CurveCoordinates[0].x;
                    finalV.y = CurveCoordinates[i + 1].y + scaledVertices[j].y - CurveCoordinates[0].y;
                    finalV.z = CurveCoordinates[i + 1].z;
                    if (i+1 < CurveCoordinates.Length-1)
                    {
                        diff = (CurveCoordinates[i + 2] - CurveCoordinates[i + 1]).normalized;
                    }
                    else if (curve.ClosedLoop)
                    {
                        diff = (CurveCoordinates[1] - CurveCoordinates[0]).normalized;
                    }
                    else
                    {
                        diff = (CurveCoordinates[i] - CurveCoordinates[i-1]).normalized;
                    }
                    rotation = default(Quaternion);
                    rotation.SetLookRotation(diff);
                    rotation = CurveCoordinatesRot[i + 1] * rotation;
                    finalV = rotation * (finalV - CurveCoordinates[i + 1]) + CurveCoordinates[i + 1];
                    endDebugList.Add(finalV);
                }
                Vertices.Add(finalV);
                normals.Add(sourceNormals[j]);
                if (sourceMesh.uv.Length == 0)
                {
                    Debug.LogError("Source mesh has not UV inside");
                }
                float lineLength = sampledLengths.Sample(i);
                // v is divided by the number of curve points rather than by segment length: with
                // 40 points, a template v of 1 becomes 0.025.
                Vector2 UV = new Vector2(sourceMesh.uv[j].x, sourceMesh.uv[j].y / curveCoordinatesCount);
                meshBuilder.UVs.Add(UV);
            }
        }
        meshBuilder.Vertices.AddRange(Vertices);
        meshBuilder.Normals.AddRange(normals);
        // Triangles are offset per copy exactly as in BuildZoneMesh.
        for (int k = 0; k < toPoint - fromPoint; k++)
        {
            for (int i = 0; i < sourceTriangles.Count - 2; i += 3)
            {
                int index1 = sourceTriangles[i] + k * sourceVertices.Length;
                int index2 = sourceTriangles[i + 1] + k * sourceVertices.Length;
                int index3 = sourceTriangles[i + 2] + k * sourceVertices.Length;
                if (index3 < Vertices.Count && index2 < Vertices.Count && index1 < Vertices.Count)
                {
                    meshBuilder.AddTriangle(index1, index2, index3);
                }
            }
        }
        mesh = meshBuilder.CreateMesh();
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        mesh.name = "Code_MESH";
        NewElement.GetComponent<MeshFilter>().sharedMesh = mesh;
        NewElement.GetComponent<Renderer>().material = sourceMaterial;
    }// Ручная сборка дороги

}//CurveMeshGenerator
