/*
 * Enums that configure the zlib codec: direction, strategy and flush behaviour, plus internal
 * block states, deflate speed flavors and stream framing formats.
 */
namespace BestHTTP.Decompression.Zlib
{
    internal enum BlockState
    {
        NeedMore,
        BlockDone,
        FinishStarted,
        FinishDone
    }

    public enum CompressionMode
    {
        Compress,
        Decompress
    }

    public enum CompressionStrategy
    {
        Default,
        Filtered,
        HuffmanOnly
    }

    internal enum DeflateFlavor
    {
        Store,
        Fast,
        Slow
    }

    public enum FlushType
    {
        None,
        Partial,
        Sync,
        Full,
        Finish
    }

    internal enum ZlibStreamFlavor
    {
        /// <summary>
        /// Numbered from 1950 rather than zero, so a zero-initialized field matches no framing
        /// flavor.
        /// </summary>
        ZLIB = 1950,
        DEFLATE = 1951,
        GZIP = 1952
    }
}
