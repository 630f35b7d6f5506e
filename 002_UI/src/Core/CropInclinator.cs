/*
 * Tilts crops inside this object's trigger volume, leaning each one by an angle that grows as it
 * nears the object's center, and straightens it again when it leaves. Start caches the maximum
 * angle and a bias from the game config. OnTriggerStay recomputes the rotation of each overlapping
 * crop on every physics step, and OnTriggerExit resets its local rotation to identity. Only
 * resources whose CanBeInclined is true are touched.
 */
using EditorExtensions.Attributes;
using HarvestResources;
using UnityEngine;

namespace Core
{
    [DisallowMultipleComponent]
    public class CropInclinator : MonoBehaviour
    {
        [FoldOutStart("Components", 5), SerializeField] private Collider m_InclinationArea;
        [SerializeField, Auto] private float _largerSideLength;
        [FoldOutEnd, SerializeField, RootOnly] private Transform _transform;

        public float LargerSideLength { get => _largerSideLength; set => _largerSideLength = value; }

        private float _configAngle;
        private float _configBias;

        private Vector3 v, center, cropPos;
        private float angle;
        
        /// <summary>
        /// Config is read only once here, so later changes to these config values do not reach an
        /// existing instance.
        /// </summary>
        private void Start()
        {
            var config = GameConfig.Instance.Harvest;
            _configAngle = config.MaxInclinationAngle;
            _configBias = config.InclinationBias;
        }

        private void OnTriggerStay(Collider other)
        {
            if (!other.TryGetComponent(out HarvestResource resource) || !resource.CanBeInclined)
                return;

            // Both positions are flattened to y = 0, so the distance and the lean direction depend
            // only on the horizontal offset.
            center = _transform.position;
            center.y = 0f;
            
            cropPos = resource.Position;
            cropPos.y = 0f;

            // Example: max angle 30, bias 0.1, side length 10 and a crop 2 units away give 30 *
            // Clamp01(1 - 0.2 + 0.1) = 27 degrees, and at 11 units the angle reaches 0.
            // LargerSideLength must be non-zero for this division.
            angle = _configAngle * Mathf.Clamp01(1f - Vector3.Distance(cropPos, center) / LargerSideLength + _configBias);
            // The axis is perpendicular to both the object's up vector and the horizontal
            // direction to the crop, so the crop leans along that direction.
            resource.SetRotation(Quaternion.AngleAxis(angle, Vector3.Cross(_transform.up, (cropPos - center).normalized)));
        }

        private void OnTriggerExit(Collider other)
        {
            if (!other.TryGetComponent(out HarvestResource resource) || !resource.CanBeInclined)
                return;
            
            // Exit resets through SetLocalRotation with identity, while the lean was applied
            // through SetRotation.
            resource.SetLocalRotation(Quaternion.identity);
        }
    }
}
