/*
 * Declares only fields for resolution scaling: a frame counter, CPU and GPU frame times, a
 * FrameTiming buffer, 0.8 minimum scales and 0.01 steps.
 */
using UnityEngine;

public class DynamicResolutionTest : MonoBehaviour
{


    uint m_frameCount = 0;
    const uint kNumFrameTimings = 2;
    double m_gpuFrameTime;
    double m_cpuFrameTime;

    FrameTiming[] frameTimings = new FrameTiming[3];

    float minResolutionWidthScale = 0.8f;
    float minResolutionHeightScale = 0.8f;

    float scaleWidthIncrement = 0.01f;
    float scaleHeightIncrement = 0.01f;

    float m_widthScale = 1f;
    float m_heightScale = 1f;

}
