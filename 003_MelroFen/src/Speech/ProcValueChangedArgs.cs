/*
 * Event argument classes with values set only in their constructors: one integer for progress,
 * level and similar events, and a result plus an error code for sound tests.
 */
using System;

namespace MelroFen.Speech
{
    /// <summary> 进度、音幅等数值变化事件参数 </summary>
    public class ProcValueChangedArgs : EventArgs
    {
        public ProcValueChangedArgs(int value)
        {
            Value = value;
        }

        public int Value { get; private set; }
    }

    /// <summary> 声音设备自动测试结果 </summary>
    public class SoundTestedArgs : EventArgs
    {
        public SoundTestedArgs(int result, int errCode)
        {
            Result = result;
            ErrCode = errCode;
        }

        public int Result { get; private set; }

        public int ErrCode { get; private set; }
    }
}
