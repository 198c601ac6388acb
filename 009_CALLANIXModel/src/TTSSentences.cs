/*
 * Holds the result of one synthesis: the ReadOptions that produced it, the audio length, reserved
 * fields, marks, and sentences with their phrases. The file-name properties are computed from
 * ReadOption and their setters ignore input, so they always follow the options. GetTextGrid walks
 * the sentences and phrases and turns each phrase's paired phone and time strings into lines of
 * start, end and phone. ToString gives compact JSON and ToFormatString gives indented JSON.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace CALLANIX.Model
{
    /// <summary>
    /// TTS后台返回数据结构
    /// 
    /// S1 预留字段
    /// S2 预留字段
    /// S3 预留字段
    /// I1 预留字段
    /// I2 预留字段
    /// I3 预留字段
    /// AudioLen 音频文件的长度
    /// AudioFile 音频文件
    /// PinyinFile 拼音文件
    /// PitchFile 音高文件
    /// SynthUrl 第三方调用时，可以用此字段返回合成URL地址
    /// Sentences[n] 第n+1个句子
    /// Sentences[n].Phrases[j] 第n+1个句子的第j+1个韵律短语
    /// Sentences[n].Phrases[j].PT 韵律短语的文字
    /// Sentences[n].Phrases[j].PY 韵律短语的PhoneticString
    /// Sentences[n].Phrases[j].TG 韵律短语的TextGrid
    /// </summary>
    [Serializable]
    public class TTSSentences
    {
        /// <summary>
        /// All three members start non-null, so ID and the file-name getters work on a fresh
        /// instance.
        /// </summary>
        public TTSSentences()
        {
            this._sentences = new List<TTSSentence>();
            this._marks = new List<TTSMark>();
            this._readOptions = new ReadOptions();
        }

        private ReadOptions _readOptions;
        public ReadOptions ReadOption
        {
            get { return this._readOptions; }
            set { this._readOptions = value; }
        }

        //“交易ID”
		public String ID()
        {
            // A method rather than a property, so it is left out of the JSON.
            return this._readOptions.ID;
        }
        

        //“音频文件的长度”
        private long _audioLength;
        public long AudioLen
        {
            get { return this._audioLength; }
            set { this._audioLength = value; }
        }

        //预留字段
        private String _field1 = String.Empty;
        public String S1
        {
            get { return this._field1; }
            set { this._field1 = value; }
        }

        //预留字段
        private String _field2 = String.Empty;
        public String S2
        {
            get { return this._field2; }
            set { this._field2 = value; }
        }

        //预留字段
        private String _field3 = String.Empty;
        public String S3
        {
            get { return this._field3; }
            set { this._field3 = value; }
        }

        //预留字段
        private int _field4;
        public int I1
        {
            get { return this._field4; }
            set { this._field4 = value; }
        }

        //预留字段
        private int _field5;
        public int I2
        {
            get { return this._field5; }
            set { this._field5 = value; }
        }

        //预留字段
        private int _field6;
        public int I3
        {
            get { return this._field6; }
            set { this._field6 = value; }
        }

        //第三方调用时，可以用此字段返回合成URL地址
        private string _synthUrl = String.Empty;
        public string SynthUrl
        {
            get { return this._synthUrl; }
            set { this._synthUrl = value; }
        }

        //“音频文件”
        public String AudioFile
        {
            // Returns the file name without its directory; the empty setter means a value read
            // from JSON is dropped and recomputed from ReadOption.
            get { return Path.GetFileName(this.ReadOption.AudioFile); }
            set {}
        }

        //“拼音文件”
        public String PinyinFile
        {
            get { return Path.GetFileName(this.ReadOption.GetPinyinFile()); }
            set { }
        }
        
        //“音高文件”
        public String PitchFile
        {
            get { return Path.GetFileName(this.ReadOption.GetPitchFile()); }
            set { }
        }

        //“标记”
        private List<TTSMark> _marks;
        public List<TTSMark> Marks
        {
            get { return this._marks; }
            set { this._marks = value; }
        }

        //“句子”
        private List<TTSSentence> _sentences;
        public List<TTSSentence> Sentences
        {
            get { return this._sentences; }
            set { this._sentences = value; }
        }

		/// <summary>
		/// Any negative index selects every sentence or phrase, while an index past the end selects
		/// none and yields an empty string. Phrases with an empty PY are skipped.
		/// </summary>
		public string GetTextGrid(int sentenceIndex, int phraseIndex)
		{
            // Captures numbers with digits on both sides of a dot, such as "0.25"; a bare "1" does
            // not match, and an optional ',' or '|' after the number is consumed.
            Regex timeRegexp = new Regex(@"(\d+\.\d+)[,|]?");

			StringBuilder sbTextGrid = new StringBuilder();
			for (int i = 0; i < this.Sentences.Count; ++i)
			{
				if (sentenceIndex > -1 && sentenceIndex != i)
				{
					continue;
				}

				TTSSentence sen = this.Sentences[i];
				for (int j = 0; j < sen.Phrases.Count; ++j)
				{
					if (phraseIndex > -1 && phraseIndex != j)
					{
						continue;
					}
					TTSPhrase phrase = sen.Phrases[j];
					if (phrase.PY == string.Empty)
					{
						continue;
					}

					string[] pyArr = phrase.PY.Split(new char[] {'|'});
					string[] tgArr = phrase.TG.Split(new char[] {'|'});
					// PY and TG parts are paired by position; parts left over on the longer side
					// are ignored.
					for (int py_index=0; py_index < pyArr.Length && py_index < tgArr.Length; ++py_index)
					{
                        // After '-' and '|' become spaces, each space-separated token is one
                        // phone.
                        string[] phoneticStringArr = PinYinUtilEn.TTSPinyinToISEEPinyin(pyArr[py_index]).Split(new char[] { ' ' });

                        MatchCollection collection = timeRegexp.Matches(tgArr[py_index]);
                        string lastResult = string.Empty;
                        double lastEndTime = 0;
                        string lastPhoneticString = string.Empty;
                        for (int k = 0; k < phoneticStringArr.Length; ++k)
                        {
							if (k < collection.Count)
							{
	                            // Time k starts phone k and time k+1 ends it. With TG
	                            // "0.10,0.25,0.40" and phones "hh ax", the lines are "10 25 hh 0"
	                            // and "25 40 ax 0". Parsing always uses '.' as the decimal
	                            // separator, whatever the current culture.
	                            double begintime = double.Parse(collection[k].Groups[1].Value, CultureInfo.InvariantCulture);
                                // 为了保证对齐，需要特殊处理开头和结尾
	                            double endtime = begintime;
	                            // When time k is the last one there is no next time, so the phone
	                            // gets zero length unless the last-phone rule below applies.
	                            if (k < collection.Count - 1)
	                            {
	                                endtime = double.Parse(collection[k + 1].Groups[1].Value, CultureInfo.InvariantCulture);
	                            }

	                            // The last phone always ends at the last time, so surplus times
	                            // are absorbed: TG "0.10,0.25,0.40,0.55" with "hh ax" gives hh
	                            // 10-25 and ax 25-55.
	                            if (k == phoneticStringArr.Length - 1)
	                            {
	                                endtime = double.Parse(collection[collection.Count - 1].Groups[1].Value, CultureInfo.InvariantCulture);
	                            }
								
	                            // Each line is held in lastResult and written only when the next
	                            // phone is handled or after the loop.
	                            if (lastResult != string.Empty)
	                            {
	                                sbTextGrid.Append(lastResult);
	                            }
                                lastEndTime = endtime;
                                lastPhoneticString = phoneticStringArr[k];
	                            // Seconds are multiplied by 100 and rounded, so 0.104 becomes 10.
	                            // The fourth column is always 0 and each line ends with CRLF.
	                            lastResult = string.Format("{0} {1} {2} {3}\r\n", (int)Math.Round(begintime * 100), (int)Math.Round(endtime * 100), phoneticStringArr[k], 0);
							}
							else
							{
                                double tmpEndTime = lastEndTime;
                                lastResult = string.Format("{0} {1} {2} {3}\r\n", (int)Math.Round(lastEndTime * 100), (int)Math.Round(tmpEndTime * 100), lastPhoneticString, 0);
							}
                        }

                        // Writes the line still pending after the last phone of this part.
                        if (lastResult != string.Empty)
                        {
                            sbTextGrid.Append(lastResult);
                        }
					}
				}
			}
			return sbTextGrid.ToString();
		}

        public override String ToString()
        {
            // Json.NET writes public properties, including the nested ReadOption and the computed
            // file names, but not methods such as ID().
            return JsonConvert.SerializeObject(this);
        }

        public string ToFormatString()
        {
            var serializer = new JsonSerializer();
            var reader = new JsonTextReader(new StringReader(this.ToString()));
            // The compact JSON from ToString is parsed and written again with four-space
            // indentation, so the content matches ToString; a null parse result gives an empty
            // string.
            Object jsonObject = serializer.Deserialize(reader);
            if (jsonObject != null)
            {
                var writer = new StringWriter();
                var jsonWriter = new JsonTextWriter(writer);//Json的格式写入
                jsonWriter.Formatting = Newtonsoft.Json.Formatting.Indented;//Indented 为缩进 None没有
                jsonWriter.Indentation = 4;//缩进量
                jsonWriter.IndentChar = ' ';//缩进代表符是什么
                serializer.Serialize(jsonWriter, jsonObject);
                return writer.ToString();
            }

            return string.Empty;
        }
    }
}
