/*
 * A pooled UI icon that flies in a straight line to a target. On arrival it fires Hub.PlantFlied,
 * triggers a light vibration and returns itself to the pool. Through IGenericPoolElement the pool
 * switches it on with Commission and off with Decommission, and OnDestroy removes it from the
 * pool.
 */
using Data;
using DG.Tweening;
using EditorExtensions.Attributes;
using Pooling;
using Scripts.UI;
using UnityEngine;
using UnityEngine.UI;
using Utility;

namespace UI.MainMenu
{
    public class PlantCollectedItem : MonoBehaviour, IGenericPoolElement
    {
        [FoldOutStart("Components")]
        [SerializeField]
        [RootOnly]
        private GameObject _gameObject;
        
        [SerializeField]
        [RootOnly]
        private Transform _transform;

        [FoldOutEnd]
        [SerializeField]
        [RootOnly]
        private Image _image;

        private TweenCallback _callback;


        public Transform Transform => _transform;

        /// <summary>
        /// The arrival delegate is created once on first use and reused for every flight, so each
        /// tween gets the same callback object.
        /// </summary>
        private TweenCallback Callback => _callback ??= () =>
        {
            DoFlyFX();
            Decommission();
        };


        public void AttachTo(Transform trm)
        {
            // Reparents without keeping world position and resets scale to one.
            _transform.SetParent(trm, false);
            _transform.localScale = Vector3.one;
        }
        
        public void RandomizePosAt(Vector3 pos)
        {
            // The integer Random.Range yields a whole offset from -7 to 6 on x only.
            pos.x += Random.Range(-7, 7);
            _transform.position = pos;
            _transform.rotation = Quaternion.identity;
        }

        public void SetIcon(Sprite sprite)
        {
            _image.sprite = sprite;
        }

        public void FlyTowards(Vector3 position, float duration)
        {
            // Kills any tween still running on this transform, so a reused item does not keep an
            // earlier flight.
            _transform.DOKill();
            _transform.DOMove(position, duration).SetEase(Ease.Linear).SetAutoKill(true).OnComplete(Callback);
        }


        private void DoFlyFX()
        {
            Hub.PlantFlied.Fire();
            
            DoVibration();
        }

        private void DoVibration()
        {
            VibroWrapper.Vibrate(VibroTypes.LightImpact);
        }


        #region IGenericPoolElement implementation
        GameObject IGenericPoolElement.gameObject => base.gameObject;
        Transform IGenericPoolElement.transform => base.transform;
        
        public int PoolRef { get; set; }
        public bool IsAvailable { get; }
        public bool IsCommissioned { get; set; }
        public bool UsesAutoPool { get; set; }

        public void Commission() => _gameObject.SetActive(true);

        public void Decommission()
        {
            // Deactivated before returning to the pool.
            _gameObject.SetActive(false);
            this.ReturnToPool();
        }
        #endregion

        /// <inheritdoc />
        public void OnDestroy()
        {
            this.RemoveFromPool();
        }
    }
}
