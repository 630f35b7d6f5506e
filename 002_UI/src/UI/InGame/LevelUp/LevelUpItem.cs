/*
 * Pooled floating level-up label that rises, grows and fades, then returns itself to the pool.
 * Commission calls Reset, which caches the UI camera transform, kills tweens and restores scale,
 * position and alpha. Init starts the tweens. While enabled, every late update turns the label to
 * face the camera, so Commission must run before the object is activated.
 */
using DG.Tweening;
using Pooling;
using Pooling.Object;
using UI.Interface;
using UnityEngine;
using UnityEngine.UI;
using Utility;

namespace UI.InGame.LevelUp
{
    public class LevelUpItem : MonoBehaviour, IGenericPoolElement, UpdateSys.ILateUpdatable
    {
        [SerializeField]
        private TMPro.TMP_Text _levelText;

        [SerializeField]
        private Transform _root;

        [EditorExtensions.Attributes.FoldOutStart("Components", 5)]
        [SerializeField, EditorExtensions.Attributes.RootOnly]
        private GameObject _gameObject;

        [EditorExtensions.Attributes.FoldOutEnd]
        [SerializeField, EditorExtensions.Attributes.RootOnly]
        private Transform _transform;

        [SerializeField]
        private float m_Duration = .5f;

        [SerializeField]
        private float m_EndScale = 1.2f;

        [SerializeField]
        private float m_ScaleDelay = .1f;

        [SerializeField]
        private float m_FadeDelay = .1f;

        [SerializeField]
        private Color m_OutlineColor = Color.white;

        [SerializeField]
        private Vector3 _startPosOffset = new Vector3()
        {
            y = .5f
        };

        /// <summary>
        /// Local position _root moves to; with the default y of 2 the label rises two units.
        /// </summary>
        [SerializeField]
        private Vector3 _endPos = new Vector3 { y = 2f};

        private TweenCallback _disableOnCompletion;

        GameObject IGenericPoolElement.gameObject => gameObject;

        Transform IGenericPoolElement.transform => transform;

        private Transform _cameraTrm;

        /// <summary>
        /// Created on first use and reused, so each Init doesn't allocate a new callback.
        /// </summary>
        public TweenCallback DecommissionOnComplete => _disableOnCompletion ??= Decommission;

        protected void OnEnable()
        {
            UpdateSys.UpdateSystem.StartLateUpdate(this);
        }

        protected void OnDisable()
        {
            UpdateSys.UpdateSystem.StopLateUpdate(this);
        }

        public void OnSystemLateUpdate(float deltaTime)
        {
            // Billboarding; _cameraTrm is set only in Reset.
            _transform.forward = _cameraTrm.forward;
        }

        public void Detach()
        {
            // With worldPositionStays false the local values become world values; Init then sets
            // the world position anyway.
            _transform.SetParent(null, false);
        }

        public void Init(Vector3 pos)
        {
            _transform.position = pos + _startPosOffset;
            SetColor(m_OutlineColor);
            
            _gameObject.SetActive(true);

            // With defaults 0.5 duration and 0.1 delays, scaling runs from 0.1 to 0.6 s, the fade
            // from 0.1 to 0.5 s, and the move from 0 to 0.4 s. The move's completion decommissions
            // the label, so it ends before the scale tween finishes.
            _root.DOScale(Vector3.one * m_EndScale, m_Duration).SetDelay(m_ScaleDelay);
            _levelText.DOFade(0f, m_Duration - m_FadeDelay).SetDelay(m_FadeDelay);
            _root.DOLocalMove(_endPos, m_Duration - m_ScaleDelay).OnComplete(DecommissionOnComplete);
        }

        public void Reset()
        {
            _cameraTrm = CameraSpace.UICamera.CameraTrm;
            
            _levelText.DOKill();
            _root.DOKill();
            _root.localScale = Vector3.one;
            _root.localPosition = Vector3.zero;
                
            var c = _levelText.color;
            c.a = 1f;
            _levelText.color = c;
        }

        public void SetColor(Color c)
        {
            MaterialColorCache.SetUnderlayOutlineColor(_levelText, c);
        }

        public int PoolRef { get; set; }
        public bool IsAvailable { get; }
        public bool IsCommissioned { get; set; }
        public bool UsesAutoPool { get; set; }

        public void Commission()
        {
            Reset();
        }

        public void Decommission()
        {
            // Only _root tweens are killed here; the text fade is killed in Reset on the next
            // Commission.
            _root.DOKill();
            
            _gameObject.SetActive(false);
            this.ReturnToPool();
        }

        public void OnDestroy()
        {
            // Keeps the pool from holding a destroyed element.
            this.RemoveFromPool();
        }
    }
}
