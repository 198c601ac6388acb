using System;
using System.IO;
using System.Text;
using NLayer;

namespace CommonUtils
{
    public static class AudioUtility
    {
        /// <summary>
        /// Converts the MP3 file to a 16-bit PCM WAV file of the same rate and channels (decoded by
        /// NLayer). False when the source cannot be read or decoded.
        /// </summary>
        public static bool AuidoSimple(string mp3File, string wavFile)
        {
            try
            {
                using (MpegFile mp3 = new MpegFile(mp3File))
                using (BinaryWriter writer = new BinaryWriter(File.Create(wavFile)))
                {
                    writer.Write(Encoding.ASCII.GetBytes("RIFF"));
                    writer.Write(0);
                    writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                    writer.Write(16);
                    writer.Write((short)1);
                    writer.Write((short)mp3.Channels);
                    writer.Write(mp3.SampleRate);
                    writer.Write(mp3.SampleRate * mp3.Channels * 2);
                    writer.Write((short)(mp3.Channels * 2));
                    writer.Write((short)16);
                    writer.Write(Encoding.ASCII.GetBytes("data"));
                    writer.Write(0);

                    float[] samples = new float[4096];
                    int count, dataLength = 0;
                    while ((count = mp3.ReadSamples(samples, 0, samples.Length)) > 0)
                    {
                        for (int i = 0; i < count; i++)
                            writer.Write((short)(Math.Max(-1f, Math.Min(1f, samples[i])) * short.MaxValue));
                        dataLength += count * 2;
                    }
                    if (dataLength == 0)
                        throw new InvalidDataException(mp3File);

                    writer.Seek(4, SeekOrigin.Begin);
                    writer.Write(36 + dataLength);
                    writer.Seek(40, SeekOrigin.Begin);
                    writer.Write(dataLength);
                }
                return true;
            }
            catch (Exception)
            {
                if (File.Exists(wavFile))
                    File.Delete(wavFile);
                return false;
            }
        }

        public static string GetPath(string basePath, string name)
        {
            return Path.Combine(basePath, name);
        }

        /// <summary>
        /// Deletes the folder with everything in it.
        /// </summary>
        public static void DeleteDir(string path)
        {
            Directory.Delete(path, true);
        }
    }
}
