// Stand-in for the decoder of the dictionary's word sound package (WordSound.tch), an outside
// format. It reads the package as a run of records, each a little-endian Int32 length followed by
// that many bytes of MP3, and writes the record at the given index to the output file. It is a
// stand-in.
using System.IO;

namespace TchDecoder
{
    public class TchDecorder
    {
        public void ReadMp3ByIndex(string tchFile, int index, string mp3File)
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(tchFile)))
            {
                for (int i = 0; i < index; i++)
                {
                    reader.BaseStream.Seek(reader.ReadInt32(), SeekOrigin.Current);
                }
                File.WriteAllBytes(mp3File, reader.ReadBytes(reader.ReadInt32()));
            }
        }
    }
}
