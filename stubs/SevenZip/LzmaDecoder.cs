// Stand-in for the 7-Zip LZMA SDK's SevenZip.Compression.LZMA.Decoder: raw LZMA decoding handed to SharpCompress's decoder.
using System;
using System.IO;

namespace SevenZip.Compression.LZMA
{
    public class Decoder
    {
        private readonly SharpCompress.Compressors.LZMA.Decoder _decoder = new SharpCompress.Compressors.LZMA.Decoder();

        /// <summary>
        /// Takes the 5-byte properties that precede the LZMA data.
        /// </summary>
        public void SetDecoderProperties(byte[] properties)
        {
            _decoder.SetDecoderProperties(properties);
        }

        /// <summary>
        /// Decodes outSize bytes (or up to the end marker when outSize is -1) from inStream into outStream.
        /// </summary>
        public void Code(Stream inStream, Stream outStream, Int64 inSize, Int64 outSize, ICodeProgress progress)
        {
            // Nothing to unpack (SharpCompress would fail on the empty stream's range-coder flush).
            if (outSize == 0)
            {
                return;
            }
            _decoder.Code(inStream, outStream, inSize, outSize, progress == null ? null : new ProgressBridge(progress));
        }

        private sealed class ProgressBridge : SharpCompress.Compressors.LZMA.ICodeProgress
        {
            private readonly ICodeProgress _progress;

            public ProgressBridge(ICodeProgress progress)
            {
                _progress = progress;
            }

            public void SetProgress(long inSize, long outSize)
            {
                _progress.SetProgress(inSize, outSize);
            }
        }
    }
}
