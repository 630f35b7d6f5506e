/*
 * On every enable, sets a canvas group's alpha to _initialAlpha. After _afterFrame updates, it
 * switches the alpha to _alpha and stops updating itself.
 */
using UnityEngine;
using UpdateSys;

namespace UI.Utility
{
    public class SetAlphaFrameXLater : MonoBehaviour, IUpdatable
    {
        [SerializeField]
        private int _afterFrame = 1;

        [SerializeField]
        private float _initialAlpha;

        [SerializeField]
        private float _alpha = 1;
        
        [SerializeField]
        [EditorExtensions.Attributes.RequireInput]
        private CanvasGroup _cg;

        private int _framePassed;

        private void OnEnable()
        {
            _cg.alpha = _initialAlpha;
            _framePassed = 0;
            
            UpdateSystem.StartUpdate(this);
        }

        private void OnDisable() { UpdateSystem.StopUpdate(this); }
        
        public void OnSystemUpdate(float deltaTime)
        {
            _framePassed += 1;
            // The count rises before the check, so an _afterFrame of 1 applies on the first
            // update, and 3 on the third. Zero or a negative value acts like 1.
            if (_framePassed < _afterFrame)
            {
                return;
            }

            _cg.alpha = _alpha;
            
            UpdateSystem.StopUpdate(this);
        }
    }
}
