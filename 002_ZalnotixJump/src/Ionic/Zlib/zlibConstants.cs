/*
 * Internal enums; ZlibStreamFlavor uses three consecutive explicit hex values rather than values
 * starting at 0.
 */
namespace Ionic.Zlib
{
    internal enum BlockState
    {
        NeedMore,
        BlockDone,
        FinishStarted,
        FinishDone
    }

    internal enum ZlibStreamFlavor
    {
        ZLIB = 0x79E,
        DEFLATE = 0x79F,
        GZIP = 0x7A0
    }
}
