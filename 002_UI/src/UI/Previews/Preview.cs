/*
 * Base preview: Init runs in Awake and Show runs in Start, and Show and Hide switch the root
 * object and the IsActive flag. Subclasses can override each step.
 */
using UnityEngine;

namespace UI.Previews
{
    public class Preview : MonoBehaviour
    {
        [SerializeField]
        private GameObject _root;

        protected bool IsActive = false;
        
        protected virtual void Awake()
        {
            Init();
        }

        protected virtual void Start()
        {
            Show();
        }

        protected virtual void Init()
        {
            
        }

        protected virtual void Show()
        {
            IsActive = true;
            
            _root.SetActive(true);
        }

        protected virtual void Hide()
        {
            IsActive = false;
            
            _root.SetActive(false);
        }
    }
}
