/*
 * Implements ITTSEngine by passing ReadOptions to an EngineServiceProxy shared by all instances,
 * then copying the WAV it produces to the requested path. Init requires the dongle check to pass
 * and a test synthesis to produce a file before it sets isInitSuccess. SynthTxtAndDownLoad refuses
 * to run until then. Each request rewrites fields of the per-instance readOpt, so a value a call
 * does not reset, such as Category for an unlisted speaker, carries over from the previous call.
 */
using ecl.Engine.Services;
using MelroFen.Common;
using static MelroFen.Common.LogUtil;
using MelroFen.EngineService.Model;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using CALLANIX.Model;

namespace MelroFen.TTSEngine
{
    public class ViViTTSEngine : ITTSEngine
    {
        /// <summary>
        /// milefen的tts引擎
        /// </summary>
        private static EngineServiceProxy _engineService = new EngineServiceProxy();

        /// <summary>
        /// Holds the constructor defaults and is overwritten field by field on each request, with
        /// no lock.
        /// </summary>
        private ReadOptions readOpt;
        /// <summary>
        /// 构造函数,设置默认合成参数
        /// </summary>
        public ViViTTSEngine()
        {
            readOpt = new ReadOptions();
            readOpt.EnableCache = false;
            readOpt.AudioType = EnumAudioType.Wav;
            readOpt.Category = "bbt20";
            readOpt.SynthType = EnumSynthType.Default;
            readOpt.TextType = EnumTextType.PlainText;
            readOpt.BgSound = 0;
        }
        bool isInitSuccess = false;
        /// <summary>
        /// 初始化引擎
        /// </summary>
        /// <returns>成功返回true,失败返回false</returns>
        public bool Init(string param)
        {
            // The DLL setup runs only while MutexWaiter is held and only when CheckDongle passes.
            // The second dongle check and the test run happen after it is released.
            using (new MutexWaiter("MILEFEN_ENGINE_MUTEX", int.MaxValue))
            {
                if (DongleUtil.CheckDongle())
                {
                    ecl.Engine.TTSImpl.iFlyTTS.InitializeDLL();
                }
            }
            //检查加密锁是否存在
            if (!DongleUtil.CheckDongleWithLock(int.MaxValue))
            {
                LogUtil.Log.Warn("No Dongle Exist!");
                isInitSuccess = false;
                return isInitSuccess;
            }

            //检查 read("Hello World")  是否成功
            bool syn = SynthHelloWorld(); 
            if (!syn)
            {
                LogUtil.Log.Warn("LocalTTSEngine init failed at HelloWorld test!");
                isInitSuccess = false;
                 return isInitSuccess;
            }
            isInitSuccess = true;
            return isInitSuccess;
        }

        public void UnInit()
        {
        }

        /// <summary>
        /// Uses a fresh ReadOptions, so the test does not change readOpt. Any exception, including
        /// one raised by a null result, is logged and gives false.
        /// </summary>
        private bool SynthHelloWorld()
        {
            try
            {
                ReadOptions parameter = new ReadOptions();
                parameter.Category = "bbt_test";
                parameter.SynthType = EnumSynthType.Default;
                parameter.TextType = EnumTextType.PlainText;
                parameter.Speed = 0;
                parameter.Vid = 10002; //设置为女声合成
                parameter.SynthText = "测试";
                //设置不使用缓存
                parameter.EnableCache = false;
                parameter.AudioType = EnumAudioType.Wav;
                //调用引擎进行合成
                TTSSentences result = _engineService.Text2Wave(parameter, null, null);
               
                if (File.Exists(result.ReadOption.AudioFile))
                {//如果合成成功 ,则直接返回合成数据
                    return true;
                }
            }
            catch (Exception e)
            {
                LogUtil.Log.Error(e);
            }
            return false;
        }

        TTSSentences ITTSEngine.SynthTxtAndDownLoad(SynthParams p)
        {
            if (!isInitSuccess)
            {
                LogUtil.Log.Warn("vivivoice not initialized!");
                return null;
            }
            string txt =p.SynthText;
            WordSpeed speed =p.Speed;
            VoiceSpeecher speecher = p.Speecher;
            string audioFile =p.AudioPath;
            int wordstype=p.WordsType;
            int nRate = 0;
            // Maps speed to a rate from -300 to 300, and any other value leaves 0.
            switch (speed)
            {
                case WordSpeed.XSlow:
                    nRate = -300;
                    break;
                case WordSpeed.Slow:
                    nRate = -200;
                    break;
                case WordSpeed.Medium:
                    nRate = 0;
                    break;
                case WordSpeed.Fast:
                    nRate = 200;
                    break;
                case WordSpeed.XFast:
                    nRate = 300;
                    break;
            }

            //发音人选择
            int voicer = (int)speecher;
            // Unlisted speakers keep their enum value as the voice id and leave Category as it
            // was.
            switch (speecher)
            {
                case VoiceSpeecher.SpeakerWangRu:
                    voicer = 10002;
                    readOpt.Category = "cn_bbt_cn";
                    break;
                case VoiceSpeecher.SpeakerXiaoYu:
                    voicer = 10004;
                    readOpt.Category = "cn_bbt_cn";
                    break;
                case VoiceSpeecher.SpeakerXiaoYan:
                    voicer = 10002;
                    readOpt.Category = "cn_bbt_cn";
                    break;

                case VoiceSpeecher.SpeakerHenry:
                    voicer = 10051;
                    readOpt.Category = "en_bbt_en";
                    break;

                case VoiceSpeecher.SpeakerMary:
                    voicer = 10022;
                    readOpt.Category = "en_bbt_en";
                    break;
            }

            try
            {
                //合成参数设置
                if (File.Exists(audioFile))
                {
                    File.Delete(audioFile);
                }

                readOpt.Speed = nRate;//设置语速
                readOpt.Vid = voicer; //设置发音人
                if (p.UseCSSML)
                {
                    // Replaces a quoted gb2312 encoding name with utf-8, ignoring case, before the
                    // text is sent as CSSML.
                    txt = Regex.Replace(txt, "\"gb2312\"", "\"utf-8\"", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                }
                readOpt.SynthText = txt;
                readOpt.SynthType = (EnumSynthType)wordstype;
                readOpt.TextType = p.UseCSSML ? EnumTextType.CSSML : EnumTextType.PlainText;
                // VPTTreat is set only when wordstype is 1, and wordstype is also cast directly to
                // EnumSynthType.
                if (wordstype == 1)
                {
                    readOpt.VPTTreat = true;
                }
                else 
                {
                    readOpt.VPTTreat = false;
                }
                //调用引擎进行合成
                TTSSentences result;
                result = _engineService.Text2Wave(readOpt, null, null);
                string wavPath = result.ReadOption.AudioFile;
                // The engine's file is copied only when it passes the size check. The returned
                // result still names the engine's own path in ReadOption.AudioFile.
                if (IsValidWavFile(wavPath))
                {//如果合成成功 ,则直接返回合成数据
                    File.Copy(wavPath, audioFile);
                  return   result;
                }
                
            }
            catch (Exception e)
            {
                LogUtil.Log.Error(e);
            }
            return null;
        }

        /// <summary>
        /// A file counts as valid when it exists and is longer than 54 bytes: the 44-byte header
        /// plus at least 10 data bytes.
        /// </summary>
        private bool IsValidWavFile(string wavFile)
        {
            const int WAV_HEADER_LEN = 44;
            const int DATA_MIN_LEN = 10;
            const int MIN_LEN = WAV_HEADER_LEN + DATA_MIN_LEN;
            if (File.Exists(wavFile) && Path.HasExtension(".wav"))
            {
                using (FileStream fs = File.Open(wavFile, FileMode.Open))
                {
                    return fs.Length > MIN_LEN;
                }
            }
            return false;
        }

        /// <summary>
        /// Kills every process named lttssvc that GetProcessesByName returns.
        /// </summary>
        public void Dispose()
        {
           Process [] proceesArray=Process.GetProcessesByName("lttssvc");
            if (proceesArray.Length>0)
            {
                foreach (Process pro in proceesArray)
                {
                    pro.Kill();
                }
            }
        }
    }
}
