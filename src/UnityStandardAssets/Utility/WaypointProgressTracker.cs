using Assets.Scripts.AI;
using SGP;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

namespace UnityStandardAssets.Utility
{
    /// <summary>
    /// Follows a car's progress along the race's WaypointCircuit: lap and share of the lap (counted
    /// from the start/finish line), the route slices and target the bots steer by, the point a reset
    /// puts the car back on, wrong-way driving, and the checkpoints visited this lap. Every physics
    /// tick it reports the distance to GameState, which orders the race from it.
    /// </summary>
    public class WaypointProgressTracker : MonoBehaviour
    {
        [SerializeField] private WaypointCircuit circuit;
        // Extra look-ahead per m/s of speed, added to the circuit's medium and far sight distances.
        [SerializeField] private float mediumSightPerSpeed = 0.5f;
        [SerializeField] private float farSightPerSpeed = 1f;
        // Seconds of driving against the route before the car counts as going the wrong way.
        [SerializeField] private float wrongWayTime = 1.5f;

        public Transform Target;

        public float LapProgress { get; private set; }
        public int Lap { get; private set; }
        public float CircutLength { get { return circuit.Length; } }
        public bool IsWrongWay { get; private set; }
        public WaypointCircuit.RoutePoint LastPoint { get; private set; }
        public RoutePositionSlice CloseSlice { get; private set; }
        public RoutePositionSlice MediumSlice { get; private set; }
        public RoutePositionSlice FarSlice { get; private set; }

        private CarController car;
        private Rigidbody rb;
        private float progressDistance;
        private float lapStartDistance;
        private float wrongWayTimer;
        private bool isRegistered;
        private bool[] visitedCheckpoints = new bool[0];

        private void Awake()
        {
            car = GetComponent<CarController>();
            rb = GetComponent<Rigidbody>();
            // The bots read Target in their Start, so it exists from Awake on; it lives in world
            // space, not under the car.
            if (Target == null)
            {
                Target = new GameObject(name + " Target").transform;
            }
        }

        private void Start()
        {
            if (circuit == null)
            {
                circuit = car.GameState.Circuit;
            }
            // The lap starts at the start/finish line; without one it starts at the first waypoint.
            Object[] lines = FindObjectsOfType(typeof(StartFinishLine));
            lapStartDistance = lines.Length > 0 ? ClosestRouteDistance(((StartFinishLine)lines[0]).transform.position) : 0f;
            // A car placed behind the line is still on lap 0: crossing the line starts lap 1.
            float fromLine = Mathf.Repeat(ClosestRouteDistance(transform.position) - lapStartDistance, circuit.Length);
            progressDistance = lapStartDistance + (fromLine > circuit.Length * 0.5f ? fromLine - circuit.Length : fromLine);
            ResetCheckpoints();
            UpdateProgress();
            TickingMachine.FixedTick += NewFixedUpdate;
        }

        private void OnDestroy()
        {
            TickingMachine.FixedTick -= NewFixedUpdate;
            if (Target != null)
            {
                Destroy(Target.gameObject);
            }
        }

        private void NewFixedUpdate(float deltaTime)
        {
            UpdateProgress();
            UpdateWrongWay(deltaTime);
            if (IsRegistered())
            {
                car.GameState.UpdateCarDistance(ref car, Lap, LapProgress);
            }
        }

        /// <summary>
        /// Moves the progress point to the route point nearest the car: each step projects the car
        /// on the route's heading there, at most 10 units at a time.
        /// </summary>
        private void UpdateProgress()
        {
            Vector3 position = transform.position;
            for (int i = 0; i < 4; i++)
            {
                WaypointCircuit.RoutePoint point = circuit.GetRoutePoint(progressDistance);
                progressDistance += Mathf.Clamp(Vector3.Dot(position - point.position, point.direction), -10f, 10f);
            }
            float fromLine = (progressDistance - lapStartDistance) / circuit.Length;
            Lap = Mathf.FloorToInt(fromLine) + 1;
            LapProgress = fromLine - (Lap - 1);
            LastPoint = circuit.GetRoutePoint(progressDistance);

            float speed = rb.velocity.magnitude;
            CloseSlice = MakeSlice(progressDistance);
            MediumSlice = MakeSlice(progressDistance + circuit.MediumSightDistance + speed * mediumSightPerSpeed);
            FarSlice = MakeSlice(progressDistance + circuit.FarSightDistance + speed * farSightPerSpeed);
            Target.position = MediumSlice.Position;
            Target.rotation = MediumSlice.Rotation;
        }

        private RoutePositionSlice MakeSlice(float distance)
        {
            WaypointCircuit.RoutePoint point = circuit.GetRoutePoint(distance);
            float halfWidth = circuit.GetRouteWide(distance);
            Vector3 right = Vector3.Cross(Vector3.up, point.direction).normalized;
            // EvadeVector points left: the bots add it times a positive offset when the obstacle is
            // on their right.
            return new RoutePositionSlice(point.position, point.direction, point.position - right * halfWidth, point.position + right * halfWidth,
                -right, transform.position, Quaternion.LookRotation(point.direction, Vector3.up), halfWidth);
        }

        /// <summary>
        /// The car's velocity (its facing when nearly still) against the route's heading for
        /// wrongWayTime seconds turns wrong way on; any heading along the route turns it off.
        /// </summary>
        private void UpdateWrongWay(float deltaTime)
        {
            Vector3 heading = rb.velocity.magnitude > 2f ? rb.velocity.normalized : transform.forward;
            float along = Vector3.Dot(heading, LastPoint.direction);
            wrongWayTimer = along < -0.5f ? wrongWayTimer + deltaTime : 0f;
            bool wrongWay = IsWrongWay ? along <= 0f : wrongWayTimer > wrongWayTime;
            if (wrongWay != IsWrongWay)
            {
                IsWrongWay = wrongWay;
                car.ShowWrongWayText(wrongWay);
            }
        }

        private float ClosestRouteDistance(Vector3 position)
        {
            // The circuit measures its Length on its first route query.
            circuit.GetRoutePosition(0f);
            float length = circuit.Length;
            float step = Mathf.Max(1f, length / 1000f);
            float best = 0f;
            float bestSqr = float.MaxValue;
            for (float d = 0f; d < length; d += step)
            {
                float sqr = (circuit.GetRoutePosition(d) - position).sqrMagnitude;
                if (sqr < bestSqr)
                {
                    bestSqr = sqr;
                    best = d;
                }
            }
            return best;
        }

        // Only cars GameState has registered report their distance; it looks them up by CarID.
        private bool IsRegistered()
        {
            if (!isRegistered && car.GameState.CarsList != null)
            {
                for (int i = 0; i < car.GameState.CarsList.Count; i++)
                {
                    isRegistered |= car.GameState.CarsList[i].Car == car;
                }
            }
            return isRegistered;
        }

        /// <summary>
        /// True when the checkpoint is visited for the first time this lap.
        /// </summary>
        public bool VisitCheckpoint(int checkpointNr)
        {
            if (visitedCheckpoints[checkpointNr])
            {
                return false;
            }
            visitedCheckpoints[checkpointNr] = true;
            return true;
        }

        public bool AllCheckpointWasVisited()
        {
            for (int i = 0; i < visitedCheckpoints.Length; i++)
            {
                if (!visitedCheckpoints[i])
                {
                    return false;
                }
            }
            return true;
        }

        public void ResetCheckpoints()
        {
            visitedCheckpoints = new bool[car.GameState.CheckpointsNumber];
        }
    }
}
