/*
 * Represents one level entry in the menu scroller. It holds a bar anchor, at most one pooled gift
 * box, and an optional plant whose Y scale shows it grown, hidden or growing; every plant method
 * returns early when no plant is assigned.
 */
using DG.Tweening;
using EditorExtensions.Attributes;
using Pooling;
using UnityEngine;

namespace UI.MainMenu
{
    public class MenuLevel : MonoBehaviour
    {
        /// <summary>
        /// Y scale of a fully grown plant.
        /// </summary>
        [SerializeField] private float maxScale = 10f;
        [SerializeField] private Transform plant;
        [SerializeField] private Transform barRoot;
        
        [RootOnly]
        [SerializeField]
        private Transform _transform;

        private GiftBox _giftBox;


        public Transform BarRoot => barRoot;


        public void ShowPlant()
        {
            if (plant == null)
            {
                return;
            }
            plant.gameObject.SetActive(true);
            Vector3 scale = plant.localScale;
            scale.y = maxScale;
            plant.localScale = scale;
        }
        
        public void HidePlant()
        {
            if (plant == null)
            {
                return;
            }
            plant.gameObject.SetActive(false);
            Vector3 scale = plant.localScale;
            // Zero Y scale along with deactivation, so only ShowPlant or GrowPlant brings it back.
            scale.y = 0;
            plant.localScale = scale;
        }
        
        public void GrowPlant()
        {
            if (plant == null)
            {
                return;
            }
            plant.gameObject.SetActive(true);
            Vector3 scale = plant.localScale;
            // Starts from 0.01 rather than 0, then tweens linearly to maxScale over 0.8 s.
            scale.y = 0.01f;
            plant.localScale = scale;
            plant.DOScaleY(maxScale, 0.8f).SetEase(Ease.Linear).SetAutoKill(true);
        }

        public void ShowGift(GameObject giftBox)
        {
            // Any current gift is returned first, so a level holds at most one.
            HideGift();
            _giftBox = giftBox.Pool<GiftBox>();
            _giftBox.AttachTo(_transform);
        }

        public void HideGift()
        {
            if (_giftBox == null)
            {
                return;
            }
            _giftBox.Decommission();
            // Cleared so a repeated HideGift does nothing.
            _giftBox = null;
        }
    }
}
