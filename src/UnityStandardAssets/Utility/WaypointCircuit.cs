/*
 * Turns an ordered loop of waypoint transforms into a closed track that can be queried by distance
 * along it. CachePositionsAndDistances copies the positions into arrays with cumulative distances,
 * adding a closing entry back at the first waypoint. GetRoutePosition, GetRoutePoint and
 * GetRouteWide search those arrays, wrap any distance onto one lap and interpolate within the
 * segment found. The cache and numPoints are filled when the scene manager raises LoadingConfirmed
 * and again on every gizmo draw. The circuit also registers itself with the GameState on the
 * object named TrackLogic.
 */
using System;
using UnityEngine;

namespace UnityStandardAssets.Utility
{
    public class WaypointCircuit : MonoBehaviour
    {
        [SerializeField] private GameState gamestate;
        /// <summary>
        /// Waypoint count used for the wrap-around index arithmetic in the route queries.
        /// </summary>
        private int numPoints;
        /// <summary>
        /// Waypoint positions plus one closing entry that repeats the first waypoint.
        /// </summary>
        private Vector3[] points;
        /// <summary>
        /// Entry k is the path length from waypoint 0 to entry k, so the last entry is the length
        /// of one lap.
        /// </summary>
        private float[] distances;
        /// <summary>
        /// One width per cached entry, sized by OnValidate. A zero at either end of a segment makes
        /// GetRouteWide return 4.
        /// </summary>
        [SerializeField] private float[] TrackWides;

        public WaypointList waypointList = new WaypointList();
        [SerializeField] private bool smoothRoute = true;
        public float editorVisualisationSubsteps = 100;
        [Range(5, 50)]
        [HideInInspector] public float MediumSightDistance = 10;
        [Range(10, 100)]
        [HideInInspector] public float FarSightDistance = 20;
        public float TrackWide = 4;

        /// <summary>
        /// Lap length. The route queries fill it from the last cumulative distance while it is
        /// still zero, and each gizmo draw recomputes it.
        /// </summary>
        public float Length { get; private set; }

        public Transform[] Waypoints { get { return waypointList.items; } }

        /// <summary>
        /// Scratch indices, factor and control points shared by GetRoutePosition and GetRouteWide;
        /// each query overwrites them.
        /// </summary>
        private int p0n;
        private int p1n;
        private int p2n;
        private int p3n;

        private float i;

        private Vector3 P0;
        private Vector3 P1;
        private Vector3 P2;
        private Vector3 P3;

        private void OnValidate()
        {
            if (TrackWides == null || TrackWides.Length < Waypoints.Length + 1)
            {
                // One width per cached point, which is the waypoint count plus one, each
                // defaulting to 4. This runs while the array is null or short of the waypoints
                // added since; the widths already set are kept.
                int setWides = TrackWides == null ? 0 : TrackWides.Length;
                Array.Resize(ref TrackWides, Waypoints.Length + 1);
                for (int i = setWides; i < TrackWides.Length; i++)
                {
                    TrackWides[i] = 4;
                }
            }
        }

        private void Awake()
        {
            // Subscribes to a static event that keeps a reference to this object until OnDestroy
            // removes it.
            WeldaVan.Application.MELMERENSceneManager.LoadingConfirmed += OnSceneLoaded;
        }

        private void OnDestroy()
        {
            WeldaVan.Application.MELMERENSceneManager.LoadingConfirmed -= OnSceneLoaded;
        }

        private void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene)
        {
            // Each confirmed load looks up the GameState again, registers this circuit and
            // rebuilds the cache from the current waypoint positions.
            var go = GameObject.Find("TrackLogic");

            if (go)
            {
                gamestate = go.GetComponent<GameState>();
                if (gamestate)
                {
                    gamestate.RegisterCircuit(this);
                }
            }

            // With one waypoint or none, the cache is not rebuilt, yet numPoints still takes the
            // waypoint count.
            if (Waypoints.Length > 1)
            {
                CachePositionsAndDistances();
            }

            numPoints = Waypoints.Length;
        }

        private void Start()
        {
            // Fallback registration when no GameState is assigned yet, either in the inspector or
            // by an earlier OnSceneLoaded.
            if (gamestate == null)
            {
                var go = GameObject.Find("TrackLogic");

                if (go)
                {
                    gamestate = go.GetComponent<GameState>();
                    if (gamestate)
                    {
                        gamestate.RegisterCircuit(this);
                    }
                }
            }
        }

        /// <summary>
        /// The direction is the normalized chord to a point 0.1 further on. Repeat in
        /// GetRoutePosition lets that point wrap past the end of the lap.
        /// </summary>
        public RoutePoint GetRoutePoint(float dist)
        {
            Vector3 p1 = GetRoutePosition(dist);
            Vector3 p2 = GetRoutePosition(dist + 0.1f);
            Vector3 delta = p2 - p1;
            return new RoutePoint(p1, delta.normalized);
        }

        public Vector3 GetRoutePosition(float dist)
        {
            int point = 0;

            if (Length == 0)
            {
                Length = distances[distances.Length - 1];
            }

            // Wraps onto one lap. With Length 40, a dist of 45 becomes 5 and a dist of -5 becomes
            // 35.
            dist = Mathf.Repeat(dist, Length);

            //Accurately acquire lap progress difference raning from 0 ~ 1 "i"
            while (distances[point] < dist)
            {
                ++point;
            }

            // point is the first entry at or past dist, so the segment runs from entry point-1 to
            // entry point; at dist 0, p1n wraps to the last waypoint. Four waypoints with
            // distances 0, 10, 20, 30, 40 and dist 25 give point 3, p1n 2, p2n 3 and i 0.5.
            p1n = ((point - 1) + numPoints) % numPoints;
            p2n = point;

            i = Mathf.InverseLerp(distances[p1n], distances[p2n], dist);
            if (smoothRoute)
            {
                // get indices for the four points.
                p0n = ((point - 2) + numPoints) % numPoints;
                // For dist 25, this picks points 1, 2, 3 and 0 as the four control points.
                p3n = (point + 1) % numPoints;

                // When dist lies in the closing segment, point equals numPoints. Wrapping p2n to 0
                // gives the same position as the closing entry.
                p2n = p2n % numPoints;

                // set up the four points.
                P0 = points[p0n];
                P1 = points[p1n];
                P2 = points[p2n];
                P3 = points[p3n];


                // perform the actual interpolation using I;
                return CatmullRom(P0, P1, P2, P3, i);
            }
            else
            {
                // The linear path can index the closing entry directly. A dist of 35 gives point 4
                // and i 0.5, so it blends halfway from points[3] to points[4], which equals
                // points[0].
                p1n = ((point - 1) + numPoints) % numPoints;
                p2n = point;

                return Vector3.Lerp(points[p1n], points[p2n], i);
            }
        }

        /// <summary>
        /// Finds the segment the same way as GetRoutePosition, then blends the two neighbouring
        /// widths linearly; widths 4 and 8 with i 0.5 give 6. Reaching the closing segment needs
        /// numPoints + 1 widths, which OnValidate keeps.
        /// </summary>
        public float GetRouteWide(float dist)
        {
            int point = 0;

            if (Length == 0)
            {
                Length = distances[distances.Length - 1];
            }

            dist = Mathf.Repeat(dist, Length);

            //Accurately acquire lap progress difference raning from 0 ~ 1 "i"
            while (distances[point] < dist)
            {
                ++point;
            }

            p1n = ((point - 1) + numPoints) % numPoints;
            p2n = point;

            i = Mathf.InverseLerp(distances[p1n], distances[p2n], dist);

            p1n = ((point - 1) + numPoints) % numPoints;
            p2n = point;

            if (TrackWides[p1n] != 0 && TrackWides[p2n] != 0)
            {
                return Mathf.Lerp(TrackWides[p1n], TrackWides[p2n], i);
            }
            else
            {
                return 4;
            }
        }

        //catmull-rom makes for smooth and gentle curves
        private Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float i)
        {// comments are no use here... it's the catmull-rom equation.
            // At i 0 the expression reduces to p1, and at i 1 it reduces to p2, so consecutive
            // segments meet exactly at the waypoints; p0 and p3 only shape the curve between them.
            return 0.5f * ((2 * p1) + (-p0 + p2) * i + (2 * p0 - 5 * p1 + 4 * p2 - p3) * i * i + (-p0 + 3 * p1 - 3 * p2 + p3) * i * i * i);
        }

        private void CachePositionsAndDistances()
        {
            // transfer the position of each point and distances (to the previous point) into arrays
            points = new Vector3[Waypoints.Length + 1];
            distances = new float[Waypoints.Length + 1];

            float accumulateDistance = 0;
            Transform point1;
            Transform point2;
            Vector3 p1;
            Vector3 p2;

            // The last pass, with i equal to the waypoint count, wraps to waypoint 0 and stores
            // the full lap length as the closing distance. Three waypoints 10 apart give distances
            // 0, 10, 20, 30.
            for (int i = 0; i < points.Length; ++i)
            {
                point1 = Waypoints[i % Waypoints.Length];
                point2 = Waypoints[(i + 1) % Waypoints.Length];
                // An entry whose waypoint or next waypoint is missing is skipped; it keeps a zero
                // position and distance and adds no length.
                if (point1 != null && point2 != null)
                {
                    p1 = point1.position;
                    p2 = point2.position;

                    points[i] = Waypoints[i % Waypoints.Length].position;
                    distances[i] = accumulateDistance;
                    accumulateDistance += (p1 - p2).magnitude;
                }
            }
        }

        private void OnDrawGizmos()
        {
            DrawGizmos(false);
        }

        private void OnDrawGizmosSelected()
        {
            DrawGizmos(true);
        }

        /// <summary>
        /// Position and direction pair returned by GetRoutePoint.
        /// </summary>
        public struct RoutePoint
        {
            public Vector3 position;
            public Vector3 direction;

            public RoutePoint(Vector3 position, Vector3 direction)
            {
                this.position = position;
                this.direction = direction;
            }
        }

        private void DrawGizmos(bool selected)
        {
            // Each draw recomputes numPoints, the cache and Length, so edited waypoints show at
            // once, and runtime queries afterwards use these values.
            waypointList.circuit = this;
            if (Waypoints.Length > 1)
            {
                numPoints = Waypoints.Length;

                CachePositionsAndDistances();
                Length = distances[distances.Length - 1];

                Gizmos.color = selected ? Color.yellow : new Color(1, 1, 0, 0.5f);
                Vector3 prev = Waypoints[0].position;
                Vector3 prev1 = Waypoints[0].position;
                Vector3 prev2 = Waypoints[0].position;
                Vector3 cross, edge;
                if (smoothRoute)
                {
                    // Samples the spline editorVisualisationSubsteps times, one unit ahead of each
                    // step. With Length 400 and 100 substeps, that is a sample every 4 units, and
                    // the line is then closed back to waypoint 0.
                    for (float dist = 0; dist < Length; dist += Length / editorVisualisationSubsteps)
                    {
                        Vector3 next = GetRoutePosition(dist + 1);
                        Gizmos.DrawLine(prev, next);
                        prev = next;
                    }
                    Gizmos.DrawLine(prev, Waypoints[0].position);

                    // Draws the edges offset across the travel direction, found by crossing it
                    // with world up, by the local width: red on one side, white on the other, and
                    // blue ticks 2 units further out. prev starts from the last sample of the loop
                    // above.
                    for (float dist = 0; dist < Length; dist += Length / editorVisualisationSubsteps)
                    {

                        Vector3 next = GetRoutePosition(dist + 1);
                        cross = Vector3.Cross(prev - next, Vector3.up).normalized;
                        edge = (next + cross * GetRouteWide(dist + 1f));
                        Gizmos.color = Color.red;
                        Gizmos.DrawLine(prev2, edge);
                        prev2 = edge;

                        edge = (next + -cross * GetRouteWide(dist + 1f));
                        Gizmos.color = Color.white;
                        Gizmos.DrawLine(prev1, edge);
                        prev1 = edge;

                        edge = (next + -cross * (GetRouteWide(dist + 1f) + 2f));
                        Gizmos.color = Color.blue;
                        Gizmos.DrawLine(prev1, edge);

                        edge = (next + cross * (GetRouteWide(dist + 1f) + 2f));
                        Gizmos.color = Color.blue;
                        Gizmos.DrawLine(prev2, edge);

                        prev = next;
                    }
                }
                else
                {
                    // Draws straight segments from each waypoint to the next, the last one back to
                    // the first.
                    for (int i = 0; i < Waypoints.Length; ++i)
                    {
                        var next = Waypoints[(i + 1) % Waypoints.Length].position;
                        Gizmos.DrawLine(prev, next);
                        prev = next;
                    }
                }

            }
        }

        /// <summary>
        /// Serializable holder for the waypoint transforms; circuit is set back to the owner in
        /// DrawGizmos.
        /// </summary>
        [Serializable]
        public class WaypointList
        {
            public WaypointCircuit circuit;
            public Transform[] items = new Transform[0];
        }
    }


}
