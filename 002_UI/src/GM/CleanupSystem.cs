/*
 * Runs a deferred memory cleanup each time Hub.Cleanup fires. It waits FrameDelay update ticks,
 * then purges pooled objects, unused assets and the string cache, forces a garbage collection and
 * stops updating until the next Cleanup signal.
 */
using System;
using Data;
using Pooling;
using UniRx;
using UnityEngine;
using UpdateSys;
using Utility;

namespace GM
{
	public class CleanupSystem: MonoBehaviour, IUpdatable
	{
		private const int FrameDelay = 1;
		private int _frameLeft;

		private void Awake()
		{
			Hub.Cleanup.Subscribe(x => DelayedCleanup()).AddTo(this);
		}

		private void OnDisable()
		{
			UpdateSystem.StopUpdate(this);
		}

		private void DelayedCleanup()
		{
			// A new Cleanup signal resets the countdown. With FrameDelay 1, the first tick lowers
			// it to 0 and the second tick runs OnCleanup.
			_frameLeft = FrameDelay;
			UpdateSystem.StartUpdate(this);
		}

		public void OnSystemUpdate(float deltaTime)
		{
			if (_frameLeft > 0)
				_frameLeft--;
			else
			{
				OnCleanup();
			}
		}

		private void OnCleanup()
		{
			PoolingExt.DestroyUnused();
			Resources.UnloadUnusedAssets();
			StringCache.PurgeCache();
			
			GC.Collect();
			
			UpdateSystem.StopUpdate(this);
		}
	}
}
