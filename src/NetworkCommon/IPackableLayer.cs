/*
 * Exposes an object's ePackableLayer flags, a byte-sized bit set.
 */
namespace NetworkCommon
{
    public interface IPackableLayer
    {
        ePackableLayer Layer { get; }
    }
}
