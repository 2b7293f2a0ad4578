// Stand-in for the Spine runtime's Spine.Event and Spine.EventData (Spine is not part of this project).
namespace Spine
{
    /// <summary>The named kind of an event keyed in animations.</summary>
    public class EventData
    {
        public EventData(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>An event keyed at a time (seconds) in an animation.</summary>
    public class Event
    {
        public Event(float time, EventData data)
        {
            Time = time;
            Data = data;
        }

        public EventData Data { get; private set; }

        public float Time { get; private set; }
    }
}
