using UnityEngine;

namespace Assets.Scripts.AI
{
    /// <summary>
    /// One cross-section of the route, running from LeftEdge to RightEdge, for a car at CurrentPos.
    /// </summary>
    public struct RoutePositionSlice
    {
        /** @brief Position on the slice */
        public Vector3 Position;

        /** @brief Directions on the slice */
        public Vector3 Direction;
        
        public Vector3 LeftEdge;

        public Vector3 RightEdge;

        public Vector3 EvadeVector;

        public Vector3 CurrentPos;

        public Vector3 ClosestPoint;

        public Quaternion Rotation;

        public float MaxWanderDistance;

        /** @brief Constructor */
        public RoutePositionSlice(Vector3 position,
                                  Vector3 direction,
                                  Vector3 leftEdge,
                                  Vector3 rightEdge,
                                  Vector3 evadeVector,
                                  Vector3 currentPos,
                                  Quaternion rot, 
                                  float maxWanderDistance)
        {
            Position = position;
            Direction = direction;
            LeftEdge = leftEdge;
            RightEdge = rightEdge;
            EvadeVector = evadeVector;
            CurrentPos = currentPos;
            // A struct constructor must assign every field before it can call an instance method.
            // This placeholder is set here and then replaced by the value computed two lines down.
            ClosestPoint = position;
            Rotation = rot;
            MaxWanderDistance = maxWanderDistance;

            // Find the closest point on this edge - or at least a point on the line 
            ClosestPoint = this.GetClosestPointOnSlice(currentPos);

            // update the direction - this should now be oriented to
            // the closest point on the edge rather than the centre like it was set to
            Direction = (ClosestPoint - this.CurrentPos).normalized;
        }

        /// <summary>
        ///  gets the closest point on the slice either leftEdge - RightEdge
        /// </summary>
        public Vector3 GetClosestPointOnSlice(Vector3 position)
        {
            // Projects the point onto the left-to-right edge and clamps the result to that
            // segment. Example: with LeftEdge at (0,0,0) and RightEdge at (10,0,0), a point at x =
            // -3 gives 0 and returns LeftEdge, and a point at x = 14 gives 10 and returns
            // RightEdge.
            Vector3 LtoR = this.RightEdge - this.LeftEdge;
            float Dist = LtoR.magnitude;
            // If both edges are the same point, this becomes a zero vector and Dist is 0, so the
            // method returns LeftEdge.
            LtoR.Normalize();
            float ProjOntoOne = Vector3.Dot(position - LeftEdge, LtoR);
            if (ProjOntoOne < 0)
                ProjOntoOne = 0;

            if (ProjOntoOne > Dist)
                ProjOntoOne = Dist;

            // Draws the slice for debugging only. It does not change the result.
            Debug.DrawLine(LeftEdge, RightEdge, Color.magenta);

            return LeftEdge + LtoR * ProjOntoOne;
        }
    }
}
