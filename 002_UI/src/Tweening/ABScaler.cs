using EditorExtensions.Attributes;
using UnityEngine;

namespace Tweening
{
    /// <summary>
    /// Scales the target between the A and the B local scale.
    /// </summary>
    public class ABScaler : ABTweener
    {
        [SerializeField] [RootOnly] private Transform _target;
        [SerializeField] private Vector3 _scaleA = Vector3.zero;
        [SerializeField] private Vector3 _scaleB = Vector3.one;

        protected override void Apply(float t)
        {
            _target.localScale = Vector3.LerpUnclamped(_scaleA, _scaleB, t);
        }
    }
}
