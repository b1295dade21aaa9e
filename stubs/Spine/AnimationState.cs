// Stand-in for Spine (spine-csharp): AnimationStateData, AnimationState and TrackEntry. Tracks play
// their entries in time (scaled by the state's and the entry's TimeScale), queued entries start
// after their Delay, and the Start, Interrupt, End, Dispose, Complete and Event notifications fire
// as Spine fires them. Poses are not computed (nothing is drawn).
using System;

namespace Spine
{
    /// <summary>Mix (crossfade) durations between animations of one skeleton.</summary>
    public class AnimationStateData
    {
        public AnimationStateData(SkeletonData skeletonData)
        {
            SkeletonData = skeletonData ?? throw new ArgumentNullException(nameof(skeletonData));
        }

        public SkeletonData SkeletonData { get; }
        public float DefaultMix { get; set; }

        /// <summary>The mix duration from one animation to another: DefaultMix (no per-pair mixes are set here).</summary>
        public float GetMix(Animation from, Animation to)
        {
            return DefaultMix;
        }
    }

    /// <summary>One animation played on a track, with its timing and its own notifications.</summary>
    public class TrackEntry
    {
        internal bool Updated;
        internal bool CompleteFired;

        public Animation Animation { get; internal set; }
        public int TrackIndex { get; internal set; }
        public bool Loop { get; set; }
        public float Delay { get; set; }
        public float TrackTime { get; set; }
        public float TimeScale { get; set; } = 1;
        public float AnimationStart { get; set; }
        public float AnimationEnd { get; set; }
        public float MixDuration { get; set; }
        public MixBlend MixBlend { get; set; } = MixBlend.Replace;
        public TrackEntry Next { get; internal set; }
        public TrackEntry Previous { get; internal set; }

        /// <summary>True once the track time has reached the animation's length.</summary>
        public bool IsComplete => TrackTime >= AnimationEnd - AnimationStart;

        public event AnimationState.TrackEntryDelegate Start, Interrupt, End, Dispose, Complete;
        public event AnimationState.TrackEntryEventDelegate Event;

        internal void OnStart() { Start?.Invoke(this); }
        internal void OnInterrupt() { Interrupt?.Invoke(this); }
        internal void OnEnd() { End?.Invoke(this); }
        internal void OnDispose() { Dispose?.Invoke(this); }
        internal void OnComplete() { Complete?.Invoke(this); }
        internal void OnEvent(Spine.Event e) { Event?.Invoke(this, e); }

        public override string ToString()
        {
            return Animation == null ? "<none>" : Animation.Name;
        }
    }

    /// <summary>Plays animations on numbered tracks and reports their progress.</summary>
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Spine.Event e);

        public AnimationState(AnimationStateData data)
        {
            Data = data ?? throw new ArgumentNullException(nameof(data));
        }

        public AnimationStateData Data { get; }
        public ExposedList<TrackEntry> Tracks { get; } = new ExposedList<TrackEntry>();
        public float TimeScale { get; set; } = 1;

        public event TrackEntryDelegate Start, Interrupt, End, Dispose, Complete;
        public event TrackEntryEventDelegate Event;

        /// <summary>Advances every track by delta seconds (times TimeScale): fires frame events and Complete, starts due queued entries.</summary>
        public void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < Tracks.Count; i++)
            {
                TrackEntry current = Tracks.Items[i];
                if (current == null)
                {
                    continue;
                }
                float d = delta * current.TimeScale;
                if (current.Delay > 0)
                {
                    current.Delay -= d;
                    if (current.Delay > 0)
                    {
                        continue;
                    }
                    d = -current.Delay;
                    current.Delay = 0;
                }
                Advance(current, d);
                // Queued entries become current once the current entry's track time reaches their delay.
                while (Tracks.Items[i] == current && current.Next != null && current.TrackTime >= current.Next.Delay)
                {
                    TrackEntry next = current.Next;
                    float over = current.TimeScale == 0 ? 0 : (current.TrackTime - next.Delay) / current.TimeScale * next.TimeScale;
                    current.Next = null;
                    next.Previous = null;
                    next.Delay = 0;
                    SetCurrent(i, next, true);
                    if (Tracks.Items[i] != next)
                    {
                        break;
                    }
                    Advance(next, over);
                    current = next;
                }
            }
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            return SetAnimation(trackIndex, Find(animationName), loop);
        }

        /// <summary>Plays the animation now on the track, replacing the current entry and discarding queued ones.</summary>
        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            if (animation == null)
            {
                throw new ArgumentNullException(nameof(animation));
            }
            TrackEntry current = ExpandToIndex(trackIndex);
            if (current != null)
            {
                DisposeQueue(current.Next);
                current.Next = null;
            }
            TrackEntry entry = NewEntry(trackIndex, animation, loop, current);
            SetCurrent(trackIndex, entry, true);
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            return AddAnimation(trackIndex, Find(animationName), loop, delay);
        }

        /// <summary>
        /// Queues the animation after the track's last entry. delay &gt; 0 counts from the start of the
        /// previous entry; delay &lt;= 0 counts from the previous entry's end (its next loop end when it
        /// loops), less the mix duration. On an empty track it plays at once, like SetAnimation.
        /// </summary>
        public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
        {
            if (animation == null)
            {
                throw new ArgumentNullException(nameof(animation));
            }
            TrackEntry last = ExpandToIndex(trackIndex);
            while (last != null && last.Next != null)
            {
                last = last.Next;
            }
            TrackEntry entry = NewEntry(trackIndex, animation, loop, last);
            if (last == null)
            {
                SetCurrent(trackIndex, entry, true);
                entry.Delay = Math.Max(delay, 0);
                return entry;
            }
            last.Next = entry;
            entry.Previous = last;
            if (delay <= 0)
            {
                float duration = last.AnimationEnd - last.AnimationStart;
                if (duration == 0)
                {
                    delay += last.TrackTime;
                }
                else if (last.Loop)
                {
                    delay += duration * (1 + (int)Math.Floor(last.TrackTime / duration));
                }
                else
                {
                    delay += Math.Max(duration, last.TrackTime);
                }
                delay -= entry.MixDuration;
            }
            entry.Delay = Math.Max(delay, 0);
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex >= 0 && trackIndex < Tracks.Count ? Tracks.Items[trackIndex] : null;
        }

        /// <summary>Removes the track's entries: End then Dispose for the current one, Dispose for queued ones.</summary>
        public void ClearTrack(int trackIndex)
        {
            TrackEntry current = GetCurrent(trackIndex);
            if (current == null)
            {
                return;
            }
            TrackEntry queued = current.Next;
            current.Next = null;
            Tracks.Items[trackIndex] = null;
            DisposeQueue(queued);
            current.OnEnd();
            End?.Invoke(current);
            current.OnDispose();
            Dispose?.Invoke(current);
        }

        public void ClearTracks()
        {
            for (int i = 0; i < Tracks.Count; i++)
            {
                ClearTrack(i);
            }
            Tracks.Clear();
        }

        private Animation Find(string animationName)
        {
            return Data.SkeletonData.FindAnimation(animationName) ?? throw new ArgumentException("Animation not found: " + animationName, nameof(animationName));
        }

        private TrackEntry ExpandToIndex(int index)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
            if (index < Tracks.Count)
            {
                return Tracks.Items[index];
            }
            Tracks.Resize(index + 1);
            return null;
        }

        private TrackEntry NewEntry(int trackIndex, Animation animation, bool loop, TrackEntry last)
        {
            return new TrackEntry
            {
                Animation = animation,
                TrackIndex = trackIndex,
                Loop = loop,
                AnimationEnd = animation.Duration,
                MixDuration = last == null ? 0 : Data.GetMix(last.Animation, animation)
            };
        }

        /// <summary>Makes entry current: Interrupt for the old one, Start for the new one, then End and Dispose for the old one.</summary>
        private void SetCurrent(int index, TrackEntry entry, bool interrupt)
        {
            TrackEntry old = Tracks.Items[index];
            Tracks.Items[index] = entry;
            if (old != null && interrupt)
            {
                old.OnInterrupt();
                Interrupt?.Invoke(old);
            }
            entry.OnStart();
            Start?.Invoke(entry);
            if (old != null)
            {
                old.OnEnd();
                End?.Invoke(old);
                old.OnDispose();
                Dispose?.Invoke(old);
            }
        }

        private void DisposeQueue(TrackEntry entry)
        {
            while (entry != null)
            {
                TrackEntry next = entry.Next;
                entry.Next = null;
                entry.OnDispose();
                Dispose?.Invoke(entry);
                entry = next;
            }
        }

        /// <summary>Moves the entry's track time on by d and fires its frame events, then Complete if a loop or the animation ended.</summary>
        private void Advance(TrackEntry entry, float d)
        {
            float last = entry.TrackTime;
            bool first = !entry.Updated;
            entry.Updated = true;
            entry.TrackTime += d;
            float duration = entry.AnimationEnd - entry.AnimationStart;
            entry.Animation.FireEvents(entry.AnimationStart + last, entry.AnimationStart + entry.TrackTime, entry.Loop, first, e =>
            {
                entry.OnEvent(e);
                Event?.Invoke(entry, e);
            });
            bool complete;
            if (entry.Loop)
            {
                complete = duration == 0 ? (d > 0 || first) : Math.Floor(last / duration) < Math.Floor(entry.TrackTime / duration);
            }
            else
            {
                complete = !entry.CompleteFired && entry.TrackTime >= duration;
            }
            if (complete)
            {
                entry.CompleteFired = true;
                entry.OnComplete();
                Complete?.Invoke(entry);
            }
        }
    }
}
