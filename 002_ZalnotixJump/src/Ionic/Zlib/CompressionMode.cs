/*
 * A two-value switch where Compress is 0 and Decompress is 1.
 */
namespace Ionic.Zlib
{
    public enum CompressionMode
    {
        Compress,
        Decompress
    }
}
