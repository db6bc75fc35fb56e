/*
 * Tags each EventMessage so handlers can tell what its data holds.
 */
namespace PC8824.Utils
{
    public enum EventType
    {
        LossCall,
        Calling,
        Broadcast,
        Reminder
    }
}
