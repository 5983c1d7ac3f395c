// Stand-in for the Skidmarks asset: a ring of linked skid mark sections (see README).
using UnityEngine;

public class Skidmarks : MonoBehaviour
{
    public struct MarkSection
    {
        public Vector3 Pos, Normal;
        public float Intensity;
        public int LastIndex;
    }

    const int MAX_MARKS = 2048;
    const float GROUND_OFFSET = 0.02f;
    const float MIN_DISTANCE = 0.25f;

    readonly MarkSection[] marks = new MarkSection[MAX_MARKS];
    int markIndex;

    // Stand-in only: how many sections were laid (the ring keeps the last MAX_MARKS) and each one.
    public int MarkCount { get; private set; }
    public MarkSection GetMark(int index) => marks[index];

    // Returns the new section's index, to be passed back as lastIndex so the next section links to it;
    // a point too close to the last one lays nothing and returns lastIndex.
    public int AddSkidMark(Vector3 pos, Vector3 normal, float intensity, int lastIndex)
    {
        if (intensity <= 0f) return -1;
        intensity = Mathf.Min(intensity, 1f);
        pos += normal * GROUND_OFFSET;
        if (lastIndex >= 0 && (pos - marks[lastIndex].Pos).sqrMagnitude < MIN_DISTANCE * MIN_DISTANCE) return lastIndex;
        int index = markIndex;
        marks[index] = new MarkSection { Pos = pos, Normal = normal, Intensity = intensity, LastIndex = lastIndex };
        markIndex = (markIndex + 1) % MAX_MARKS;
        MarkCount++;
        return index;
    }
}
