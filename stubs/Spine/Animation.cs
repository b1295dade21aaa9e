// Stand-in for Spine (spine-csharp): Animation, Timeline, EventTimeline and MixBlend.
using System;

namespace Spine
{
    /// <summary>How an animation's pose combines with the pose below it.</summary>
    public enum MixBlend
    {
        Setup,
        First,
        Replace,
        Add
    }

    /// <summary>A named set of timelines lasting Duration seconds.</summary>
    public class Animation
    {
        public Animation(string name, ExposedList<Timeline> timelines, float duration)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            Timelines = timelines ?? new ExposedList<Timeline>();
            Duration = duration;
        }

        public string Name { get; }
        public ExposedList<Timeline> Timelines { get; }
        public float Duration { get; set; }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>Calls fire for each event keyed in the time span (lastTime, time], wrapping when looping.</summary>
        internal void FireEvents(float lastTime, float time, bool loop, bool first, Action<Event> fire)
        {
            for (int i = 0; i < Timelines.Count; i++)
            {
                if (!(Timelines.Items[i] is EventTimeline timeline))
                {
                    continue;
                }
                float from = first ? -1f : lastTime;
                if (loop && Duration > 0)
                {
                    int fromLoop = (int)Math.Floor(lastTime / Duration), toLoop = (int)Math.Floor(time / Duration);
                    float start = first ? -1f : lastTime - fromLoop * Duration;
                    float end = time - toLoop * Duration;
                    if (fromLoop == toLoop)
                    {
                        timeline.Fire(start, end, fire);
                    }
                    else
                    {
                        timeline.Fire(start, Duration, fire);
                        timeline.Fire(-1f, end, fire);
                    }
                }
                else
                {
                    timeline.Fire(Math.Min(from, Duration), Math.Min(time, Duration), fire);
                }
            }
        }
    }

    /// <summary>Base of the keyed values of an animation.</summary>
    public abstract class Timeline
    {
    }

    /// <summary>Fires events at keyed times.</summary>
    public class EventTimeline : Timeline
    {
        public EventTimeline(int frameCount)
        {
            Frames = new float[frameCount];
            Events = new Event[frameCount];
        }

        public float[] Frames { get; }
        public Event[] Events { get; }
        public int FrameCount => Frames.Length;

        /// <summary>Keys an event at its time; frames are kept in time order by the caller.</summary>
        public void SetFrame(int frame, Event e)
        {
            Frames[frame] = e.Time;
            Events[frame] = e;
        }

        internal void Fire(float lastTime, float time, Action<Event> fire)
        {
            for (int i = 0; i < Frames.Length; i++)
            {
                if (Frames[i] > lastTime && Frames[i] <= time && Events[i] != null)
                {
                    fire(Events[i]);
                }
            }
        }
    }
}
