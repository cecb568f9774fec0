namespace UniversalAutomation
{
    /// <summary>
    /// Jobs subscribe to an event by publishing an event subscriber
    /// The publisher has to be of some enity type (Script, Job, Schedule, etc).
    /// The subscriber has to be a valid job associated with the publisher.
    /// </summary>
    public class Event
    {
        /// <summary>
        /// The identifier for this event
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// The name of the event
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// The description of the event
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// The entity associated with the event
        /// </summary>
        public Script Script { get; set; }
        /// <summary>
        /// The entity identifier
        /// </summary>
        public long EntityId { get; set; }
        /// <summary>
        /// The event type
        /// </summary>
        public EventType EventType { get; set; }
    }
}
