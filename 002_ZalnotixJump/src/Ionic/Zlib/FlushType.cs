/*
 * Five flush modes from None (0) through Finish (4), so None is the default.
 */
namespace Ionic.Zlib
{
    public enum FlushType
    {
        None,
        Partial,
        Sync,
        Full,
        Finish
    }
}
