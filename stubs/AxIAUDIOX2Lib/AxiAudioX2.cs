// Stand-in for the audio editor ActiveX control (AudioEditor.ocx) as hosted by AxIAUDIOX2Lib: not
// the real control. It plays and records on the virtual sound device of stubs/native/SoundDevice
// (the same stand-in as the PlayRecord library), and only holds the members the project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace AxIAUDIOX2Lib
{
    public delegate void _DiAudioX2Events_NewDataComingEventHandler(object sender, _DiAudioX2Events_NewDataComingEvent e);

    public class _DiAudioX2Events_NewDataComingEvent
    {
        public int bufNum;
        public _DiAudioX2Events_NewDataComingEvent(int bufNum) { this.bufNum = bufNum; }
    }

    /// <summary>
    /// The wrapper that the ActiveX importer generates derives from System.Windows.Forms.AxHost and
    /// hosts the registered OCX. This class derives from plain Control instead, so it has no COM
    /// object behind it and none of AxHost's members, such as GetOcx or the OCX state properties.
    /// </summary>
    public class AxiAudioX2 : Control
    {
        const string DLL = "PlayRecord.dll";
        delegate int SoundIn(IntPtr buffer, uint size, IntPtr user);
        [DllImport(DLL)] static extern int SetSoundInCallBackInfo(SoundIn fun, IntPtr user);
        [DllImport(DLL)] static extern int Play(string file);
        [DllImport(DLL)] static extern int PlayRange(string file, int start, int end, int kind);
        [DllImport(DLL)] static extern int GetStatus();
        [DllImport(DLL)] static extern int GetPlayPosInMS();
        [DllImport(DLL)] static extern float GetEnergy();
        [DllImport(DLL)] static extern int RecordWithFormat(string file, int rate, int bits, int ch);
        [DllImport(DLL, EntryPoint = "StopRecord")] static extern int NativeStopRecord();
        [DllImport(DLL, EntryPoint = "StopPlay")] static extern int NativeStopPlay();
        [DllImport(DLL)] static extern int PauseRecord();
        [DllImport(DLL, EntryPoint = "PausePlay")] static extern int NativePausePlay();
        [DllImport(DLL, EntryPoint = "ResumePlay")] static extern int NativeResumePlay();
        [DllImport(DLL)] static extern int SetParam(string key, string value, int len);
        [DllImport(DLL)] static extern int GetAutioParamNew(string file, string key, StringBuilder value, ref int len);
        [DllImport(DLL)] static extern int ChangeWavToMP3(string wav, string mp3);

        readonly SoundIn soundIn;
        readonly List<byte[]> recBuffers = new List<byte[]>();
        readonly string recTemp = Path.Combine(Path.GetTempPath(), "AxiAudioX2_" + Guid.NewGuid().ToString("N") + ".wav");
        string fileName;
        int selStart = -1, selEnd = -1;

        public event _DiAudioX2Events_NewDataComingEventHandler NewDataComing;

        public AxiAudioX2()
        {
            soundIn = OnSoundIn;
            RecSamplesPerSec = 16000;
            SampleWidth = 16;
            Volume = 65535;
        }

        int OnSoundIn(IntPtr buffer, uint size, IntPtr user)
        {
            byte[] data = new byte[size];
            Marshal.Copy(buffer, data, 0, (int)size);
            int num;
            lock (recBuffers) { recBuffers.Add(data); num = recBuffers.Count; }
            NewDataComing?.Invoke(this, new _DiAudioX2Events_NewDataComingEvent(num));
            return 0;
        }

        string AudioParam(string file, string key)
        {
            int len = 32;
            var sb = new StringBuilder(len);
            return GetAutioParamNew(file, key, sb, ref len) == 0 ? sb.ToString() : "0";
        }

        public int IsDrawWav { get; set; }
        public int RecSamplesPerSec { get; set; }
        public int SampleWidth { get; set; }
        public int nSamplesPerSec { get { return fileName == null ? 0 : int.Parse(AudioParam(fileName, "audio_samples_per_second")); } }
        public float AudioLength { get { return fileName == null ? 0 : int.Parse(AudioParam(fileName, "audio_len_mini_second")) / 1000f; } }
        public float CurrentPosition { get { return GetPlayPosInMS() / 1000f; } }
        public float CurAudioEnergy { get { return GetEnergy(); } }

        /// <summary> 0 recording, 1 playing, 2 paused, -1 idle. </summary>
        public int CurrentStatus
        {
            get
            {
                switch (GetStatus())
                {
                    case 0x100: return 0;
                    case 0x1: return 1;
                    case 0x11: case 0x1100: return 2;
                    default: return -1;
                }
            }
        }

        int volume;
        public int Volume
        {
            get { return volume; }
            set { volume = value; SetParam("PlayVolume", value.ToString(), value.ToString().Length); }
        }

        public void OpenFile(string file) { fileName = file; selStart = selEnd = -1; }
        public void SetSelectRange(int start, int end) { selStart = start; selEnd = end; }
        public void Play()
        {
            if (selStart >= 0) PlayRange(fileName, selStart, selEnd, 1); else Play(fileName);
        }
        public void StopPlay() { NativeStopPlay(); }
        public void PausePlay() { NativePausePlay(); }
        public void ResumePlay() { NativeResumePlay(); }
        public void Close() { fileName = null; }

        public void Recorder()
        {
            lock (recBuffers) recBuffers.Clear();
            SetSoundInCallBackInfo(soundIn, IntPtr.Zero);
            RecordWithFormat(recTemp, RecSamplesPerSec, SampleWidth, 1);
        }
        public void PauseRecorder() { PauseRecord(); }
        public void StopRecord() { NativeStopRecord(); }
        public void SaveFile(string file) { if (File.Exists(recTemp)) File.Copy(recTemp, file, true); }
        public int GetRecBufferSize() { lock (recBuffers) return recBuffers.Count == 0 ? 0 : recBuffers[recBuffers.Count - 1].Length; }
        public void GetRecData(int index, ref object data) { lock (recBuffers) data = recBuffers[index]; }
        public void ChangeToMp3(string mp3) { if (ChangeWavToMP3(fileName, mp3) != 0) throw new NotSupportedException("mp3"); }

        public void SelectMicphone() { }
        public void SetAccuEnabled(int v) { Set("SetAccuEnabled", v); }
        public void SetAccuAttackTime(int v) { Set("SetAccuAttackTime", v); }
        public void SetAccuAttackLevel(int v) { Set("SetAccuAttackLevel", v); }
        public void SetAGCEnabled(int v) { Set("SetAGCEnabled", v); }
        public void SetAGCLowLevel(int v) { Set("SetAGCLowLevel", v); }
        public void SetAGCHighLevel(int v) { Set("SetAGCHighLevel", v); }
        public void SetAGCAttackTime(int v) { Set("SetAGCAttackTime", v); }
        void Set(string key, int v) { SetParam(key, v.ToString(), v.ToString().Length); }

    }
}
