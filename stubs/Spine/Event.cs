// Stand-in for Spine (spine-csharp): Event and EventData, the named frame events of an animation.
namespace Spine
{
    /// <summary>The setup values of a named event.</summary>
    public class EventData
    {
        public EventData(string name)
        {
            Name = name ?? throw new System.ArgumentNullException(nameof(name));
        }

        public string Name { get; }
        public int Int { get; set; }
        public float Float { get; set; }
        public string String { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>One firing of an event at a time in an animation, with its values.</summary>
    public class Event
    {
        public Event(float time, EventData data)
        {
            Data = data ?? throw new System.ArgumentNullException(nameof(data));
            Time = time;
            Int = data.Int;
            Float = data.Float;
            String = data.String;
        }

        public EventData Data { get; }
        public float Time { get; }
        public int Int { get; set; }
        public float Float { get; set; }
        public string String { get; set; }

        /// <summary>The event's name, as spine-csharp gives it.</summary>
        public override string ToString()
        {
            return Data.Name;
        }
    }
}
