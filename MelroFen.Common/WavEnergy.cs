using System;
using System.Collections.Generic;
using System.IO;

namespace MelroFen.Common
{
    /// <summary>
    /// Level and join PCM WAV files.
    /// </summary>
    public class WavEnergy
    {
        /// <summary>
        /// Scales a 16-bit PCM WAV in place so that its loudest sample reaches 90% of full scale.
        /// Other formats and silent files are left as they are.
        /// </summary>
        public static void AdjustEnergy(string wavFile)
        {
            byte[] wav = File.ReadAllBytes(wavFile);
            int fmt, data, dataLen;
            if (!FindChunks(wav, out fmt, out data, out dataLen) || BitConverter.ToInt16(wav, fmt + 14) != 16)
                return;
            int peak = 0;
            for (int i = data; i + 1 < data + dataLen; i += 2)
                peak = Math.Max(peak, Math.Abs((int)BitConverter.ToInt16(wav, i)));
            if (peak == 0)
                return;
            double gain = 32767 * 0.9 / peak;
            for (int i = data; i + 1 < data + dataLen; i += 2)
            {
                short s = (short)Math.Max(short.MinValue, Math.Min(short.MaxValue, Math.Round(BitConverter.ToInt16(wav, i) * gain)));
                wav[i] = (byte)s;
                wav[i + 1] = (byte)(s >> 8);
            }
            File.WriteAllBytes(wavFile, wav);
        }

        /// <summary>
        /// Writes the sound of the given WAV files one after another into output, in the format of
        /// the first file.
        /// </summary>
        public static void Concatenate(string output, List<string> files)
        {
            byte[] fmtChunk = null;
            MemoryStream pcm = new MemoryStream();
            foreach (string file in files)
            {
                byte[] wav = File.ReadAllBytes(file);
                int fmt, data, dataLen;
                if (!FindChunks(wav, out fmt, out data, out dataLen))
                    throw new InvalidDataException(file + " is not a PCM WAV file");
                if (fmtChunk == null)
                {
                    fmtChunk = new byte[16];
                    Array.Copy(wav, fmt, fmtChunk, 0, 16);
                }
                pcm.Write(wav, data, dataLen);
            }
            using (BinaryWriter w = new BinaryWriter(File.Create(output)))
            {
                w.Write("RIFF".ToCharArray());
                w.Write((int)(36 + pcm.Length));
                w.Write("WAVEfmt ".ToCharArray());
                w.Write(16);
                w.Write(fmtChunk);
                w.Write("data".ToCharArray());
                w.Write((int)pcm.Length);
                pcm.WriteTo(w.BaseStream);
            }
        }

        /// <summary>
        /// Finds the body of the "fmt " chunk and the "data" chunk (its offset and length).
        /// </summary>
        private static bool FindChunks(byte[] wav, out int fmt, out int data, out int dataLen)
        {
            fmt = data = dataLen = -1;
            if (wav.Length < 12 || System.Text.Encoding.ASCII.GetString(wav, 0, 4) != "RIFF")
                return false;
            for (int pos = 12; pos + 8 <= wav.Length; )
            {
                string id = System.Text.Encoding.ASCII.GetString(wav, pos, 4);
                int size = BitConverter.ToInt32(wav, pos + 4);
                if (id == "fmt ")
                    fmt = pos + 8;
                else if (id == "data")
                {
                    data = pos + 8;
                    dataLen = Math.Min(size, wav.Length - data);
                    break;
                }
                pos += 8 + size + (size & 1);
            }
            return fmt >= 0 && data >= 0;
        }
    }
}
