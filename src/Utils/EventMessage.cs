namespace PC8824.Utils
{
    /// <summary>
    /// What EventBus hands on: the kind of event and its data.
    /// </summary>
    public class EventMessage
    {
        public EventType eventType;
        public object data;

        public EventMessage(EventType eventType, object data)
        {
            this.eventType = eventType;
            this.data = data;
        }
    }
}
