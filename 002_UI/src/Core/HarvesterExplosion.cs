/*
 * Breaks a harvester model into rigidbody parts that fly apart and then shrink away. InitState
 * records each part's local pose once and hides the root. Show takes the force and radius from the
 * death settings and activates the root. Explode puts the parts back in their recorded pose,
 * switches them to physics, pushes them from the epicenter and starts a countdown through
 * UpdateSystem. When ExplosionTime has passed, Hide(true) shrinks the parts over WreckageHideTime
 * and then deactivates the root.
 */
using System.Collections.Generic;
using DG.Tweening;
using EditorExtensions.Attributes;
using UnityEngine;
using UpdateSys;

namespace Core
{
    public class HarvesterExplosion : MonoBehaviour, IUpdatable
    {
        [SerializeField] private Transform m_Root;
        [SerializeField] private Transform m_Epicenter;
        [SerializeField] private float m_ExplosionForce;
        [SerializeField] private float m_ExplosionRaduis;

        // for saving initial values in each rb
        private struct PartState
        {
            public Vector3 LocalPosition;
            public Vector3 LocalScale;
            public Quaternion LocalRotation;

            private Transform m_Owner;

            public PartState(Transform part)
            {
                m_Owner = part;

                LocalPosition = m_Owner.localPosition;
                LocalRotation = m_Owner.localRotation;
                LocalScale = m_Owner.localScale;
            }

            public void Restore()
            {
                m_Owner.localPosition = LocalPosition;
                m_Owner.localScale = LocalScale;
                m_Owner.localRotation = LocalRotation;
            }
        }

        [SerializeField] private List<Rigidbody> m_PartList = new();
        [SerializeField] private List<ParticleSystem> _applyColorsToParticles = new();
        [SerializeField] private List<GameObject> _wheelsParticles = new();
        private readonly List<PartState> _parts = new();

        private TweenCallback _hideInstantly;

        /// <summary>
        /// Built once and cached, so every shrink sequence reuses one callback, which deactivates
        /// the root without animating.
        /// </summary>
        private TweenCallback HideInstantly => _hideInstantly ??= () => { Hide(false); };

        private bool _initialized;
        /// <summary>
        /// Set by Explode and cleared only by Restore, so a second Explode during a running
        /// explosion does nothing.
        /// </summary>
        private bool _exploding;

        private float _hideTimer;

        private Sequence _scaleDownSeq;


        private void OnDisable()
        {
            UpdateSystem.StopUpdate(this);
        }

        public void InitState()
        {
            // Later calls keep the poses from the first call, so positions left by physics are
            // never recorded as the rest pose.
            if (_initialized)
            {
                return;
            }

            _initialized = true;
            _parts.Clear();

            foreach (var part in m_PartList)
            {
                _parts.Add(new PartState(part.transform));
            }

            Hide();
        }

        public void Explode()
        {
            // The negated comparison also rejects a NaN force. Show sets a positive force and
            // radius; otherwise the serialized values must already be positive.
            if (_exploding || !(m_ExplosionForce > 0f) || m_ExplosionRaduis <= 0)
            {
                return;
            }

            Restore();

            _exploding = true;
            
            foreach (var part in m_PartList)
            {
                SetBodyEnabled(part, true);
                // Scaling by mass gives every part the same velocity change: a force of 10 on a 2
                // kg part becomes 20, which the default force mode divides back by the mass.
                part.AddExplosionForce(explosionForce: m_ExplosionForce * part.mass,
                    m_Epicenter.position, m_ExplosionRaduis);
                // Each axis gets a random impulse between 0 and the part's mass, so the parts spin
                // by differing amounts.
                part.AddTorque(new Vector3(Random.value, Random.value, Random.value) * (part.mass), ForceMode.Impulse);
            }

            WaitForTimeout();
        }

        private void WaitForTimeout()
        {
            _hideTimer = GameConfig.Instance.DeathSettings.ExplosionTime;
            UpdateSystem.StartUpdate(this);
        }

        public void OnSystemUpdate(float deltaTime)
        {
            _hideTimer -= deltaTime;
            if (_hideTimer > 0f)
            {
                return;
            }

            Hide(true);
        }

        public void Restore()
        {
            // Stops a shrink still running, so it neither scales the restored parts nor hides the
            // root later; clears the flag so Explode can run again.
            _scaleDownSeq?.Kill();
            _exploding = false;

            foreach (var part in m_PartList)
            {
                SetBodyEnabled(part, false);
            }

            _parts.ForEach(x => { x.Restore(); });
        }

        public void Hide(bool bAnimate = false)
        {
            // The root stays active until the shrink completes; every part reaches 0.001 at the
            // same time because each tween is joined at the sequence start.
            if (bAnimate)
            {
                float t = GameConfig.Instance.DeathSettings.WreckageHideTime;
                _scaleDownSeq = DOTween.Sequence();
                foreach (var part in m_PartList)
                {
                    var trm = part.transform;
                    _scaleDownSeq.Join(trm.DOScale(endValue: 0.001f, duration: t));
                }

                _scaleDownSeq.OnComplete(HideInstantly);
            }
            else
            {
                m_Root.gameObject.SetActive(false);
            }

            UpdateSystem.StopUpdate(this);
        }

        public void Show()
        {
            var deathSetting = GameConfig.Instance.DeathSettings;
            m_ExplosionForce = deathSetting.GetHarvesterExplosionForce();
            m_ExplosionRaduis = deathSetting.GetExplosionRadius();
            m_Root.gameObject.SetActive(true);
        }

        public void SetParticleGradient(Data.ColorPresets.ParticleGradientPreset preset)
        {
            SetParticleGradient(preset.Gradient);
        }

        public void SetParticleGradient(ParticleSystem.MinMaxGradient gradient)
        {
            // MinMaxGradient is a struct, so forcing RandomColor changes only this copy, and each
            // particle then takes a random color from the gradient.
            gradient.mode = ParticleSystemGradientMode.RandomColor;

            foreach (var particles in _applyColorsToParticles)
            {
                var main = particles.main;
                main.startColor = gradient;
            }
        }

        public void SetParticleWheels(bool state)
        {
            foreach (var wheelsParticle in _wheelsParticles)
            {
                wheelsParticle.SetActive(state);
            }
        }

        private void SetBodyEnabled(Rigidbody rb, bool bEnabled)
        {
            // Disabled parts are kinematic and ignore gravity, so they hold the pose Restore
            // writes instead of falling.
            rb.isKinematic = !bEnabled;
            rb.useGravity = bEnabled;
        }

        private void OnDestroy()
        {
            _scaleDownSeq?.Kill();
        }

        private void OnDrawGizmosSelected()
        {
            if (m_Epicenter == null)
            {
                return;
            }

            if (m_ExplosionRaduis > 0f)
            {
                Gizmos.color = Color.red;
                Gizmos.DrawWireSphere(m_Epicenter.position, m_ExplosionRaduis);
            }
        }
    }
}
