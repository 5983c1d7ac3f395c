// Stand-in for PathCreation (Path Creator): PathCreator, VertexPath and the example PathFollower (see README).
using System.Collections.Generic;
using UnityEngine;

namespace PathCreation
{
    public enum EndOfPathInstruction { Loop, Reverse, Stop }

    // A path through points joined by straight segments (the stand-in has no Bezier editor).
    public class VertexPath
    {
        readonly Vector3[] points;
        readonly float[] distances;

        public VertexPath(Vector3[] points, bool isClosedLoop)
        {
            var list = new List<Vector3>(points);
            if (isClosedLoop && list.Count > 1) list.Add(list[0]);
            this.points = list.ToArray();
            distances = new float[this.points.Length];
            for (int i = 1; i < this.points.Length; i++) distances[i] = distances[i - 1] + Vector3.Distance(this.points[i - 1], this.points[i]);
            isClosed = isClosedLoop;
        }

        public bool isClosed { get; }
        public float length => distances.Length > 0 ? distances[distances.Length - 1] : 0f;

        float Wrap(float d, EndOfPathInstruction end)
        {
            if (length <= 0f) return 0f;
            switch (end)
            {
                case EndOfPathInstruction.Loop: return Mathf.Repeat(d, length);
                case EndOfPathInstruction.Reverse: return Mathf.PingPong(d, length);
                default: return Mathf.Clamp(d, 0f, length);
            }
        }

        int Segment(float d)
        {
            int i = 1;
            while (i < distances.Length - 1 && distances[i] < d) i++;
            return i;
        }

        public Vector3 GetPointAtDistance(float dst, EndOfPathInstruction endOfPathInstruction = EndOfPathInstruction.Loop)
        {
            if (points.Length < 2) return points.Length == 1 ? points[0] : Vector3.zero;
            float d = Wrap(dst, endOfPathInstruction);
            int i = Segment(d);
            float seg = distances[i] - distances[i - 1];
            return Vector3.Lerp(points[i - 1], points[i], seg > 0f ? (d - distances[i - 1]) / seg : 0f);
        }

        /// <summary>
        /// This gives the straight direction of the segment that holds the distance, with no
        /// blending between segments; Path Creator interpolates the stored tangents between
        /// vertices.
        /// </summary>
        public Vector3 GetDirectionAtDistance(float dst, EndOfPathInstruction endOfPathInstruction = EndOfPathInstruction.Loop)
        {
            if (points.Length < 2) return Vector3.forward;
            int i = Segment(Wrap(dst, endOfPathInstruction));
            return (points[i] - points[i - 1]).normalized;
        }

        /// <summary>
        /// Up is always world up here, whereas Path Creator's rotation also follows the path's
        /// normals.
        /// </summary>
        public Quaternion GetRotationAtDistance(float dst, EndOfPathInstruction endOfPathInstruction = EndOfPathInstruction.Loop) =>
            Quaternion.LookRotation(GetDirectionAtDistance(dst, endOfPathInstruction), Vector3.up);
    }

    public class PathCreator : MonoBehaviour
    {
        public VertexPath path { get; set; }
    }
}

namespace PathCreation.Examples
{
    public class PathFollower : MonoBehaviour
    {
        public PathCreator pathCreator;
        public EndOfPathInstruction endOfPathInstruction;
        public float speed = 5f;
        public float distanceTravelled;
        bool paused;

        public void Pause() => paused = true;
        public void Resume() => paused = false;

        void Update()
        {
            if (paused || pathCreator == null || pathCreator.path == null) return;
            distanceTravelled += speed * Time.deltaTime;
            transform.position = pathCreator.path.GetPointAtDistance(distanceTravelled, endOfPathInstruction);
            transform.rotation = pathCreator.path.GetRotationAtDistance(distanceTravelled, endOfPathInstruction);
        }
    }
}
