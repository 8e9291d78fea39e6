// Stand-in for DotNetZip's Ionic.Zlib.DeflateStream: raw deflate handed on to System.IO.Compression.DeflateStream.
using System.IO;
using Net = System.IO.Compression;

namespace Ionic.Zlib
{
    /// <summary>
    /// Wraps System.IO.Compression.DeflateStream and forwards every stream call to it, so data is
    /// raw deflate with no zlib or gzip header.
    /// </summary>
    public class DeflateStream : Stream
    {
        private readonly Net.DeflateStream inner;

        /// <summary>
        /// Uses CompressionLevel.Default. The level only matters when compressing.
        /// </summary>
        public DeflateStream(Stream stream, CompressionMode mode)
            : this(stream, mode, CompressionLevel.Default)
        {
        }

        public DeflateStream(Stream stream, CompressionMode mode, CompressionLevel level)
        {
            // Levels map by comparing the enum's underlying values. None maps to NoCompression,
            // anything below Default to Fastest, anything from Default up to but not including
            // BestCompression to Optimal, and the rest to SmallestSize.
            inner = mode == CompressionMode.Decompress
                ? new Net.DeflateStream(stream, Net.CompressionMode.Decompress)
                : new Net.DeflateStream(stream, level == CompressionLevel.None ? Net.CompressionLevel.NoCompression
                    : level < CompressionLevel.Default ? Net.CompressionLevel.Fastest
                    : level < CompressionLevel.BestCompression ? Net.CompressionLevel.Optimal
                    : Net.CompressionLevel.SmallestSize);
        }

        public override bool CanRead { get { return inner.CanRead; } }
        /// <summary>
        /// CanSeek is fixed at false. Length, Position, Seek and SetLength still forward to the
        /// inner deflate stream, which throws NotSupportedException for them.
        /// </summary>
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return inner.CanWrite; } }
        public override long Length { get { return inner.Length; } }
        public override long Position { get { return inner.Position; } set { inner.Position = value; } }

        public override void Flush() { inner.Flush(); }
        public override int Read(byte[] buffer, int offset, int count) { return inner.Read(buffer, offset, count); }
        public override void Write(byte[] buffer, int offset, int count) { inner.Write(buffer, offset, count); }
        public override long Seek(long offset, SeekOrigin origin) { return inner.Seek(offset, origin); }
        public override void SetLength(long value) { inner.SetLength(value); }

        protected override void Dispose(bool disposing)
        {
            // The inner stream was built without leaveOpen, so disposing it also closes the stream
            // passed to the constructor.
            if (disposing)
                inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
