/*
 * Decodes wideband Speex packets into 16-bit PCM bytes and can also save the raw packets to a file
 * through a page-buffered writer. A non-empty path in the constructor opens that file. Call
 * DecodeSpeexAudio once per packet. Close then flushes the writer and releases the file.
 */
using System;
using System.IO;
using NSpeex;
using NAudio.Wave;

namespace Evaluater
{
    public class AudioDecoder
    {
        private Stream spxAudioStream;
        private JDP.SpeexWriter speexWriter;
        /// <summary>
        /// The decoder is created once per instance, so decoder state carries over from one packet
        /// to the next.
        /// </summary>
        SpeexDecoder speexDecoder = new SpeexDecoder(BandMode.Wide, true);       

        public AudioDecoder(string speexFile)
        {
            if (!string.IsNullOrEmpty(speexFile))
            {
                // FileMode.Create truncates any existing file at that path.
                spxAudioStream = new FileStream(speexFile, FileMode.Create);
                speexWriter = new JDP.SpeexWriter(spxAudioStream,100000);
            }
        }

        public void Close()
        {
            if (speexWriter != null)
            {
                // Writes out whatever the writer still holds before the stream underneath it is
                // closed.
                speexWriter.Finish();
            }

            if (spxAudioStream != null)
            {
                spxAudioStream.Close();
                spxAudioStream = null;
            }
        }
                
        public byte[] DecodeSpeexAudio(byte[] spxAudioData, int dataLength)
        {
            if (speexWriter != null)
            {
                speexWriter.WriteChunk(spxAudioData, 0);
                // Packets build up in the writer's buffer and are written out as a page only once
                // that buffer fills.
                if (speexWriter.BufferFull)
                {
                    speexWriter.WritePage();
                }
            }           


            //解码后音频放到 pcmBuffer 中  
            byte[] pcmData = new byte[speexDecoder.FrameSize * 4 * 5];
            var pcmBuffer = new WaveBuffer(pcmData);      

            int nFrames = speexDecoder.Decode(spxAudioData, 0, dataLength, pcmBuffer.ShortBuffer, 0, false);
            // The decode result is taken as a count of 16-bit samples in the short view, so the
            // byte length is twice that; for example, 320 samples give 640 bytes.
            int pcmLen = nFrames * 2;
            byte[] pcmDataRet = new byte[pcmLen];
            Array.Copy(pcmData, 0, pcmDataRet, 0, pcmLen);
            return pcmDataRet;
        }      
    }
}
