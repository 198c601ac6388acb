/*
 * Carries the settings of one synthesis request and derives values from them. Properties wrap
 * private fields that start with defaults, and the output file paths are built from the directory
 * of AudioFile plus ID. GetTextHashString folds most settings into an MD5 string, and
 * IsEnglishOnly caches its answer in _isEnglish on first call. The user fields live in a
 * dictionary that UserFields exposes as JSON text.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CALLANIX.Model
{
    [Serializable]
    public class ReadOptions
    {
        public ReadOptions()
        {
        }

        //  获得一个对象实例
        public ReadOptions Clone(bool isDeepCopy)
        {
            // MemberwiseClone shares reference fields; strings are immutable, so only the
            // user-field dictionary needs a new copy, built with the same key comparer. A shallow
            // clone shares that dictionary, and the cached _isEnglish value is copied either way.
            ReadOptions copy = (ReadOptions)this.MemberwiseClone();
            if (isDeepCopy && this._userFields != null)
            {
                copy._userFields = new Dictionary<string, string>(this._userFields, this._userFields.Comparer);
            }

            return copy;
        }

        //  构造函数
        public ReadOptions(int vid, int bgSound, int speed, bool vptreat)
        {
            // Only these four fields are set here; every other field keeps its initializer value.
            this._vid = vid;
            this._bgSound = bgSound;
            this._speed = speed;
            this._vpttreat = vptreat;
        }

        // 类别名称
        private string _category = string.Empty;

        // 交易号
        private string _id = string.Empty;

        // 合成文本
        private string _synthText = string.Empty;

        // 合成文本类型
        private EnumTextType _textType = EnumTextType.CSSML;

        // 合成类型
        private EnumSynthType _synthType = EnumSynthType.Passage;

        // 音色
        private int _vid = -1;

        // 背景音乐
        private int _bgSound = -1;

        // 语速
        private int _speed = -1;

        // 短语纠错选项
        private bool _vpttreat = false;

        //智能韵律标注选项
        private EnumPhraseOption _phraseOptions = EnumPhraseOption.DefaultOption;

        //候选声音类型
        private EnumAudioType _audioType = EnumAudioType.Mp3;

        //TTS服务器IP地址
        private string _ttsServerIP = string.Empty;

        //服务器音库Package名称
        private string _remoteServer = string.Empty;

        //是否拆分段落
        private bool _splitParagraph = false;

        // 是否支持缓存
        private bool _enableCache = true;

        // 拼音文件版本
        private string _pinyinFileVer = string.Empty;

        // 用户扩展字段
        private Dictionary<string, string> _userFields = new Dictionary<string, string>();

        /// <summary>
        /// -1 means not yet computed, 1 means English only and 0 means otherwise. The Vid and
        /// SynthText setters do not clear it, so the first IsEnglishOnly answer stays.
        /// </summary>
        private int _isEnglish = -1;

        //  类别，用于将自由标注的数据分门别类
        public string Category
        {
            get { return this._category; }
            set 
            {
                // Removes the characters / : * ? " < > |, so "a/b:c" becomes "abc"; a null value
                // makes Regex.Replace throw.
                this._category = Regex.Replace(value, @"[\/:*?""<>|]", string.Empty); 
            }
        }

        //  ID
        public string ID
        {
            get { return this._id; }
            set { this._id = value; }
        }

        //  带标记文本 
        public string SynthText
        {
            get { return this._synthText; }
            set { this._synthText = value; }
        }

        // 合成文本类型
        public EnumTextType TextType
        {
            get { return this._textType; }
            set { this._textType = value; }
        }

        //  合成类型
        public EnumSynthType SynthType
        {
            set { this._synthType = value; }
            get
            {
                // 如果是试听合成，则去掉Evaluate标志
                if (IsEvaluate())
                {
                    // This branch runs only when the Evaluate bit is set, so XOR clears that bit:
                    // Passage with Evaluate reads back as Passage. The stored field keeps the bit,
                    // which IsEvaluate and GetTextHashString still see.
                    return this._synthType ^ EnumSynthType.Evaluate;
                }

                return this._synthType;
            }
        }

        //  音色
        public int Vid
        {
            get { return this._vid; }
            set { this._vid = value; }
        }

        //  背景音乐
        public int BgSound
        {
            get { return this._bgSound; }
            set { this._bgSound = value; }
        }

        //  合成速度
        public int Speed
        {
            get { return this._speed; }
            set { this._speed = value; }
        }

        //  纠音错字
        public bool VPTTreat
        {
            get { return this._vpttreat; }
            set { this._vpttreat = value; }
        }

        /// <summary>
        /// 智能韵律标注选项
        /// </summary>
        public EnumPhraseOption PhraseOption
        {
            get { return this._phraseOptions; }
            set { this._phraseOptions = value; }
        }

        /// <summary>
        /// 合成候选声音类型
        /// </summary>
        public EnumAudioType AudioType
        {
            get { return this._audioType; }
            set { this._audioType = value; }
        }

        /// <summary>
        /// 服务器音库Package名称
        /// </summary>
        public string RemoteServer
        {
            get { return this._remoteServer; }
            set { this._remoteServer = value; }
        }

        public bool SplitParagraph
        {
            get { return this._splitParagraph; }
            set { this._splitParagraph = value; }
        }

        public string TTSServerIP
        {
            get { return this._ttsServerIP; }
            set { this._ttsServerIP = value; }
        }

        public bool EnableCache
        {
            get { return this._enableCache; }
            set { this._enableCache = value; }
        }

        public string PinyinFileVer
        {
            get { return this._pinyinFileVer; }
            set { this._pinyinFileVer = value; }
        }

        /// <summary>
        /// 获取扩展字段的字典
        /// </summary>
        /// <returns>扩展字段的字典</returns>
        public Dictionary<string, string> GetUserFields()
        {
            if (this._userFields == null)
            {
                this._userFields = new Dictionary<string, string>();
            }

            // Returns the live dictionary rather than a copy, so changes made through it appear in
            // UserFields and in the hash from GetTextHashString.
            return this._userFields;
        }

        /// <summary>
        /// 用户扩展字段
        /// </summary>
        public string UserFields
        {
            get 
            {
                if (this._userFields == null)
                {
                    return string.Empty;
                }
                // Serialized as a JSON object whose key order follows the dictionary's enumeration
                // order, and that text feeds into the hash.
                return JsonConvert.SerializeObject(this._userFields);
            }
            set 
            {
                try
                {
                    // Any JSON failure, including a null value, leaves an empty dictionary instead
                    // of throwing.
                    this._userFields = (Dictionary<string, string>)JsonConvert.DeserializeObject(value, typeof(Dictionary<string, string>));
                }
                catch (Exception)
                {
                    this._userFields = new Dictionary<string, string>();
                }
            }
        }

        //  音频文件
        private string _audioFile = string.Empty;
        public string AudioFile
        {
            get { return this._audioFile; }
            set { this._audioFile = value; }
        }

        //  Json文件
        public string GetJsonFile()
        {
            // The name comes from ID, not from the audio file name: AudioFile "C:\out\a.mp3" with
            // ID "42" gives "C:\out\42.txt" on Windows. GetPinyinFile and GetPitchFile follow the
            // same pattern with "_py.txt" and "_pitch.txt".
            return string.Format(@"{0}{1}{2}{3}", Path.GetDirectoryName(AudioFile),
                                                  Path.DirectorySeparatorChar,
                                                  ID, ".txt");
        }
       
        //  拼音文件
        public string GetPinyinFile()
        {
            return string.Format(@"{0}{1}{2}{3}", Path.GetDirectoryName(AudioFile),
                                                  Path.DirectorySeparatorChar,
                                                  ID, "_py.txt");
        }
        
        //  Pitch文件
        public string GetPitchFile()
        {
            return string.Format(@"{0}{1}{2}{3}", Path.GetDirectoryName(AudioFile),
                                                  Path.DirectorySeparatorChar,
                                                  ID, "_pitch.txt");
        }

        /// <summary>
        /// 判断本次合成是否纯英文合成
        /// </summary>
        /// <returns>
        ///  false -- 非纯英文合成或未知，
        ///  true  -- 纯英文合成
        /// </returns>
        public bool IsEnglishOnly()
        {
            if (this._isEnglish == -1)
            {
                // English is assumed for four fixed Vid values, or when SynthText contains the
                // exact, case-sensitive speak tag with xml:lang set to en.
                this._isEnglish =  ((Vid == 11) || (Vid == 10020) || (Vid == 5) || (Vid == 15) || (SynthText.IndexOf("<speak xml:lang=\"en\">") > -1 )) ? 1 : 0; 
            }

            return this._isEnglish == 1 ? true : false;
        }

        /// <summary>
        /// 判断本次合成是否进行试听
        /// </summary>
        /// <returns>true 是试听，false 不是试听</returns>
        public bool IsEvaluate()
        {
            return ((_synthType & EnumSynthType.Evaluate) != 0);
        }

        /// <summary>
        /// 判断输出音频类型是否mp3
        /// </summary>
        /// <returns>是否返回mp3音频类型的判断</returns>
        public bool IsMp3()
        {
            // The extension is compared case-insensitively, so "A.MP3" counts. The AudioType
            // setting plays no part, and an AudioFile without an extension gives false.
            return Path.GetExtension(AudioFile).ToLower() == ".mp3" ? true : false;
        }

        /// <summary>
        /// 对象转为Json字符串
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Json.NET writes public properties only, so methods such as GetJsonFile are left out,
            // SynthType appears without the Evaluate bit, and UserFields appears as a JSON string
            // nested in the JSON.
            return JsonConvert.SerializeObject(this);
        }

		/// <summary>
        /// 生成文本的哈希值
        /// </summary>
        /// <returns></returns>
        public string GetTextHashString()
        {
			StringBuilder sb = new StringBuilder();
			// Twelve values are concatenated with no separator, including SynthText twice and the
			// raw _synthType, so the Evaluate bit changes the hash. ID, AudioFile, AudioType,
			// RemoteServer, TTSServerIP, SplitParagraph and EnableCache are not part of it, so
			// requests that differ only in those get the same hash.
			sb.AppendFormat("{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}{11}", Category, SynthText, _synthType, BgSound, Vid, Speed, TextType, VPTTreat, PhraseOption, SynthText, UserFields, PinyinFileVer);
			return GetMD5String(sb.ToString());
        }

        /// <summary>
        /// 计算文本的MD5值
        /// </summary>
        /// <param name="sText">要加密的文本</param>
        /// <returns>文本的MD5加密值</returns>
        private string GetMD5String(string sText)
        {
            byte[] buffer = Encoding.UTF8.GetBytes(sText);
            var md5 = new MD5CryptoServiceProvider();
            var hashBytes = md5.ComputeHash(buffer);
            // BitConverter writes the 16 hash bytes as uppercase hex pairs joined by hyphens, a
            // 47-character string.
            return BitConverter.ToString(hashBytes);
        }
    }
}
