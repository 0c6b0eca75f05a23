// Stand-in for the LZMA SDK's decoder (SevenZip.Compression.LZMA.Decoder, with the project's CodeDelayed
// addition) and SevenZip.CoderPropID: hands the decoding on to SharpCompress's LzmaStream.
// The SDK interfaces (ICodeProgress, ISetDecoderProperties, ...) stay in src/SevenZip/ICoder.cs.
using System;
using System.Collections;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip
{
    /// <summary>Coder property ids of the LZMA SDK (ISetCoderProperties).</summary>
    public enum CoderPropID
    {
        DefaultProp = 0, DictionarySize, UsedMemorySize, Order, BlockSize, PosStateBits, LitContextBits,
        LitPosBits, NumFastBytes, MatchFinder, MatchFinderCycles, NumPasses, Algorithm, NumThreads, EndMarker
    }
}

namespace SevenZip.Compression.LZMA
{
    public class Decoder : ISetDecoderProperties
    {
        byte[] properties;

        /// <summary>The 5 property bytes of an LZMA stream (lc/lp/pb, dictionary size).</summary>
        public void SetDecoderProperties(byte[] properties)
        {
            if (properties == null || properties.Length < 5)
                throw new ArgumentException("LZMA decoder properties must be 5 bytes");
            this.properties = (byte[])properties.Clone();
        }

        /// <summary>Decodes inStream into outStream at once. outSize -1: up to the end marker.
        /// inSize is only reported to progress (as in the SDK). Neither stream is closed.</summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            IEnumerator steps = CodeDelayed(inStream, outStream, inSize, outSize, progress, 1 << 16);
            while (steps.MoveNext()) { }
        }

        /// <summary>The same decode as a coroutine: `chunk` decoded bytes are written between yields.</summary>
        public IEnumerator CodeDelayed(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress, int chunk)
        {
            if (properties == null)
                throw new InvalidOperationException("SetDecoderProperties was not called");
            long inStart = inStream.CanSeek ? inStream.Position : 0;
            if (inStream.CanSeek)
            {
                // Packed LZMA data always starts with a zero byte (the range coder's first byte).
                int first = inStream.ReadByte();
                inStream.Position = inStart;
                if (first != 0)
                    throw new InvalidDataException("not LZMA data");
            }
            // Not disposed: disposing LzmaStream would close the caller's input stream.
            // The rest of the input is all the packed data there is, so garbage ends there.
            LzmaStream lzma = new LzmaStream(properties, inStream, inStream.CanSeek ? inStream.Length - inStart : -1, outSize);
            byte[] buffer = new byte[Math.Max(1, chunk)];
            long written = 0;
            while (true)
            {
                int filled = 0, n;
                while (filled < buffer.Length && (n = lzma.Read(buffer, filled, buffer.Length - filled)) > 0)
                    filled += n;
                if (filled > 0)
                {
                    outStream.Write(buffer, 0, filled);
                    written += filled;
                    progress?.SetProgress(inStream.CanSeek ? inStream.Position - inStart : -1, written);
                }
                if (filled < buffer.Length)
                {
                    if (outSize >= 0 && written < outSize)
                        throw new InvalidDataException("LZMA data ends before its " + outSize + " bytes");
                    yield break;
                }
                yield return null;
            }
        }
    }
}
