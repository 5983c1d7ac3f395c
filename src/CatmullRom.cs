using UnityEngine;

/// <summary>
/// Cubic Hermite interpolation between two points with given end tangents (with Catmull-Rom
/// tangents, half the chord between the neighbours, this is a Catmull-Rom spline).
/// </summary>
public static class CatmullRom
{
    /// <summary>
    /// The point at t (0 to 1) from p0 with tangent t0 to p1 with tangent t1; tangent is the curve's
    /// derivative there.
    /// </summary>
    public static Vector3 Interpolate(Vector3 p0, Vector3 p1, Vector3 t0, Vector3 t1, float t, out Vector3 tangent)
    {
        float t2 = t * t;
        float t3 = t2 * t;

        tangent = (6f * t2 - 6f * t) * p0 + (3f * t2 - 4f * t + 1f) * t0 + (-6f * t2 + 6f * t) * p1 + (3f * t2 - 2f * t) * t1;

        return (2f * t3 - 3f * t2 + 1f) * p0 + (t3 - 2f * t2 + t) * t0 + (-2f * t3 + 3f * t2) * p1 + (t3 - t2) * t1;
    }
}
