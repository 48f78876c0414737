// Stand-in for the 7-Zip LZMA SDK's SevenZip.Compression.LZMA.Encoder: raw LZMA encoding handed to SharpCompress's LzmaStream.
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip.Compression.LZMA
{
    /// <summary>
    /// Encodes with the SDK's defaults (lc 3, lp 0, pb 2, 4 MiB dictionary, 32 fast bytes, no end
    /// marker), so the stream needs the unpacked length that the caller stores beside it.
    /// </summary>
    public class Encoder
    {
        private const int DictionarySize = 1 << 22;
        private const int NumFastBytes = 32;
        private const int Lc = 3;
        private const int Lp = 0;
        private const int Pb = 2;

        /// <summary>
        /// The 5-byte LZMA properties: (pb * 5 + lp) * 9 + lc, then the dictionary size, little-endian.
        /// </summary>
        public void WriteCoderProperties(Stream outStream)
        {
            byte[] properties = new byte[5];
            properties[0] = (byte)((Pb * 5 + Lp) * 9 + Lc);
            for (int i = 0; i < 4; i++)
            {
                properties[1 + i] = (byte)((DictionarySize >> (8 * i)) & 0xFF);
            }
            outStream.Write(properties, 0, 5);
        }

        /// <summary>
        /// Reads inStream to its end and writes the LZMA data (without properties) to outStream.
        /// inSize and outSize are not needed, as in the SDK.
        /// </summary>
        public void Code(Stream inStream, Stream outStream, Int64 inSize, Int64 outSize, ICodeProgress progress)
        {
            CountingStream counter = new CountingStream(outStream);
            LzmaEncoderProperties properties = new LzmaEncoderProperties(false, DictionarySize, NumFastBytes);
            long read = 0;
            using (LzmaStream lzma = new LzmaStream(properties, false, counter))
            {
                byte[] buffer = new byte[1 << 16];
                int n;
                while ((n = inStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    lzma.Write(buffer, 0, n);
                    read += n;
                    if (progress != null)
                    {
                        progress.SetProgress(read, counter.Written);
                    }
                }
            }
            if (progress != null)
            {
                progress.SetProgress(read, counter.Written);
            }
        }

        /// <summary>
        /// Passes writes on to the caller's stream, counts them, and leaves the stream open when
        /// the encoder is disposed.
        /// </summary>
        private sealed class CountingStream : Stream
        {
            private readonly Stream _inner;

            public long Written;

            public CountingStream(Stream inner)
            {
                _inner = inner;
            }

            public override bool CanRead { get { return false; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return true; } }
            public override long Length { get { return Written; } }
            public override long Position { get { return Written; } set { throw new NotSupportedException(); } }

            public override void Flush()
            {
                _inner.Flush();
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                throw new NotSupportedException();
            }

            public override long Seek(long offset, SeekOrigin origin)
            {
                throw new NotSupportedException();
            }

            public override void SetLength(long value)
            {
                throw new NotSupportedException();
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                _inner.Write(buffer, offset, count);
                Written += count;
            }

            public override void WriteByte(byte value)
            {
                _inner.WriteByte(value);
                Written++;
            }
        }
    }
}
