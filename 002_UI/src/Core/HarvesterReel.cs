/*
 * Shows a reel object, enables its collider and spins its transform while it is registered for
 * late updates. An optional scale tweener animates it. Awake hides the reel and stops it.
 * StartReel activates it and registers it only when CanRotate is set. StopReel or disabling the
 * component ends the rotation.
 */
using EditorExtensions.Attributes;
using Tweening;
using UnityEngine;
using UnityEngine.Serialization;
using UpdateSys;

namespace Core
{
    public class HarvesterReel : MonoBehaviour, ILateUpdatable
    {
        [FoldOutStart("Components", fontSize: 5, order: 0)] [SerializeField] [RequireInput]
        private GameObject _root;

        [SerializeField] [RequireInput] [FormerlySerializedAs("reelTransform")] protected Transform _reelTransform;
        [SerializeField] [RequireInput] [FormerlySerializedAs("reelCollider")] protected Collider _reelCollider;
        [FoldOutEnd] [SerializeField] protected ABTweener _scaleTweener;
        [SerializeField] [HideInInspector] private bool _hasTweener;
        [SerializeField] private bool _canRotate = true;

        [SerializeField] protected float reelRPM = 30.0f;
        [SerializeField] protected Vector3 rotationAxis = Vector3.right;

        private float _angle;

        #region Props

        public GameObject Root => _root;

        public bool CanRotate
        {
            get => _canRotate;
            set => _canRotate = value;
        }

        #endregion

        private void Awake()
        {
            // Runs in Awake so the reel starts hidden, with its collider off, until StartReel is
            // called.
            StopReel(hide: true);
        }

        private void OnDisable()
        {
            // Dropping the registration keeps a disabled reel from being driven; it spins again
            // only after another StartReel.
            UpdateSystem.StopLateUpdate(this);
        }

        /// <summary>
        /// Start reel and enable collider
        /// </summary>
        public void StartReel()
        {
            _root.SetActive(true);
            _reelCollider.enabled = true;
            if (CanRotate)
            {
                // CanRotate is read only here, so clearing it later does not stop a reel that is
                // already turning; StopReel does.
                UpdateSystem.StartLateUpdate(this);
            }
        }

        /// <summary>
        /// Stop rotation and disable collider, optionally hiding the reel
        /// </summary>
        public void StopReel(bool hide = false)
        {
            if (hide)
            {
                Hide();
            }

            UpdateSystem.StopLateUpdate(this);
            _reelCollider.enabled = false;
        }

        public void Hide()
        {
            _root.SetActive(false);
        }

        #region LateUpdate

        public void OnSystemLateUpdate(float deltaTime)
        {
            // Converts RPM to degrees per second: 30 RPM is half a turn per second, or 180 degrees
            // per second. The angle accumulates across frames, so the rotation is continuous.
            _angle += reelRPM / 60 * 360 * Time.deltaTime;
            _reelTransform.localRotation = Quaternion.AngleAxis(_angle, rotationAxis);
        }

        #endregion

        public void SetTweener(ABScaler tweener)
        {
            _scaleTweener = tweener;
            // Keeps the serialized flag in step with the assigned tweener, and clears it when the
            // tweener is null.
            _hasTweener = tweener != null;
        }

        public void SetCollider(Collider reelCollider)
        {
            _reelCollider = reelCollider;
        }

        public void SetRoot(GameObject root)
        {
            _root = root;
        }

        public void PlayScaleAnim()
        {
            // The flag comes with the tweener, from serialized data or SetTweener.
            if (!_hasTweener)
            {
                return;
            }

            _scaleTweener.ForceA();
            _scaleTweener.DoB();
        }

        public void ForceScale()
        {
            if (!_hasTweener)
            {
                return;
            }

            _scaleTweener.ForceB();
        }
    }
}
