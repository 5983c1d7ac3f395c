/*
 * Samples a Catmull-Rom style curve through this object's child transforms, in local space, for
 * the mesh generator to consume. While updateMode is set, each Update sizes CurveCoordinates,
 * CurveCoordinatesRot and the tangents to CurveResolution samples per segment and fills them,
 * drawing debug lines as it goes. Rotations at each sample blend the two neighbouring control
 * rotations. OnValidate refreshes Points from the children and can place start and finish line
 * transforms using the arrays from the last Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class GeneratorCurve : MonoBehaviour
{
    [Header("Curve Generator:")]
    [SerializeField] private bool updateMode;

    [Range(2, 100)]
    [SerializeField] private int CurveResolution = 2;

    [SerializeField]
    public bool ClosedLoop;

    private Color lineColor = Color.white;

    [Header("Start/Finish line setter:")]
    [SerializeField] bool setStartLine;
    [SerializeField] private Transform startLinePrefab;
    [SerializeField] private Transform finishLinePrefab;

    [Header("AutoFilled:")]
    public Vector3[] CurveCoordinates;
    public Quaternion[] CurveCoordinatesRot;
    private Vector3[] Tangents;
    [SerializeField]
    public int PointsToMake;

    public List<Transform> Points = new List<Transform>() { };

    [SerializeField]
    private LineRenderer lineRenderer;
    void OnValidate()
    {
        Points = transform.GetAllChildren();

        // One-shot toggle that reads CurveCoordinates from the last Update, so curve update mode
        // must have run first. Both lines face back along the curve, against the direction of
        // travel, and a closed loop places no finish line. The curve is in this object's space.
        if (setStartLine)
        {
            setStartLine = false;
            Vector3 direction;
            if (startLinePrefab != null)
            {
                startLinePrefab.position = transform.TransformPoint(CurveCoordinates[0]);
                direction = (CurveCoordinates[0] - CurveCoordinates[1]).normalized;
                Quaternion rotB = default(Quaternion);
                rotB.SetLookRotation(direction);
                startLinePrefab.rotation = transform.rotation * rotB * CurveCoordinatesRot[0];
            }
            if (ClosedLoop == false && finishLinePrefab != null)
            {
                finishLinePrefab.position = transform.TransformPoint(CurveCoordinates[CurveCoordinates.Length - 1]);
                direction = (CurveCoordinates[CurveCoordinates.Length - 2] - CurveCoordinates[CurveCoordinates.Length - 1]).normalized;
                Quaternion rotB = default(Quaternion);
                rotB.SetLookRotation(direction);
                finishLinePrefab.rotation = transform.rotation * rotB * CurveCoordinatesRot[CurveCoordinates.Length - 1];
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (updateMode)
        {

            PointsToMake = 0;
            if (ClosedLoop)
            {
                PointsToMake = CurveResolution * Points.Count;
            }
            else
            {
                PointsToMake = CurveResolution * (Points.Count - 1);
            }
            CurveCoordinates = new Vector3[PointsToMake];
            Tangents = new Vector3[PointsToMake * 2];
            CurveCoordinatesRot = new Quaternion[PointsToMake];

            Vector3 p0, d0;
            Quaternion q0;

            Vector3 p1, d1;
            Quaternion q1;
            // An open curve has Points.Count - 1 segments; a closed loop has one more, wrapping
            // back to point 0.
            int limit = ClosedLoop ? 0 : 1;
            for (int current = 0; current < Points.Count - limit; current++)
            {
                p0 = Points[current].localPosition;
                q0 = Points[current].localRotation;
                if (ClosedLoop && current == Points.Count - limit - 1)
                {
                    p1 = Points[0].localPosition;
                    q1 = Points[0].localRotation;
                }
                else
                {
                    p1 = Points[current + 1].localPosition;
                    q1 = Points[current + 1].localRotation;
                }
                if (current == 0)
                {
                    // Start tangent: half the span between the neighbouring points, or the plain
                    // chord p1 - p0 at the open start.
                    d0 = ClosedLoop ? 0.5f * (p1 - Points[Points.Count-1].localPosition) : p1 - p0;
                }
                else
                {
                    d0 = 0.5f * (p1 - Points[current - 1].localPosition);
                }
                if (ClosedLoop)
                {
                    if (current == Points.Count - 1)
                    {
                        // End tangent is half of the point after p1 minus p0, indexed modulo the
                        // count; with 4 closed points and current 3 it reads point 1.
                        d1 = 0.5f * (Points[(current + 2) % Points.Count].localPosition - p0);
                    }
                    else if (current == 0)
                    {
                        d1 = 0.5f * (Points[current + 2].localPosition - p0);
                    }
                    else
                    {
                        d1 = 0.5f * (Points[(current + 2) % Points.Count].localPosition - p0);
                    }
                } 
                else
                {
                    if (current < Points.Count - 2)
                    {
                        d1 = 0.5f * (Points[(current + 2) % Points.Count].localPosition - p0);
                    }
                    else
                    {
                        // The open curve's final segment uses its own chord as the end tangent.
                        d1 = p1 - p0;
                    }
                }
                Vector3 p;
                float t;

                float resStep = 1f / CurveResolution;
                // Only the final segment reaches t = 1; the others stop one step short because the
                // next segment's t = 0 sample lands on that point. Resolution 4 gives 0, 0.25,
                // 0.5, 0.75, and on the last segment 0, 1/3, 2/3, 1.
                if (current == Points.Count - limit - 1)
                {
                    resStep = 1f / (CurveResolution - 1);
                }
                for (int i = 0; i < CurveResolution; i++)
                {
                    t = i * resStep;

                    Quaternion currQ = Quaternion.Lerp(q0, q1, t);

                    p = CatmullRom.Interpolate(p0, p1, d0, d1, t, out Vector3 np);
                    // Sample i of segment current is stored at current × CurveResolution + i,
                    // filling the array contiguously.
                    CurveCoordinates[(current * CurveResolution) + i] = p;
                    Tangents[(current * CurveResolution) + i] = np;
                    Vector3 end = p + (Vector3.Cross(np, Vector3.up).normalized);
                    Vector3 start = p - (Vector3.Cross(np, Vector3.up).normalized);
                    Debug.DrawLine(transform.TransformPoint(currQ * (end - p) + p), transform.TransformPoint(currQ * (start - p) + p), Color.red);
                    CurveCoordinatesRot[(current * CurveResolution) + i] = currQ;
                }
            } 
            // Joins consecutive samples into a world-space polyline drawn in lineColor.
            for (int i = 0; i < CurveCoordinates.Length - 1; i++)
            {
                Debug.DrawLine(transform.TransformPoint(CurveCoordinates[i]), transform.TransformPoint(CurveCoordinates[i + 1]), lineColor);
            }
        }
    }//Update
}//CurveGenerator
