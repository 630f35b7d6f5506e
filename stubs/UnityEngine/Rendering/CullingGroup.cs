// Stand-in for UnityEngine.CullingGroup and BoundingSphere: with no renderer there is no view to cull against, so every sphere is visible.
using System;

namespace UnityEngine
{
    public struct BoundingSphere
    {
        public Vector3 position;
        public float radius;
    }

    public class CullingGroup : IDisposable
    {
        private BoundingSphere[] m_Spheres;
        private int m_Count;

        public Camera targetCamera { get; set; }

        public void SetBoundingSpheres(BoundingSphere[] array) => m_Spheres = array;

        public void SetBoundingSphereCount(int count) => m_Count = count;

        public bool IsVisible(int index) => true;

        public void Dispose()
        {
            m_Spheres = null;
            m_Count = 0;
            targetCamera = null;
        }
    }
}
