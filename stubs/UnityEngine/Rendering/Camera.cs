// Stand-in for UnityEngine.Camera: renders nothing; keeps its lens settings and maps points between world, viewport and
// screen (Screen.width x Screen.height) with a plain pinhole (or orthographic) projection from its transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private static readonly List<Camera> s_Cameras = new List<Camera>();

        [SerializeField] private float m_FieldOfView = 60f;
        [SerializeField] private bool m_Orthographic;
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private float m_NearClipPlane = 0.3f;
        [SerializeField] private float m_FarClipPlane = 1000f;

        public Camera()
        {
            s_Cameras.Add(this);
        }

        /// <summary>The first live, enabled camera on an active GameObject tagged "MainCamera", in creation order.</summary>
        public static Camera main
        {
            get
            {
                s_Cameras.RemoveAll(c => c.m_Destroyed);
                foreach (var cam in s_Cameras)
                    if (cam.gameObject != null && cam.isActiveAndEnabled && cam.gameObject.CompareTag("MainCamera")) return cam;
                return null;
            }
        }

        /// <summary>Vertical field of view in degrees.</summary>
        public float fieldOfView
        {
            get => m_FieldOfView;
            set => m_FieldOfView = value;
        }

        public bool orthographic
        {
            get => m_Orthographic;
            set => m_Orthographic = value;
        }

        /// <summary>Half the vertical size of the view volume when orthographic.</summary>
        public float orthographicSize
        {
            get => m_OrthographicSize;
            set => m_OrthographicSize = value;
        }

        public float nearClipPlane
        {
            get => m_NearClipPlane;
            set => m_NearClipPlane = value;
        }

        public float farClipPlane
        {
            get => m_FarClipPlane;
            set => m_FarClipPlane = value;
        }

        private static float Aspect => Screen.height == 0 ? 1f : (float)Screen.width / Screen.height;

        // Half extents of the view at depth 'depth' along the camera's forward axis.
        private void HalfExtents(float depth, out float halfWidth, out float halfHeight)
        {
            halfHeight = m_Orthographic ? m_OrthographicSize : depth * (float)Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
            halfWidth = halfHeight * Aspect;
        }

        /// <summary>(0..1, 0..1) across the view, z = distance in front of the camera along its forward axis.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
            float depth = local.z;
            // A point in the camera's own plane has no perspective image; a tiny depth keeps the result finite.
            float d = m_Orthographic || Math.Abs(depth) > 1e-6f ? depth : (depth < 0f ? -1e-6f : 1e-6f);
            HalfExtents(d, out float hw, out float hh);
            return new Vector3(0.5f + 0.5f * local.x / hw, 0.5f + 0.5f * local.y / hh, depth);
        }

        /// <summary>The inverse of WorldToViewportPoint: z is the distance in front of the camera.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            HalfExtents(position.z, out float hw, out float hh);
            var local = new Vector3((position.x - 0.5f) * 2f * hw, (position.y - 0.5f) * 2f * hh, position.z);
            Transform t = transform;
            return t.position + t.rotation * local;
        }

        /// <summary>The inverse of WorldToScreenPoint: z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float w = Screen.width, h = Screen.height;
            return ViewportToWorldPoint(new Vector3(w == 0f ? 0f : position.x / w, h == 0f ? 0f : position.y / h, position.z));
        }
    }
}
