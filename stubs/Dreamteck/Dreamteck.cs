// Stand-in for Dreamteck Splines: SplineFollower (see README).
using UnityEngine;

namespace Dreamteck.Splines
{
    // The stand-in has no spline computer: the follower only keeps its follow state.
    public class SplineFollower : MonoBehaviour
    {
        public bool follow = true;
        public float followSpeed = 1f;
        public bool IsPaused { get; set; }
    }
}
