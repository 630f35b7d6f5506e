using UnityEngine;
using UnityEngine.Rendering;
using UpdateSys;

namespace UI
{
    public class SplashOverlayBlocker : MonoBehaviour, IUpdatable
    {
        [SerializeField]
        [EditorExtensions.Attributes.RequireInput]
        private GameObject _root;
        
        private void OnEnable() { UpdateSystem.StartUpdate(this); }

        private void OnDisable() { UpdateSystem.StopUpdate(this); }
        
        public void OnSystemUpdate(float deltaTime)
        {
            //we could just stop update after a first call, but I just prefered to do in a frame update to save some callback init time
            if (!SplashScreen.isFinished)
            {
                return;
            }

            _root.SetActive(false);
            
            UpdateSystem.StopUpdate(this);
        }
    }
}
