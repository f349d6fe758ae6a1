/*
 * Implemented by objects that expose a MessageListener through Listener.
 */
namespace NetworkCommon
{
    public interface IMessageListener
    {
        MessageListener Listener { get; }
    }
}
