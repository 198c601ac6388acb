/*
 * Callback shapes for audio data. RecordDataCallback is the event type that SndUtilSpeech raises
 * with each copied recording buffer.
 */
using System;

namespace MelroFen.Speech
{
    public struct SoundInCallBackWithVolInfo
    {
        public IntPtr fun;
        public IntPtr userdata;
    }

    public delegate void RecordDataCallback(byte[] RecordData);

    public delegate int SoundInCallBackWithVolFun(IntPtr buffer, uint size, uint vol, uint booststatus, IntPtr userdata);
}
