/*
 * Three strategy values, where Default is 0 and so is the enum's default value.
 */
namespace Ionic.Zlib
{
    public enum CompressionStrategy
    {
        Default,
        Filtered,
        HuffmanOnly
    }
}
