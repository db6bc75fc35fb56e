/*
 * Subscribers implement handle to receive every message posted through EventBus.
 */
namespace PC8824.Utils
{
    public interface EventCallBack
    {
        void handle(EventMessage eventMessage);
    }
}
