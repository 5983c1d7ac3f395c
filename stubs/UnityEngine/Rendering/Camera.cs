// Stand-in for UnityEngine's Camera: state plus a real pinhole projection; nothing is drawn (see README).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Stores camera settings and maps points between world, viewport and screen space with a
    /// pinhole or orthographic projection built from the transform, field of view and viewport
    /// rect; SeesBounds tests a box against the view volume, the culling mask and per-layer cull
    /// distances.
    /// </summary>
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        float m_Fov = 60f;

        public float fieldOfView { get { return m_Fov; } set { m_Fov = Mathf.Clamp(value, 1e-05f, 179f); } }
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public float[] layerCullDistances { get { return (float[])m_LayerCull.Clone(); } set { m_LayerCull = (float[])value.Clone(); } }
        float[] m_LayerCull = new float[32];
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;

        // Viewport rectangle in 0-1 screen units (split screen), clipped to the screen as Unity does.
        public Rect rect
        {
            get { return m_Rect; }
            set
            {
                float x0 = Mathf.Clamp01(value.xMin), y0 = Mathf.Clamp01(value.yMin), x1 = Mathf.Clamp01(value.xMax), y1 = Mathf.Clamp01(value.yMax);
                m_Rect = new Rect(x0, y0, Mathf.Max(0f, x1 - x0), Mathf.Max(0f, y1 - y0));
            }
        }
        Rect m_Rect = new Rect(0f, 0f, 1f, 1f);

        public Vector2 sensorSize { get; set; } = new Vector2(36f, 24f);
        // Physical camera: the focal length and the vertical field of view are two views of one value.
        public float focalLength
        {
            get { return sensorSize.y * 0.5f / Mathf.Tan(m_Fov * 0.5f * Mathf.Deg2Rad); }
            set { fieldOfView = 2f * Mathf.Atan(sensorSize.y * 0.5f / value) * Mathf.Rad2Deg; }
        }

        public int pixelWidth { get { return Math.Max(1, (int)(m_Rect.width * Screen.width)); } }
        public int pixelHeight { get { return Math.Max(1, (int)(m_Rect.height * Screen.height)); } }
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }
        public Rect pixelRect { get { return new Rect(m_Rect.x * Screen.width, m_Rect.y * Screen.height, pixelWidth, pixelHeight); } }

        // Every enabled camera on an active object, lowest depth first.
        public static Camera[] allCameras
        {
            get
            {
                var list = new List<Camera>();
                foreach (var c in FindObjectsOfType<Camera>()) if (c.isActiveAndEnabled) list.Add(c);
                list.Sort((a, b) => a.depth.CompareTo(b.depth));
                return list.ToArray();
            }
        }
        public static int allCamerasCount { get { return allCameras.Length; } }

        // The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var c in allCameras) if (c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, where Render draws the camera's view into its
        /// target at once.
        /// </summary>
        public void Render() { }

        Vector3 ToCamera(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }
        Vector3 FromCamera(Vector3 local) { return transform.position + transform.rotation * local; }
        float HalfHeightAt(float z) { return orthographic ? orthographicSize : z * Mathf.Tan(m_Fov * 0.5f * Mathf.Deg2Rad); }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = ToCamera(position);
            float hh = HalfHeightAt(p.z), hw = hh * aspect;
            if (Mathf.Abs(hh) < 1e-12f) return new Vector3(0.5f, 0.5f, p.z);
            return new Vector3(0.5f + 0.5f * p.x / hw, 0.5f + 0.5f * p.y / hh, p.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hh = HalfHeightAt(position.z), hw = hh * aspect;
            return FromCamera(new Vector3((position.x - 0.5f) * 2f * hw, (position.y - 0.5f) * 2f * hh, position.z));
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 dir = orthographic ? transform.rotation * Vector3.forward : near - transform.position;
            return new Ray(near, dir.normalized);
        }

        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

        // Whether a world box reaches into the view volume (corners against the frustum planes) and the culling mask.
        internal bool SeesBounds(Bounds b, int layer)
        {
            if ((cullingMask & (1 << layer)) == 0) return false;
            float far = farClipPlane;
            float d = m_LayerCull[layer & 31];
            if (d > 0f) far = Mathf.Min(far, d);
            bool allLeft = true, allRight = true, allBelow = true, allAbove = true, allNear = true, allFar = true;
            for (int i = 0; i < 8; i++)
            {
                var c = new Vector3((i & 1) == 0 ? b.min.x : b.max.x, (i & 2) == 0 ? b.min.y : b.max.y, (i & 4) == 0 ? b.min.z : b.max.z);
                Vector3 v = WorldToViewportPoint(c);
                bool behind = v.z <= 0f;
                allNear &= v.z < nearClipPlane;
                allFar &= v.z > far;
                allLeft &= !behind && v.x < 0f;
                allRight &= !behind && v.x > 1f;
                allBelow &= !behind && v.y < 0f;
                allAbove &= !behind && v.y > 1f;
            }
            return !(allNear || allFar || allLeft || allRight || allBelow || allAbove);
        }
    }
}
