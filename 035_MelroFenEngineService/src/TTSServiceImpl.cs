/*
 * Text-to-speech host. It picks an engine from configuration, synthesizes text into an audio file
 * (through the disk cache when enabled), plays the file, and relays the player's events to
 * subscribers. Initialize reads Custom.config, creates the speech player and one engine. In Auto
 * mode a timer pings the configured hosts and swaps ttsEngine between the MSP and VIV engines as
 * connectivity changes. Synthesize is the shared path for SynthText and Text2Speech: it rewrites
 * spelling requests into CSSML, adjusts speaker and words type for single characters, checks the
 * cache, calls the engine, post-processes the wave and caches it. useMspSvc and ttsEngine are read
 * by callers and written by the timer thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;
using System.Xml.Linq;
using MelroFen.Common;
using MelroFen.EngineService.Interface;
using MelroFen.EngineService.Model;
using MelroFen.Speech;
using MelroFen.TTSEngine;

namespace MelroFen.EngineService
{
    public class TTSServiceImpl : HostService, ITTSService
    {
        /// <summary>
        /// Matches any one character in the range U+4E00 to U+9FA5, the main block of CJK
        /// ideographs. IsMatch is true if the text contains at least one such character.
        /// </summary>
        public static Regex hanzi = new Regex(@"[\u4e00-\u9fa5]");
        
        /// <summary>
        /// Set from the result of the last engine Init call in InitEngine. Once true, both
        /// Initialize(bool) and Init return immediately.
        /// </summary>
        private bool isInitSuccess = false;
        public bool IsInitSuccess { get { return isInitSuccess; } }

        private const string VIVI_SVC_CONFIG = "ltts_svc.cfg";

        /// <summary>
        /// All four events use the same lock-free accessors: build the new delegate from a
        /// snapshot, then CompareExchange it into the field. If another thread changed the field in
        /// between, the loop retries with the value it found, so concurrent add and remove calls
        /// are not lost.
        /// </summary>
        private EventHandler<ValueChangedArgs> meterNotify;
        public event EventHandler<ValueChangedArgs> MeterChanging
        {
            add
            {
                EventHandler<ValueChangedArgs> handler = meterNotify;
                EventHandler<ValueChangedArgs> snapshot;
                do
                {
                    snapshot = handler;
                    EventHandler<ValueChangedArgs> newHandler = (EventHandler<ValueChangedArgs>)Delegate.Combine(snapshot, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler<ValueChangedArgs>>(ref meterNotify, newHandler, snapshot);
                } while (handler != snapshot);
            }
            remove
            {
                EventHandler<ValueChangedArgs> handler = meterNotify;
                EventHandler<ValueChangedArgs> snapshot;
                do
                {
                    snapshot = handler;
                    EventHandler<ValueChangedArgs> newHandler = (EventHandler<ValueChangedArgs>)Delegate.Remove(snapshot, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler<ValueChangedArgs>>(ref meterNotify, newHandler, snapshot);
                } while (handler != snapshot);
            }
        }

        private EventHandler playEnded;
        public event EventHandler PlayEnded
        {
            add
            {
                EventHandler handler = playEnded;
                EventHandler snapshot;
                do
                {
                    snapshot = handler;
                    EventHandler newHandler = (EventHandler)Delegate.Combine(snapshot, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref playEnded, newHandler, snapshot);
                } while (handler != snapshot);
            }
            remove
            {
                EventHandler handler = playEnded;
                EventHandler snapshot;
                do
                {
                    snapshot = handler;
                    EventHandler newHandler = (EventHandler)Delegate.Remove(snapshot, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref playEnded, newHandler, snapshot);
                } while (handler != snapshot);
            }
        }

        private EventHandler<ValueChangedArgs> processing;
        public event EventHandler<ValueChangedArgs> Processing
        {
            add
            {
                EventHandler<ValueChangedArgs> handler = processing;
                EventHandler<ValueChangedArgs> snapshot;
                do
                {
                    snapshot = handler;
                    EventHandler<ValueChangedArgs> newHandler = (EventHandler<ValueChangedArgs>)Delegate.Combine(snapshot, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler<ValueChangedArgs>>(ref processing, newHandler, snapshot);
                } while (handler != snapshot);
            }
            remove
            {
                EventHandler<ValueChangedArgs> handler = processing;
                EventHandler<ValueChangedArgs> snapshot;
                do
                {
                    snapshot = handler;
                    EventHandler<ValueChangedArgs> newHandler = (EventHandler<ValueChangedArgs>)Delegate.Remove(snapshot, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler<ValueChangedArgs>>(ref processing, newHandler, snapshot);
                } while (handler != snapshot);
            }
        }

        private EventHandler paused;
        public event EventHandler Paused
        {
            add
            {
                EventHandler handler = paused;
                EventHandler snapshot;
                do
                {
                    snapshot = handler;
                    EventHandler newHandler = (EventHandler)Delegate.Combine(snapshot, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref paused, newHandler, snapshot);
                } while (handler != snapshot);
            }
            remove
            {
                EventHandler handler = paused;
                EventHandler snapshot;
                do
                {
                    snapshot = handler;
                    EventHandler newHandler = (EventHandler)Delegate.Remove(snapshot, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref paused, newHandler, snapshot);
                } while (handler != snapshot);
            }
        }

        /// <summary>
        /// Timer interval in milliseconds, read from CheckNetworkTime.
        /// </summary>
        private int checkNetworkTime;
        private string vivCfg;
        ITTSEngine ttsEngine;
        MSPTTSEngine mspEngine;
        ViViTTSEngine vivEngine;
        ISpeech speech;
        TTSCache ttsCache;
        private string baseDir;
        private bool useMspSvc;
        /// <summary>
        /// Read from configuration in Init. While false, Synthesize neither reads nor writes the
        /// cache.
        /// </summary>
        private bool ttsCacheEnable;
        /// <summary>
        /// Comma-separated list of hosts that IsNetworkConnected pings.
        /// </summary>
        private string networkPingHost;
        /// <summary>
        /// initObj serializes Init; engineInitLock serializes the timer's engine switches against
        /// each other.
        /// </summary>
        private object initObj = new object();
        private object engineInitLock = new object();

        /// <summary>
        /// The cache folder under the application base directory is created here, so TTSCache can
        /// assume it exists.
        /// </summary>
        public TTSServiceImpl()
        {
            baseDir = AppDomain.CurrentDomain.BaseDirectory;
            vivCfg = Path.Combine(baseDir, VIVI_SVC_CONFIG);
            string cacheDir = Path.Combine(baseDir, "ttscache");
            if (!Directory.Exists(cacheDir))
            {
                Directory.CreateDirectory(cacheDir);
            }
            ttsCache = new TTSCache(cacheDir);
        }

        /// <summary>
        /// Returns early after a successful init, and also once the Auto timer exists. With isAsync
        /// true, Init runs on the thread pool and this method returns before any engine is ready.
        /// </summary>
        public void Initialize(bool isAsync)
        {
            if (isInitSuccess)
            {
                return;
            }

            if (chkNetworkTimer != null)
            {
                return;
            }

            LogUtil.Log.Debug("tts Initializing...");

            if (isAsync)
            {
                ThreadPool.QueueUserWorkItem(Init);
            }
            else
            {
                Init(null);
            }
        }

        private void Init(object state)
        {
            // Two queued Init calls can race, so the success flag is checked again inside the
            // lock.
            lock (initObj)
            {
                if (isInitSuccess)
                {
                    return;
                }

                CustomConfig appConfig = new CustomConfig();
                appConfig.ConfigFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"@config\Custom.config");
                string ttsTypeText = appConfig.GetAppSetting("TTSType", "MSP");
                // Enum.Parse ignores case, so "msp" and "MSP" both work. A value that is not a
                // TTSType name throws here, before the guarded overload runs.
                TTSType ttsType = (TTSType)Enum.Parse(typeof(TTSType), ttsTypeText, true);
                // TTSTimeout is in seconds and is converted to milliseconds; the default 10
                // becomes 10000.
                int timeout = appConfig.GetAppSetting<int>("TTSTimeout", 10) * 1000;
                checkNetworkTime = appConfig.GetAppSetting<int>("CheckNetworkTime", 10000);
                ttsCacheEnable = appConfig.GetAppSetting<bool>("TTSCacheEnable", true);
                networkPingHost = appConfig.GetAppSetting<string>("NetworkPingHost", "www.baidu.com");

                Initialize(ttsType, timeout);
            }
        }
         
        /// <summary>
        /// On the .NET Framework this attribute lets the catch below also receive corrupted-state
        /// exceptions, such as an access violation from native engine code. On any failure, Exit
        /// tears the whole service down.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void Initialize(TTSType ttsType, int timeout)
        {
            try
            {
                // A new player is created on each call, and its four events are wired to the relay
                // methods below.
                speech = new SpeechDLL();
                speech.Playing += speech_Playing;
                speech.MeterChanged += speech_MeterChanged;
                speech.Paused += speech_Paused;
                speech.Played += speech_Played;

                // Auto starts on the MSP engine, so useMspSvc is true for both MSP and Auto.
                useMspSvc = (ttsType == TTSType.MSP || ttsType == TTSType.Auto);

                InitEngine(ttsType);
            }
            catch (Exception vivEx)
            {
                LogUtil.Log.Error("Initialize failed:", vivEx);
                isInitSuccess = false;
                Exit();
            }
        }

        /// <summary>
        /// An existing engine is reused only if the last init succeeded; otherwise a new one is
        /// created and its Init result becomes isInitSuccess. Trace: MSP succeeds, then the timer
        /// switches to VIV; vivEngine is null, so a new VIV engine is created. On the switch back,
        /// mspEngine exists and the flag is true from the VIV init, so the old MSP engine is
        /// reused.
        /// </summary>
        private void InitEngine(TTSType ttsType)
        {
            if (ttsType == TTSType.MSP || ttsType == TTSType.Auto)
            {
                if (mspEngine == null || !isInitSuccess)
                {
                    isInitSuccess = false;
                    mspEngine = new MSPTTSEngine();
                    isInitSuccess = mspEngine.Init(string.Empty);
                    LogUtil.Log.InfoFormat("msp Initialize success?:{0}", isInitSuccess);
                }
                ttsEngine = mspEngine;
            }
            else
            {
                if (vivEngine == null || !isInitSuccess)
                {
                    isInitSuccess = false;
                    vivEngine = new ViViTTSEngine();
                    isInitSuccess = vivEngine.Init(string.Empty);
                    LogUtil.Log.InfoFormat("VIVI Initialize success?:{0}", isInitSuccess);
                }
                ttsEngine = vivEngine;
            }

            // Only Auto enables automatic switching; plain MSP and VIV stay on one engine.
            if (ttsType == TTSType.Auto)
            {
                StartAutoSwitcher();
            }
        }

        /// <summary>
        /// The four relays work the same way. Each subscriber is called in turn. One that throws is
        /// unsubscribed and the rest still receive the event, so a failing client does not block
        /// the others.
        /// </summary>
        private void speech_Played(object sender, EventArgs e)
        {
            if (playEnded != null)
            {
                Delegate[] delegates = this.playEnded.GetInvocationList();
                foreach (EventHandler handler in delegates)
                {
                    try
                    {
                        handler(this, e);
                    }
                    catch
                    {
                        Console.WriteLine("Unable to raise event on Client machine, Removing registration!");
                        PlayEnded -= handler;
                    }
                }
            }
        }

        private void speech_Paused(object sender, EventArgs e)
        {
            if (paused != null)
            {
                Delegate[] delegates = this.paused.GetInvocationList();
                foreach (EventHandler handler in delegates)
                {
                    try
                    {
                        handler(this, e);
                    }
                    catch
                    {
                        Console.WriteLine("Unable to raise event on Client machine, Removing registration!");
                        Paused -= handler;
                    }
                }
            }
        }

        private void speech_MeterChanged(object sender, ProcValueChangedArgs e)
        {
            if (meterNotify != null)
            {
                Delegate[] delegates = this.meterNotify.GetInvocationList();
                foreach (EventHandler<ValueChangedArgs> handler in delegates)
                {
                    try
                    {
                        // The player's ProcValueChangedArgs is rewrapped as ValueChangedArgs with
                        // the same Value.
                        handler(this, new ValueChangedArgs(e.Value));
                    }
                    catch
                    {
                        Console.WriteLine("Unable to raise event on Client machine, Removing registration!");
                        MeterChanging -= handler;
                    }
                }
            }
        }

        private void speech_Playing(object sender, ProcValueChangedArgs e)
        {
            if (processing != null)
            {
                Delegate[] delegates = this.processing.GetInvocationList();
                foreach (EventHandler<ValueChangedArgs> handler in delegates)
                {
                    try
                    {
                        handler(this, new ValueChangedArgs(e.Value));
                    }
                    catch
                    {
                        Console.WriteLine("Unable to raise event on Client machine, Removing registration!");
                        Processing -= handler;
                    }
                }
            }
        }

        /// <summary>
        /// Handlers are detached before the player is disposed, so no later player event reaches
        /// the relays.
        /// </summary>
        public void UnInitialize()
        {
            if (speech != null)
            {
                speech.Playing -= speech_Playing;
                speech.MeterChanged -= speech_MeterChanged;
                speech.Paused -= speech_Paused;
                speech.Played -= speech_Played;
                speech.Dispose();
            }

            if (mspEngine != null)
            {
                mspEngine.UnInit();               
            }

            if (vivEngine != null)
            {
                vivEngine.UnInit();
            }
        }

        public CALLANIX.Model.TTSSentences SynthText(SynthParams param)
        {
            return Synthesize(param);
        }

        /// <summary>
        /// Stops any current playback first. Returns false without synthesizing if the output path
        /// is not writable; in that case error is an empty instance. On success, playback is queued
        /// on the thread pool, so true is returned before playback begins.
        /// </summary>
        public bool Text2Speech(SynthParams param, out SynthErrorArgs error)
        {
            if (speech != null)
            {
                speech.Stop();
            }

            error = new SynthErrorArgs();

            if (!FileHelper.CanWrite(param.AudioPath))
            {
                LogUtil.Log.WarnFormat("{0} can not write!,Synthesize return !", param.AudioPath);
                return false;
            }

            if (Synthesize(param) != null)
            {
                ThreadPool.QueueUserWorkItem(AsynPlay, param.AudioPath);
                return true;
            }        

            error = new SynthErrorArgs();
            error.Description = "语音未正确生成!请查看日志";

            return false;
        }

        /// <summary>
        /// 播放
        /// </summary>
        /// <param name="obj"></param>
        private void AsynPlay(object obj)
        {
            try
            {
                // Stop comes before Play, so any earlier playback ends before the new file starts.
                speech.Stop();
                string audioFile = (string)obj;
                speech.Play(audioFile);
            }
            catch (Exception e)
            {
                LogUtil.Log.Error(e);
            }
        }

        /// <summary>
        /// 判断一个字符串是否为合法汉字
        /// </summary>
        /// <param name="txt"></param>
        /// <returns></returns>
        private bool IsSingleChineseWord(string txt)
        {
            if (string.IsNullOrEmpty(txt))
            {
                return false;
            }

            // Returns true in two cases. First, text with no CJK character and at most one digit:
            // "ba" gives true, "a12" gives false. Second, CJK text of fewer than two characters
            // after trimming: "好" gives true, "你好" gives false. Any text with no CJK characters
            // and no digits counts as true.
            bool isSingleChineseWord = false;
            if (!hanzi.IsMatch(txt))
            {
                Regex regex = new Regex(@"\d", RegexOptions.IgnoreCase);
                MatchCollection mc = regex.Matches(txt);
                if (mc.Count > 1)
                {
                    isSingleChineseWord = false;
                }
                else
                {
                    isSingleChineseWord = true;
                }
            }
            else if (txt.Trim().Length < 2)
            {
                isSingleChineseWord = true;
            }
            else
            {
                isSingleChineseWord = false;
            }
            return isSingleChineseWord;
        }

        /// <summary>
        /// 合成分析结果为纯文本类型的数据
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private string GetPlainText(SynthParams param)
        {
            string plainText = string.Empty;
            if (!param.UseCSSML)
            {
                plainText = param.SynthText;
            }
            else
            {
                // The lazy pattern removes each tag separately, so "<speak>你</speak>" becomes "你"
                // rather than losing everything between the first "<" and the last ">".
                plainText = System.Text.RegularExpressions.Regex.Replace(param.SynthText, @"<.*?>", "", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            }
            return plainText;
        }

        /// <summary>
        /// 获取单词拼读XML
        /// </summary>
        /// <param name="word"></param>
        /// <returns></returns>
        private string GetPinyinSpellingCSSML(string word)
        {
            // The word is placed inside a phoneme element with lang "cn". For example, "ba" gives
            // ...<phoneme lang="cn">ba</phoneme>...
            return @"<?xml version=""1.0"" encoding=""gb2312""?><speak><phoneme lang=""cn"">" + word + "</phoneme></speak>";
        }

        /// <summary>
        /// 解析拼读XML
        /// <spell>
        ///   <vowel>a</vowel>
        ///    <consonant>b</consonant>
        ///    <word>ba</word>
        ///   </spell>
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private SpellWord GetSpellWord(SynthParams param)
        {
            // SynthText must be XML with a spell root containing vowel, consonant and word
            // elements. Malformed XML throws XmlException, and a missing element throws
            // NullReferenceException at .Value. Either error propagates out of Synthesize, because
            // this call is outside its try. Vowel and consonant are trimmed; word is not.
            XDocument doc = XDocument.Parse(param.SynthText); 
            SpellWord sw = new SpellWord();
            sw.Vowel = doc.Element("spell").Element("vowel").Value.Trim();
            sw.Consonant = doc.Element("spell").Element("consonant").Value.Trim();
            sw.Word = doc.Element("spell").Element("word").Value;          
            return sw;
        }

        /// <summary>
        /// 合成
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        CALLANIX.Model.TTSSentences Synthesize(SynthParams param)
        {
            //拼音  
            SpellWord sw = null;

            //如果此文本为单词拼读，则提取元音和辅音，并转换SynthText字段为拼读CSSML
            if (param.IsPinyinSpelling)
            {
                // Synthesize changes the caller's param in place: SynthText, UseCSSML, WordsType
                // and Speecher. The cache key is computed later from these changed values.
                sw = GetSpellWord(param);
                if (sw != null)
                {
                    param.SynthText = GetPinyinSpellingCSSML(sw.Word);
                    param.UseCSSML = true;
                }
            }            

            //合成参数
            string logParam = string.Format("{0} {1} {2} {3} {4}", param.Speecher, param.Speed, param.SynthText, param.UseCSSML, param.WordsType);
            LogUtil.Log.DebugFormat("Synthesize start,param:{0}{1}", Environment.NewLine, logParam);
            VoiceSpeecher speecher = param.Speecher;
            // Online engine only: a single character requested with SpeakerXiaoYan is spoken with
            // SpeakerXiaoYu instead.
            if (useMspSvc && speecher == VoiceSpeecher.SpeakerXiaoYan)
            {
                string synthText = GetPlainText(param);
                if (IsSingleChineseWord(synthText))
                {
                    //单字使用男声
                    speecher = VoiceSpeecher.SpeakerXiaoYu;
                }
            }

            // Applies with either engine. WordsType is only ever set to 1 here; otherwise the
            // caller's value is left unchanged.
            if (IsSingleChineseWord(GetPlainText(param)))
            {
                param.WordsType = 1;
            }

            // Written back so that both the engine and the cache key see the substituted speaker.
            param.Speecher = speecher;
            try
            {
                CALLANIX.Model.TTSSentences sens = null;
                //查找缓存
                if (ttsCacheEnable)
                {
                    // Entries are saved with highQuality equal to useMspSvc. The online engine
                    // therefore reads only entries it made itself, while the offline engine also
                    // accepts them and falls back to its own entries keyed false.
                    sens = ttsCache.GetTTSCache(param, true);
                    if (!useMspSvc && sens == null)
                    {
                        sens = ttsCache.GetTTSCache(param, false);
                    }

                    if (sens != null)
                    {
                        LogUtil.Log.Debug("Cache Exist! Synthesize return successfull!");
                        return sens;
                    }
                }

                // The steps that follow all work on param.AudioPath as the synthesized file.
                sens = ttsEngine.SynthTxtAndDownLoad(param);

                if (sens != null)
                {
                    if (sw != null && !string.IsNullOrEmpty(sw.Vowel) && !string.IsNullOrEmpty(sw.Consonant))
                    {
                        // Only for spelling requests where both the vowel and the consonant are
                        // non-empty.
                        CombineAudio(sw.Vowel, sw.Consonant, param.AudioPath);
                    }

                    // Combining and energy adjustment run before saving, so the cache stores the
                    // final wave that the caller receives.
                    WavEnergy.AdjustEnergy(param.AudioPath);
                    LogUtil.Log.Info("Synthesize success!");
                    if (ttsCacheEnable)
                    {
                        //保存缓存
                        ttsCache.SaveTTSCache(param, sens, useMspSvc);
                    }
                }
                else
                {
                    LogUtil.Log.Warn("Synthesize failed!");

                    // On failure the output file is removed so no stale audio remains. If the
                    // deletion itself fails, it is only logged.
                    if (File.Exists(param.AudioPath))
                    {
                        try
                        {
                            System.IO.File.Delete(param.AudioPath);
                        }
                        catch
                        {
                            LogUtil.Log.WarnFormat("Synthesize {0} failed,delete it!", param.AudioPath);
                        }
                    }
                }
                return sens;
            }
            catch (Exception e)
            {
                LogUtil.Log.Error(e);                
                return null;
            }
        }
       
        /// <summary>
        /// 语音合并
        /// </summary>
        private void CombineAudio(string vowel, string consonant, string outputAudio)
        {
            // Looks for pinyin\<vowel>.wav and pinyin\<consonant>.wav under the application
            // directory. If either is missing, the output is left as synthesized.
            string appDir=AppDomain.CurrentDomain.BaseDirectory;    
            string vowelPath = Path.Combine(appDir,"pinyin",vowel + ".wav");
            string consonantPath = Path.Combine(appDir, "pinyin", consonant + ".wav");
            if(File.Exists(vowelPath) && File.Exists(consonantPath))
            {
                //合并 
                string bakpath = "combinebak.wav";
                // The synthesized file is copied to a fixed name relative to the working
                // directory, overwritten on each call, so it can be read while outputAudio is
                // rewritten. Trace: vowel "a", consonant "b", word "ba" gives a.wav, then b.wav,
                // then the synthesized "ba".
                File.Copy(outputAudio, bakpath, true);
                WavEnergy.Concatenate(outputAudio, new List<string>() { vowelPath, consonantPath, bakpath });
            }
        }

        /// <summary>
        /// Pause writes exceptions to the console; Resume and Stop let them reach the caller.
        /// </summary>
        public void Pause()
        {
            try
            {
               speech.Pause();
              
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        public void Resume()
        {
            speech.Resume();
        }

        public void Stop()
        {
            speech.Stop();
        }       
      
        /// <summary>
        /// The timer is stopped first so no new elapsed callback starts an engine switch during
        /// teardown. The engines are UnInit'ed inside UnInitialize before they are disposed.
        /// </summary>
        public void Dispose()
        {
            if (chkNetworkTimer != null)
            {
                chkNetworkTimer.Stop();
            }

            UnInitialize();

            if (mspEngine != null)
            {
                mspEngine.Dispose();
            }

            if (vivEngine != null)
            {
                vivEngine.Dispose();
            }
        }

        /// <summary>
        /// Also reached from the catch in Initialize, so a failed init disposes the player, the
        /// timer and the engines.
        /// </summary>
        public override void Exit()
        {
            base.Exit();
            this.Dispose();
        }

        private string _engineServiceBinPath = string.Empty;
        public string EngineServiceBinPath
        {
            get
            {
                return _engineServiceBinPath;
            }
            set
            {
                _engineServiceBinPath = value;
            }
        }

        /// <summary>
        /// True only when ltts_svc.cfg exists in the base directory and its [engine] ttsknl value,
        /// once trimmed, names an existing file.
        /// </summary>
        private bool IsVivInstalled()
        {
            bool isInstalled = false;
            if (File.Exists(vivCfg))
            {
                IniFile ini = new IniFile(vivCfg);
                string path = ini.IniReadValue("engine", "ttsknl");
                if (!string.IsNullOrEmpty(path))
                {
                    if (File.Exists(path.Trim()))
                    {
                        isInstalled = true;
                    }
                }
            }
            return isInstalled;
        }

        private System.Timers.Timer chkNetworkTimer;
        private void StartAutoSwitcher()
        {
            // Started once; later Auto initializations keep the running timer.
            if (chkNetworkTimer != null)
            {
                return;
            }

            // Timers.Timer repeats by default, so the check runs every checkNetworkTime
            // milliseconds until Dispose stops it.
            chkNetworkTimer = new System.Timers.Timer()
            {
                Interval = this.checkNetworkTime,
            };

            // Elapsed runs on thread-pool threads, so callbacks can overlap. Each branch checks
            // useMspSvc again under engineInitLock before switching. Going offline switches only
            // when the VIV engine is installed; otherwise the service stays on MSP.
            chkNetworkTimer.Elapsed += new ElapsedEventHandler((sender, e) =>
                {
                    if (useMspSvc && !IsNetworkConnected())
                    {
                        lock (engineInitLock)
                        {
                            if (!useMspSvc || !IsVivInstalled())
                            {
                                return;
                            }
                            LogUtil.Log.Warn("Connect to network failed!,will switch to VIVIVoice Engine!");
                            InitEngine(TTSType.VIV);
                            useMspSvc = false;
                        }
                    }
                    else if (!useMspSvc && IsNetworkConnected())
                    {
                        lock (engineInitLock)
                        {
                            if (useMspSvc)
                            {
                                return;
                            }
                            LogUtil.Log.Warn("Connected to network now!,will switch to MSP Engine !");
                            // Switches with MSP rather than Auto, because the timer is already
                            // running.
                            InitEngine(TTSType.MSP);
                            useMspSvc = true;
                        }
                    }
                });
            chkNetworkTimer.Start();
        }

        public bool IsNetworkConnected()
        {
            // Hosts are split on commas and used as written, without trimming.
            string[] hosts = networkPingHost.Split(',');
            Ping ping = new Ping();
            int failedCounter = 0;
            bool ret = false;
            for (int i = 0; i < hosts.Length; i++)
            {
                try
                {
                    // The second argument is the timeout in milliseconds, so each host gets 80 ms.
                    // The first success ends the loop.
                    PingReply pr = ping.Send(hosts[i], 80);
                    if (pr.Status == IPStatus.Success)
                    {
                        ret = true;
                        break;
                    }
                    else if (!(pr.Status == IPStatus.Success))
                    {
                        failedCounter++;
                    }
                }
                catch { failedCounter++; }
            }
            // False only when every host failed by exception or non-success status. Trace: "h1,h2"
            // where h1 times out and h2 replies gives failedCounter 1 of 2, so the result is true.
            if (failedCounter == hosts.Length)
            {
                ret = false;
            }
            else { ret = true; }

            return ret;
        }      
    }
}
