/*
 * Fills one leaderboard row. The zero-based place is shown one higher, the top three places get
 * the highlight material on their position text, and the local player's name, top-place icon and
 * highlight objects are switched on. Texts that are not highlighted go back to their stored
 * initial materials.
 */
using System.Collections.Generic;
using EditorExtensions.Attributes;
using TMPro;
using UI.Interface;
using UnityEngine;
using Utility;

namespace UI.GameOver
{
    public class PlayerTableItem : MonoBehaviour
    {
        [SerializeField, RequireInput]
        private GameObject _root;
        
        [SerializeField, RequireInput]
        private Material _highlightTextMaterial;
      
        [SerializeField, RequireInput]
        private GameObject _topPlaceIcon;
       
        [SerializeField, RequireInput]
        private TMP_Text _positionText;
       
        [SerializeField, RequireInput]
        private TMP_Text _playerNameText;
        
        [SerializeField, RequireInput]
        private TMP_Text _percentageText;

        [SerializeField]
        private List<GameObject> _playerHighlight = new List<GameObject>();

        [SerializeField, HideInInspector]
        private Material _positionInitialSharedMat;
        
        [SerializeField, HideInInspector]
        private Material _playerInitialSharedMat;
        
        public void SetData(int place, string playerName, double percentage, bool isUser)
        {
            // Place 0 shows as "1".
            _positionText.text = StringCache.CachedString(place + 1);

            // The icon needs both conditions: a user in place 0, 1 or 2.
            _topPlaceIcon.SetActive(isUser && place < 3);
            
            SetupTextHighlight(place < 3, _positionText, _positionInitialSharedMat);
            SetupTextHighlight(isUser, _playerNameText, _playerInitialSharedMat);

            _playerNameText.text = playerName;
            // Values of 100 or more show as plain "100%", so 104.2 displays "100%".
            _percentageText.text = percentage >= 100 ? "100%" : StringCache.GetPercentageString(percentage);

            foreach (var go in _playerHighlight)
                go.SetActive(isUser);
        }

        public void SetActive(bool state)
        {
            _root.SetActive(state);
        }       
        
        private void SetupTextHighlight(bool shouldSet, TMP_Text text, Material initialMat)
        {
            text.fontSharedMaterial = shouldSet ? _highlightTextMaterial : initialMat;
        }
    }
}
