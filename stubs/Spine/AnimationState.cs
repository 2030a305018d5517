// Stand-in for spine-csharp's AnimationState and TrackEntry: tracks of entries played on the clock that the component's
// Update gives, queued entries with delays, and the Start/Interrupt/End/Dispose/Complete/Event callbacks in Spine's
// order. An animation the skeleton data lacks lasts a nominal second, so Complete and End still fire.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class TrackEntry
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        public event TrackEntryDelegate Start, Interrupt, End, Dispose, Complete;
        public event TrackEntryEventDelegate Event;

        internal TrackEntry m_Next;
        internal float m_AnimationLast = -1f;
        internal bool m_Applied;

        public int TrackIndex { get; internal set; }
        public Animation Animation { get; internal set; }
        public bool Loop { get; set; }
        public float Delay { get; set; }
        public float TrackTime { get; set; }
        public float TimeScale { get; set; } = 1f;
        public float MixDuration { get; set; }

        internal void OnStart() { if (Start != null) Start(this); }
        internal void OnInterrupt() { if (Interrupt != null) Interrupt(this); }
        internal void OnEnd() { if (End != null) End(this); }
        internal void OnDispose() { if (Dispose != null) Dispose(this); }
        internal void OnComplete() { if (Complete != null) Complete(this); }
        internal void OnEvent(Event e) { if (Event != null) Event(this, e); }

        public override string ToString()
        {
            return Animation == null ? "<none>" : Animation.name;
        }
    }

    public class AnimationState
    {
        public const float kNominalDuration = 1f;
        static readonly Animation s_EmptyAnimation = new Animation("<empty>", 0f);

        public event TrackEntry.TrackEntryDelegate Start, Interrupt, End, Dispose, Complete;
        public event TrackEntry.TrackEntryEventDelegate Event;

        readonly List<TrackEntry> m_Tracks = new List<TrackEntry>();
        readonly SkeletonData m_Data;

        public float TimeScale { get; set; } = 1f;

        public AnimationState(SkeletonData data)
        {
            m_Data = data;
        }

        /// <summary>The animation of that name in the skeleton data, else a nominal one (added to the data, so it stays the same object).</summary>
        Animation FindAnimation(string animationName)
        {
            if (animationName == null)
            {
                throw new ArgumentNullException("animationName");
            }
            Animation animation = m_Data.FindAnimation(animationName);
            if (animation == null)
            {
                // Spine throws an ArgumentException for an unknown animation name; this stub makes
                // up a nominal animation instead, so callers never see that exception.
                animation = new Animation(animationName, kNominalDuration);
                m_Data.animations.Add(animation);
            }
            return animation;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex >= 0 && trackIndex < m_Tracks.Count ? m_Tracks[trackIndex] : null;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            return SetAnimation(trackIndex, FindAnimation(animationName), loop);
        }

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            TrackEntry entry = NewEntry(trackIndex, animation, loop);
            TrackEntry current = GetCurrent(trackIndex);
            Put(trackIndex, entry);
            if (current != null)
            {
                DisposeNext(current);
                Fire(current, e => e.OnInterrupt(), Interrupt);
                if (!current.m_Applied)
                {
                    // an entry that was never played is ended before the new one starts
                    Fire(current, e => e.OnEnd(), End);
                    Fire(current, e => e.OnDispose(), Dispose);
                    Fire(entry, e => e.OnStart(), Start);
                    return entry;
                }
            }
            Fire(entry, e => e.OnStart(), Start);
            if (current != null)
            {
                Fire(current, e => e.OnEnd(), End);
                Fire(current, e => e.OnDispose(), Dispose);
            }
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            return AddAnimation(trackIndex, FindAnimation(animationName), loop, delay);
        }

        /// <summary>Queues after the track's last entry; a delay of 0 or less counts from the end of that entry (the end of its current cycle when it loops).</summary>
        public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
        {
            TrackEntry last = GetCurrent(trackIndex);
            if (last == null)
            {
                TrackEntry first = SetAnimation(trackIndex, animation, loop);
                first.Delay = delay;
                return first;
            }
            while (last.m_Next != null)
            {
                last = last.m_Next;
            }
            TrackEntry entry = NewEntry(trackIndex, animation, loop);
            if (delay <= 0f)
            {
                float duration = last.Animation.duration;
                if (duration > 0f)
                {
                    delay += last.Loop ? duration * (1 + (int)(last.TrackTime / duration)) : Math.Max(duration, last.TrackTime);
                }
                else
                {
                    delay = last.TrackTime;
                }
            }
            entry.Delay = delay;
            last.m_Next = entry;
            return entry;
        }

        public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration)
        {
            TrackEntry entry = SetAnimation(trackIndex, s_EmptyAnimation, false);
            // The mix duration is only stored: Spine fades the old track out over it, but this
            // stub switches entries at once and never mixes.
            entry.MixDuration = mixDuration;
            return entry;
        }

        /// <summary>Advances every track by delta seconds (times the state's and the entry's time scale), firing events, Complete and the switch to queued entries.</summary>
        public void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < m_Tracks.Count; i++)
            {
                TrackEntry current = m_Tracks[i];
                if (current == null)
                {
                    continue;
                }
                float currentDelta = delta * current.TimeScale;
                if (current.Delay > 0f)
                {
                    current.Delay -= currentDelta;
                    if (current.Delay > 0f)
                    {
                        continue;
                    }
                    currentDelta = -current.Delay;
                    current.Delay = 0f;
                }
                current.m_Applied = true;
                current.TrackTime += currentDelta;
                // Callbacks here run immediately, inside Update, whereas Spine queues them and
                // drains the queue afterwards. A listener that sets this track therefore changes
                // it mid-loop, which the checks against m_Tracks[i] allow for.
                FireTimeline(current);
                TrackEntry next = current.m_Next;
                if (next != null && m_Tracks[i] == current && current.TrackTime >= next.Delay)
                {
                    float leftover = current.TrackTime - next.Delay;
                    current.m_Next = null;
                    next.Delay = 0f;
                    Put(i, next);
                    Fire(current, e => e.OnInterrupt(), Interrupt);
                    Fire(next, e => e.OnStart(), Start);
                    Fire(current, e => e.OnEnd(), End);
                    Fire(current, e => e.OnDispose(), Dispose);
                    if (m_Tracks[i] == next)
                    {
                        next.m_Applied = true;
                        next.TrackTime = leftover * next.TimeScale;
                        FireTimeline(next);
                    }
                }
            }
        }

        /// <summary>Fires the keyed events and Complete passed between the entry's last track time and now; a loop fires Complete every cycle.</summary>
        void FireTimeline(TrackEntry entry)
        {
            float duration = entry.Animation.duration;
            float last = entry.m_AnimationLast;
            float now = entry.TrackTime;
            entry.m_AnimationLast = now;
            if (!entry.Loop || duration <= 0f)
            {
                FireEvents(entry, last, Math.Min(now, duration));
                if (last < duration && now >= duration)
                {
                    Fire(entry, e => e.OnComplete(), Complete);
                }
                return;
            }
            int cycle = last < 0f ? 0 : (int)(last / duration);
            float from = last < 0f ? -1f : last - cycle * duration;
            while (GetCurrent(entry.TrackIndex) == entry)
            {
                float start = cycle * duration;
                FireEvents(entry, from, Math.Min(now - start, duration));
                if (now < start + duration)
                {
                    break;
                }
                Fire(entry, e => e.OnComplete(), Complete);
                from = -1f;
                cycle++;
            }
        }

        void FireEvents(TrackEntry entry, float from, float to)
        {
            foreach (Event keyed in entry.Animation.events.ToArray())
            {
                if (keyed.Time > from && keyed.Time <= to)
                {
                    entry.OnEvent(keyed);
                    if (Event != null)
                    {
                        Event(entry, keyed);
                    }
                }
            }
        }

        TrackEntry NewEntry(int trackIndex, Animation animation, bool loop)
        {
            if (animation == null)
            {
                throw new ArgumentNullException("animation");
            }
            return new TrackEntry { TrackIndex = trackIndex, Animation = animation, Loop = loop };
        }

        void Put(int trackIndex, TrackEntry entry)
        {
            while (m_Tracks.Count <= trackIndex)
            {
                m_Tracks.Add(null);
            }
            m_Tracks[trackIndex] = entry;
        }

        void DisposeNext(TrackEntry entry)
        {
            TrackEntry next = entry.m_Next;
            entry.m_Next = null;
            while (next != null)
            {
                Fire(next, e => e.OnDispose(), Dispose);
                next = next.m_Next;
            }
        }

        static void Fire(TrackEntry entry, Action<TrackEntry> onEntry, TrackEntry.TrackEntryDelegate onState)
        {
            onEntry(entry);
            if (onState != null)
            {
                onState(entry);
            }
        }
    }
}
