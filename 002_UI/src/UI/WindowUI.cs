using UnityEngine;

namespace UI
{
    /// <summary>
    /// Base for all screens: visibility is the active state of rootView, which Awake sets inactive.
    /// Show runs OnShowBegin after activating, and Hide runs OnHideBegin before deactivating; each
    /// does so only when the state actually changes. ForceHide deactivates without the hook.
    /// Subclasses overriding Awake must call base.Awake to keep the initial hide.
    /// </summary>
    public abstract class WindowUI : MonoBehaviour
    {
        [SerializeField]
        private GameObject rootView;
        public bool IsActive => rootView.activeSelf;
        public abstract EScreenType ScreenType { get; }

        protected virtual void Awake()
        {
            rootView.SetActive(false);
            OnAwake();
        }

        protected virtual void OnAwake()
        { }

        protected virtual void Start()
        {
            OnStart();
        }
        
        protected virtual void OnStart()
        { }

        public virtual void Show()
        {
            // The state is captured before activation, so calling Show on an open screen does not
            // rerun OnShowBegin.
            var wasActive = IsActive;
            rootView.SetActive(true);

            if (!wasActive)
            {
                OnShowBegin();
            }
        }

        public virtual void Hide()
        {
            if (IsActive)
            {
                OnHideBegin();
            }

            rootView.SetActive(false);
        }

        public virtual void ForceHide()
        {
            rootView.SetActive(false);
        }

        protected virtual void OnHideBegin()
        {
            
        }
        
        protected virtual void OnShowBegin()
        {
            
        }
    }
}
