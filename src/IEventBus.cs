/*
 * The minimal contract a bus needs to receive forwarded events as a child.
 */
namespace com.torvinex.eventbus
{
    public interface IEventBus
    {
        void Fire<T>(T event_) where T : struct;
    }
}
