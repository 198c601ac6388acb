using System;

namespace MelroFen.Speech
{
    /// <summary> 答录机客户端模块自检工具接口 </summary>
    public interface ISoundTest
    {
        #region method
        /// <summary> 服务器端自动测试 </summary>
        /// <param name="fileName">录音文件路径</param>
        /// <param name="recordLength">录音时长（单位为秒）</param>
        /// <param name="checkRec">录音校验代理</param>
        /// <param name="isAutoTuneUp">是否进行音量调谐</param>
        void SoundDeviceAutoTest(string fileName, int recordLength, CheckRecHandler checkRec, bool isAutoTuneUp);

        /// <summary> 服务器端自动测试，不进行音量调谐 </summary>
        /// <param name="fileName">录音文件路径</param>
        /// <param name="recordLength">录音时长（单位为秒）</param>
        /// <param name="checkRec">录音校验代理</param>
        void SoundDeviceAutoTest(string fileName, int recordLength, CheckRecHandler checkRec);
        #endregion method

        #region event
        /// <summary> 客户端执行模块自动测试时，测试进度发生变化时触发 </summary>
        event EventHandler<ProcValueChangedArgs> SoundDeviceAutoTesting;

        /// <summary> 客户端执行模块自动测试时，测试完成时触发 </summary>
        event EventHandler<SoundTestedArgs> SoundDeviceAutoTested;
        #endregion event


    }
}
