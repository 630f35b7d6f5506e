/*
 * Shows a fill bar with a localized "best" percentage label, and hides it fully when the stored
 * percentage is zero or less. Init stores the value and fills the bar and text, and Show and Hide
 * later use that stored value to set the target object and scale. Awake hides the bar when the
 * skin screen opens and shows it again when that screen closes.
 */
using EditorExtensions.Attributes;
using DG.Tweening;
using TMPro;
using UI;
using UI.MainMenu;
using UI.Previews;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace UI.MainMenu
{
	public class BestBarUI : MonoBehaviour 
	{
		[SerializeField]
		[RequireInput]
		private Image valueImage = null;
		[SerializeField, Localization.LocaleKey]
		private string _bestKey = "best";

		[SerializeField]
		private TextMeshProUGUI valueText = null;
		
		[SerializeField]
		private System.Collections.Generic.List<TextMeshProUGUI> outlineTextForColorize;
		[SerializeField]
		private System.Collections.Generic.List<Image> imagesForColorize;

		[SerializeField]
		private RectTransform rectTr;
		public RectTransform RectTr {get{return rectTr;}}

		[SerializeField]
		[Auto]
		private GameObject _targetGO;

		private float _percentage;
		
		/// <summary>
		/// AddTo(this) ends both subscriptions when this component's GameObject is destroyed.
		/// </summary>
		private void Awake()
		{
			Data.Hub
				.SkinScreenOpened
				.Subscribe(x => { Hide(); })
				.AddTo(this);
			
			Data.Hub
				.SkinScreenClosed
				.Subscribe(x => { Show(); })
				.AddTo(this);
		}

		public void Init(float bestPercent)
		{
			_percentage = bestPercent;
			// Percent is on a 0–100 scale, so 75 gives a fill of 0.75.
			valueImage.fillAmount = bestPercent / 100f;
			valueText.text = Localization.Locale.GetLocal(_bestKey) + " " + global::Utility.StringCache.GetPercentageString(bestPercent);
		}

		public void Show(bool scaleUp = false)
		{
			// Before Init runs the percentage is 0, so the bar stays hidden.
			if (_percentage <= 0f)
			{
				_targetGO.SetActive(false);
				return;
			}
			else
			{
				_targetGO.SetActive(true);
				
				// Tweens from the current scale, which is zero after Hide, to full size over 0.2
				// seconds.
				if (scaleUp)
					rectTr.DOScale(Vector3.one, 0.2f).SetEase(Ease.Linear).SetAutoKill(true);
				else
					rectTr.localScale = Vector3.one;
			}
		}
		
		public void Hide()
		{
			// Zero scale is the starting point for a later Show(true) grow-in.
			rectTr.localScale = Vector3.zero;
			_targetGO.SetActive(false);
		}

		public void Colorize(Color color)
		{
			for (int i = 0; i < outlineTextForColorize.Count; ++i)
				global::Utility.MaterialColorCache.SetUnderlayColor(outlineTextForColorize[i], color);
			for (int i = 0; i < imagesForColorize.Count; ++i)
				imagesForColorize[i].color = color;
		}
	}
}
