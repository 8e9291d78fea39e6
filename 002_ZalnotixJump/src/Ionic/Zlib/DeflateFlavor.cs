/*
 * An internal three-value enum where Store is 0 and so is the default.
 */
namespace Ionic.Zlib
{
    internal enum DeflateFlavor
    {
        Store,
        Fast,
        Slow
    }
}
