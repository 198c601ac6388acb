// Stand-in for the NSpeex library (not on NuGet here): not the real codec. It holds the members the
// evaluation engine calls. The decoder has no Speex codec and refuses every frame, which the caller
// reports as bad audio; the writer keeps the chunks it is given and writes them out page by page.
using System;
using System.Collections.Generic;
using System.IO;

namespace NSpeex
{
    public enum BandMode
    {
        Wide
    }

    public class SpeexDecoder
    {
        public SpeexDecoder(BandMode mode, bool enhanced)
        {
            // A wide-band frame: 20 ms at 16 kHz.
            FrameSize = 320;
        }

        public int FrameSize { get; private set; }

        public int Decode(byte[] inData, int inOffset, int inCount, short[] outData, int outOffset, bool lostFrame)
        {
            throw new NotSupportedException("Speex decoding is not available in the NSpeex stand-in.");
        }
    }
}

namespace JDP
{
    public class SpeexWriter
    {
        private readonly Stream stream;
        private readonly int bufferSize;
        private readonly List<byte[]> chunks = new List<byte[]>();
        private int buffered;

        public SpeexWriter(Stream stream, int bufferSize)
        {
            this.stream = stream;
            this.bufferSize = bufferSize;
        }

        public bool BufferFull
        {
            get { return buffered >= bufferSize; }
        }

        public void WriteChunk(byte[] chunk, int granule)
        {
            chunks.Add(chunk);
            buffered += chunk.Length;
        }

        public void WritePage()
        {
            foreach (byte[] chunk in chunks)
            {
                stream.Write(chunk, 0, chunk.Length);
            }
            chunks.Clear();
            buffered = 0;
        }

        public void Finish()
        {
            WritePage();
            stream.Flush();
        }
    }
}
