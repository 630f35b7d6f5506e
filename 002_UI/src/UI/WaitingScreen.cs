/*
 * Waiting screen that, while shown, animates a random column every nextColumnTime seconds. The
 * column stretches vertically to upScale over upTime, then returns to scale 1 over downTime.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

namespace UI
{
    public class WaitingScreen : WindowUI
    {
        [SerializeField]
        private float nextColumnTime = 1;
        [SerializeField]
        private float upTime = 0.5f;
        [SerializeField]
        private float downTime = 0.5f;
        [SerializeField]
        private float upScale = 1.3f;

        [SerializeField]
        private List<RectTransform> columnList;

        private int lastIndex = -1;
        private bool _isWaitingWork;
        private Coroutine _waitingWorkCoroutine;
        
        public override EScreenType ScreenType => EScreenType.WaitingScreen;
        public override void Show()
        {
            base.Show();

            _isWaitingWork = true;
            
            // Stopping any running loop first keeps repeated Show calls from running two loops at
            // once.
            StopWaitingWorkCoroutine();
            
            _waitingWorkCoroutine = StartCoroutine(WaitingWork());
        }

        protected override void OnHideBegin()
        {
            // Only the loop that starts new animations stops; tweens already started run to
            // completion.
            StopWaitingWorkCoroutine();
        }

        private IEnumerator WaitingWork()
        {
            // One WaitForSeconds is reused for every pass, so a change to nextColumnTime takes
            // effect only on the next Show.
            var waitNextColumnTime = new WaitForSeconds(nextColumnTime);
            while (_isWaitingWork)
            {
                var index = Random.Range(0, columnList.Count);
                // A repeat of the last column is re-rolled only once, so the same column can still
                // come up twice in a row. With a single column, the index is always 0.
                if (index == lastIndex)
                {
                    index = Random.Range(0, columnList.Count);
                }
                lastIndex = index;

                // The grow tween's completion starts the shrink, so one column takes upTime +
                // downTime in total. If nextColumnTime is shorter than that, columns overlap.
                columnList[index].DOScale(new Vector3(1, upScale, 1), upTime).SetEase(Ease.Linear).SetAutoKill(true).OnComplete(() =>
                {
                    columnList[index].DOScale(new Vector3(1, 1, 1), downTime).SetEase(Ease.Linear).SetAutoKill(true);
                });
                
                yield return waitNextColumnTime;
            }
        }

        private void StopWaitingWorkCoroutine()
        {
            if (_waitingWorkCoroutine == null) return;
            
            StopCoroutine(_waitingWorkCoroutine);
            _waitingWorkCoroutine = null;
        }
    }
}
