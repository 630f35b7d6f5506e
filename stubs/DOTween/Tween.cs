// Replacement of DOTween's Tween / Tweener / Sequence: tweens on the stand-in player loop's frame clock (scaled time),
// each hooked to EngineLoop.AfterUpdate while alive, with DOTween's callback timing and kill/rewind/play rules.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType { Restart, Yoyo }

    public abstract class Tween
    {
        /// <summary>Tolerance for the float frame clock when deciding whether an end or an insert time is reached.</summary>
        internal const float Epsilon = 1e-5f;

        // Independent tweens that have a target, for DOKill(target).
        private static readonly List<Tween> s_Targeted = new List<Tween>();

        internal object target;
        internal float delay;
        internal Ease ease = Ease.Unset;
        internal bool autoKill = true;
        internal TweenCallback onStart, onComplete;
        internal Sequence sequence;

        internal bool active = true;      // false once killed
        internal bool playing = true;     // DOTween's autoplay
        internal bool startedUp;          // past the delay once: start values taken, OnStart fired
        internal bool complete;
        internal float position;          // local time, delay included

        private readonly Action m_Handler;
        private readonly int m_CreatedFrame;

        internal Tween()
        {
            m_CreatedFrame = Time.frameCount;
            m_Handler = OnFrame;
            EngineLoop.AfterUpdate += m_Handler;
        }

        /// <summary>Length after the delay (all loops); infinite for endless loops.</summary>
        internal abstract float FullDuration { get; }

        /// <summary>Takes the start values (first time past the delay).</summary>
        internal virtual void Startup() { }

        /// <summary>Applies the state at 'inner' seconds after the delay.</summary>
        internal abstract void Render(float inner);

        /// <summary>Puts the values back as they were at startup.</summary>
        internal abstract void RewindValues();

        internal void SetTarget(object newTarget)
        {
            target = newTarget;
            if (newTarget != null && sequence == null && active && !s_Targeted.Contains(this)) s_Targeted.Add(this);
        }

        internal bool TargetDestroyed => target is UnityEngine.Object o && o == null;

        private void OnFrame()
        {
            if (!active || !playing || sequence != null || Time.frameCount == m_CreatedFrame) return;
            if (TargetDestroyed) { Kill(); return; }
            Goto(position + Time.deltaTime);
            if (active && complete)
            {
                playing = false;
                if (autoKill) Kill();
            }
        }

        /// <summary>Moves to local time 'p': startup and OnStart once past the delay, values, OnComplete once at the end.</summary>
        internal void Goto(float p)
        {
            position = p;
            if (!startedUp)
            {
                if (p < delay - Epsilon) return;
                startedUp = true;
                Startup();
                Fire(onStart);
                if (!active) return;
            }
            float full = FullDuration;
            float inner = Math.Max(0f, p - delay);
            bool end = inner >= full - Epsilon;
            Render(end ? full : inner);
            if (!active || !end || complete) return;
            complete = true;
            Fire(onComplete);
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { EngineLoop.Report(e); }
        }

        /// <summary>Detaches a tween being put into a sequence: from then on the sequence drives it.</summary>
        internal void Nest(Sequence owner)
        {
            sequence = owner;
            playing = false;
            EngineLoop.AfterUpdate -= m_Handler;
            s_Targeted.Remove(this);
        }

        /// <summary>Stops the tween for good, with no further callbacks.</summary>
        public void Kill()
        {
            if (!active) return;
            active = false;
            playing = false;
            EngineLoop.AfterUpdate -= m_Handler;
            s_Targeted.Remove(this);
            OnKilled();
        }

        internal virtual void OnKilled() { }

        /// <summary>Back to the start values (delay included) and paused.</summary>
        public void Rewind()
        {
            if (!active) return;
            playing = false;
            RewindState();
        }

        internal void RewindState()
        {
            if (startedUp) RewindValues();
            position = 0f;
            complete = false;
        }

        /// <summary>Plays a paused (or rewound) tween on from where it is.</summary>
        public void Play()
        {
            if (!active || sequence != null || complete) return;
            playing = true;
        }

        internal void Pause() => playing = false;

        /// <summary>Kills the independent tweens whose target is 'target'; returns how many.</summary>
        internal static int KillByTarget(object target)
        {
            int count = 0;
            foreach (var t in s_Targeted.ToArray())
            {
                if (ReferenceEquals(t.target, target)) { t.Kill(); count++; }
                else if (t.TargetDestroyed) t.Kill();   // left over from a destroyed object (or a fresh start of the player)
            }
            return count;
        }
    }

    public abstract class Tweener : Tween
    {
        internal float duration;
        internal int loops = 1;           // -1: endless
        internal LoopType loopType;

        internal override float FullDuration => loops < 0 && sequence == null ? float.PositiveInfinity : duration * Math.Max(1, loops);

        /// <summary>Eased progress 0..1 within the current loop at 'inner' seconds after the delay.</summary>
        internal float Progress(float inner)
        {
            if (duration <= 0f) return 1f;
            float t;
            if (loops == 1 || sequence != null) t = inner / duration;
            else
            {
                int loop = (int)Math.Floor(inner / duration);
                float within = inner - loop * duration;
                if (loops > 0 && loop >= loops) { loop = loops - 1; within = duration; }
                t = within / duration;
                if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
            }
            return EaseCurves.Evaluate(ease, Mathf.Clamp01(t));
        }
    }

    /// <summary>A tweener of one value read and written through a getter and a setter.</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly Func<T> m_Getter;
        private readonly Action<T> m_Setter;
        private readonly Func<T, float, T> m_ValueAt;   // (start value, eased progress) -> value
        private T m_Start;

        internal ValueTweener(object target, Func<T> getter, Action<T> setter, Func<T, float, T> valueAt, float duration)
        {
            m_Getter = getter;
            m_Setter = setter;
            m_ValueAt = valueAt;
            this.duration = duration;
            SetTarget(target);
        }

        internal override void Startup() => m_Start = m_Getter();

        internal override void Render(float inner)
        {
            if (!TargetDestroyed) m_Setter(m_ValueAt(m_Start, Progress(inner)));
        }

        internal override void RewindValues()
        {
            if (!TargetDestroyed) m_Setter(m_Start);
        }
    }

    /// <summary>A timeline of tweens and callbacks, each at its insert time.</summary>
    public sealed class Sequence : Tween
    {
        private sealed class Entry
        {
            public float Time;
            public Tween Tween;
            public TweenCallback Callback;
            public bool Fired;
        }

        private readonly List<Entry> m_Entries = new List<Entry>();
        private float m_Duration;
        private float m_LastStart;

        internal Sequence() { }

        internal override float FullDuration => m_Duration;

        public Sequence Append(Tween t) => Insert(m_Duration, t);

        /// <summary>Starts the tween together with the element added last.</summary>
        public Sequence Join(Tween t) => Insert(m_LastStart, t);

        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            if (!Editable()) return this;
            Add(new Entry { Time = atPosition, Callback = callback });
            m_LastStart = atPosition;
            m_Duration = Math.Max(m_Duration, atPosition);
            return this;
        }

        private Sequence Insert(float atPosition, Tween t)
        {
            if (!Editable() || t == null || !t.active || t.sequence != null || t == this) return this;
            t.Nest(this);
            Add(new Entry { Time = atPosition, Tween = t });
            m_LastStart = atPosition;
            m_Duration = Math.Max(m_Duration, atPosition + t.delay + t.FullDuration);
            return this;
        }

        // Kept in time order (insertion order among equal times).
        private void Add(Entry entry)
        {
            int i = m_Entries.Count;
            while (i > 0 && m_Entries[i - 1].Time > entry.Time) i--;
            m_Entries.Insert(i, entry);
        }

        // A sequence is built before it first runs, as DOTween requires.
        private bool Editable() => active && !startedUp;

        internal override void Render(float inner)
        {
            for (int i = 0; i < m_Entries.Count; i++)
            {
                if (!active) return;
                var e = m_Entries[i];
                if (e.Tween != null)
                {
                    if (!e.Tween.active) continue;
                    float local = inner - e.Time;
                    if (local < 0f && !e.Tween.startedUp) continue;
                    if (e.Tween.complete && local >= e.Tween.position) continue;
                    e.Tween.Goto(Math.Max(0f, local));
                }
                else if (!e.Fired && e.Time <= inner + Epsilon)
                {
                    e.Fired = true;
                    Fire(e.Callback);
                }
            }
        }

        internal override void RewindValues()
        {
            for (int i = m_Entries.Count - 1; i >= 0; i--)
            {
                var e = m_Entries[i];
                e.Fired = false;
                e.Tween?.RewindState();
            }
        }

        internal override void OnKilled()
        {
            foreach (var e in m_Entries) e.Tween?.Kill();
        }
    }
}
