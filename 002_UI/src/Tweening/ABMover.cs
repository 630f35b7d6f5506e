using EditorExtensions.Attributes;
using UnityEngine;

namespace Tweening
{
    /// <summary>
    /// Moves the target between the positions of PointA and PointB; PointB can be retargeted at
    /// run time.
    /// </summary>
    public class ABMover : ABTweener
    {
        [SerializeField] [RootOnly] private Transform _target;
        [SerializeField] [RequireInput] private Transform _pointA;
        [SerializeField] private Transform _pointB;

        public Transform PointB
        {
            set => _pointB = value;
        }

        protected override void Apply(float t)
        {
            _target.position = Vector3.LerpUnclamped(_pointA.position, _pointB.position, t);
        }
    }
}
