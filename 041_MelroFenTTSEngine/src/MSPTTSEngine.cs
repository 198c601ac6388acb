/*
 * Implements ITTSEngine on the native calls in MSPTTSDllImport and turns one request into a WAV
 * file plus a list of timed sentences. Init and UnInit wrap QTTSInit and QTTSFini, and Dispose
 * calls UnInit only while isInited is set. SynthTxtAndDownLoad builds a comma-separated parameter
 * string from the voice, the speed and the SSML flag. SynthText2File then holds a lock while it
 * begins a session, appends audio chunks after a reserved 44-byte header, and parses each chunk's
 * JSON info into sentences. It ends the session and finally writes the real header.
 */
using MelroFen.Common;
using static MelroFen.Common.LogUtil;
using MelroFen.EngineService.Model;
using MelroFen.EngineService.Model.Msp;
using Sentence = MelroFen.EngineService.Model.Msp.Sentence;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using CALLANIX.Model;

namespace MelroFen.TTSEngine
{
    public class MSPTTSEngine : ITTSEngine
    {
        /// <summary>
        /// Size of the PCM WAV header. It is reserved as zeros when the file is created and
        /// rewritten once the total data length is known.
        /// </summary>
        private const int WAV_HEAD_LEN = 44;
        /// <summary>
        /// Lock object that serializes SynthText2File on this instance, so only one native session
        /// is driven through it at a time.
        /// </summary>
        private object synthFlg = new object();
        /// <summary>
        /// Id of the last session that began successfully. It is used to end a session when a later
        /// begin returns no id.
        /// </summary>
        private string lastSessionID = string.Empty;
        /// <summary>
        /// Read by Dispose to decide whether QTTSFini still has to be called.
        /// </summary>
        private volatile bool isInited = false;

        public bool Init(string param)
        {
            // QTTSInit receives an empty config string, and success is recorded only when it
            // returns MSP_SUCCESS.
            int iRet = MSPTTSDllImport.QTTSInit(string.Empty);
            Console.WriteLine("QTTSInit ret:{0}", iRet);
            this.isInited = iRet == (int)UErrorCode.MSP_SUCCESS;
            return this.isInited;
        }

        public void UnInit()
        {
            // isInited is cleared whatever QTTSFini returns.
            int iRet = MSPTTSDllImport.QTTSFini();
            this.isInited = false;
            Console.WriteLine("QTTSFini ret:{0}", iRet);
        }

        TTSSentences ITTSEngine.SynthTxtAndDownLoad(SynthParams p)
        {
            // Base session parameters, which SetParam extends. For example, XiaoYu with Fast and
            // SSML ends as "...ent=bbtong,ttp=ssml,vcn=xiaoyu,spd=fast".
            string param = @"ssm=1,smk=3,aue=speex,auf=audio/L16;rate=16000,ent=bbtong";
            string txt = p.SynthText;
            WordSpeed speed = p.Speed;
            VoiceSpeecher speecher = p.Speecher;
            string audioFile = p.AudioPath;
            if (p.UseCSSML == true)
            {
                param = this.SetParam(param, "ttp=ssml");
            }
            // xiaoyan stays the voice for any speaker not matched below.
            string vdc = "vcn=xiaoyan";
            if (speecher == VoiceSpeecher.SpeakerXiaoYan)
            {
                vdc = "vcn=xiaoyan";
            }
            else if (speecher == VoiceSpeecher.SpeakerXiaoYu)
            {
                vdc = "vcn=xiaoyu";
            }
            else if (speecher == VoiceSpeecher.SpeakerWangRu)
            {
                vdc = "vcn=wangru";
            }
            else if (speecher == VoiceSpeecher.SpeakerHenry)
            {
                vdc = "vcn=henry";
            }
            else if (speecher == VoiceSpeecher.SpeakerMary)
            {
                vdc = "vcn=mary";
            }
            param = this.SetParam(param, vdc);
            // A speed outside these five cases adds no spd entry.
            switch (speed)
            {
                case WordSpeed.XSlow:
                    param = this.SetParam(param, "spd=x-slow");
                    break;
                case WordSpeed.Slow:
                    param = this.SetParam(param, "spd=slow");
                    break;
                case WordSpeed.Medium:
                    param = this.SetParam(param, "spd=medium");
                    break;
                case WordSpeed.Fast:
                    param = this.SetParam(param, "spd=fast");
                    break;
                case WordSpeed.XFast:
                    param = this.SetParam(param, "spd=x-fast");
                    break;
            }
            return this.SynthText2File(txt, audioFile, param);
        }

        /// <summary>
        /// Appends ",param" without checking for an existing key, so the same key given twice
        /// appears twice.
        /// </summary>
        private string SetParam(string defaultParam, string param)
        {
            return defaultParam + "," + param;
        }

        /// <summary>
        /// The third argument is the full session parameter string. Returns null when the session
        /// gives no id or no audio is written, and otherwise the collected sentences.
        /// </summary>
        private TTSSentences SynthText2File(string txt, string audioPath, string vcn)
        {
            lock (synthFlg)
            {
                TTSSentences sentences = new TTSSentences();
                string session_begin_params = vcn;
                int ret = (int)UErrorCode.MSP_SUCCESS;
                // PtrToStringAnsi turns a null pointer into null, so a failed begin shows up as a
                // null or empty session_id.
                string session_id = Marshal.PtrToStringAnsi(MSPTTSDllImport.QTTSSessionBegin(session_begin_params, ref ret));
                Console.WriteLine("session begin ret {0},{1} param:\r\n {2}", ret, string.IsNullOrEmpty(session_id) ? "null" : session_id, session_begin_params);
                if (ret == (int)UErrorCode.MSP_SUCCESS)
                {
                    this.lastSessionID = session_id;
                }
                if (string.IsNullOrEmpty(session_id))
                {
                    // With no new id, the last successfully begun session is ended before
                    // returning null. No audio file is created on this path.
                    if (!string.IsNullOrEmpty(lastSessionID))
                    {
                        ret = MSPTTSDllImport.QTTSSessionEnd(lastSessionID, "normal");
                        Console.WriteLine("session begin failed:,try to SessionEnd,ret:{0},Please Check Network Connection!!!!!!", ret);
                    }
                    return null;
                }

                // The length is the byte count of txt in the default ANSI encoding, matching how
                // LPStr marshals it. A failure code here keeps the loop below from running.
                ret = MSPTTSDllImport.QTTSTextPut(session_id,
                                                               txt,
                                                             System.Text.Encoding.Default.GetBytes(txt).Length,
                                                             session_begin_params);

                // Creates or overwrites the file and writes 44 zero bytes before any audio
                // arrives.
                FileStream wavStream = CreateWavHeader(audioPath);
                try
                {
                    int audioLen = 0;
                    int synthStatus = 0;
                    long byteCount = 0;
                    // Pulls chunks until the status reports DATA_END or the native call sets a
                    // non-success code.
                    while (ret == (int)UErrorCode.MSP_SUCCESS && synthStatus != (int)TTS_FLAG.TTS_FLAG_DATA_END)
                    {
                        IntPtr result = MSPTTSDllImport.QTTSAudioGet(session_id, ref audioLen, ref synthStatus, ref ret);
                        IntPtr resultInfoPtr = MSPTTSDllImport.QTTSAudioInfo(session_id);
                        string resultInfo = Marshal.PtrToStringAnsi(resultInfoPtr);
                        Console.WriteLine("audioInfo:\r\n {0}", resultInfo);
                        // Info strings starting with "ced" are skipped. Any other info is split
                        // into top-level JSON objects, and each one that deserializes becomes a
                        // sentence.
                        if (resultInfo != null && !resultInfo.StartsWith("ced"))
                        {
                            IList<string> jsons = SplitJson(resultInfo.Trim());
                            foreach (string json in jsons)
                            {
                                TTSSentence sen = JsonToSentence(json);
                                if (sen != null)
                                {
                                    sentences.Sentences.Add(sen);
                                }
                            }
                        }
                        // A pass that returns no audio writes nothing, but the loop keeps polling.
                        if (audioLen > 0)
                        {
                            byte[] audio_data = new byte[audioLen];
                            Marshal.Copy(result, audio_data, 0, audioLen);
                            Console.WriteLine("QTTSAudioGet:nRet:{0},buffer len:{1}", ret, audio_data.Length);
                            byteCount += audio_data.Length;//总大小
                            WriteFile(wavStream, audio_data);//写入
                        }
                    }

                    ret = MSPTTSDllImport.QTTSSessionEnd(session_id, "normal");
                    Console.WriteLine("QTTSSessionEnd ret:{0}", ret);
                    // A file holding only the header, for example after QTTSTextPut fails, makes
                    // the method return null. The finally block still closes the stream and leaves
                    // the zero header on disk.
                    if (wavStream.Length > WAV_HEAD_LEN)
                    {
                        UpdateWavHeader(wavStream, byteCount);
                    }
                    else
                    {
                        return null;
                    }
                }
                finally
                {
                    if (wavStream != null)
                    {
                        wavStream.Dispose();
                    }
                }
                return sentences;
            }
        }

        /// <summary>
        /// File.Create truncates any existing file at audioPath.
        /// </summary>
        private FileStream CreateWavHeader(string audioPath)
        {
            FileStream wavStream = File.Create(audioPath);
            byte[] header = new byte[WAV_HEAD_LEN];
            wavStream.Write(header, 0, header.Length);
            return wavStream;
        }

        /// <summary>
        /// Seeking to the end first keeps each chunk appended after the header, whatever the stream
        /// position is.
        /// </summary>
        private void WriteFile(FileStream fs, byte[] buffer)
        {
            //写入wav数据
            fs.Seek(0, SeekOrigin.End);
            fs.Write(buffer, 0, buffer.Length);
        }
        /// <summary>
        /// Writes a PCM header for mono, 16000 Hz, 16-bit audio. For file_size 32000 (one second),
        /// the RIFF size is 32036, the byte rate 32000, the block align 2 and the data size 32000.
        /// </summary>
        private void UpdateWavHeader(FileStream fs, long file_size)
        {
            long length;
            int rate = 16000;
            byte[] header = new byte[WAV_HEAD_LEN];
            header[0] = (byte)'R';  // RIFF/WAVE header
            header[1] = (byte)'I';
            header[2] = (byte)'F';
            header[3] = (byte)'F';
            // The RIFF size counts everything after its own 8-byte prefix: the data plus the
            // remaining 36 header bytes.
            length = file_size + (WAV_HEAD_LEN - 8);
            header[4] = (byte)(length & 0xff);
            header[5] = (byte)((length >> 8) & 0xff);
            header[6] = (byte)((length >> 16) & 0xff);
            header[7] = (byte)((length >> 24) & 0xff);
            header[8] = (byte)'W';
            header[9] = (byte)'A';
            header[10] = (byte)'V';
            header[11] = (byte)'E';
            header[12] = (byte)'f';  // 'fmt ' chunk
            header[13] = (byte)'m';
            header[14] = (byte)'t';
            header[15] = (byte)' ';
            header[16] = 16;  // 4 bytes: size of 'fmt ' chunk
            header[17] = 0;
            header[18] = 0;
            header[19] = 0;
            header[20] = 1;  // format = 1
            header[21] = 0;
            header[22] = 1;  // channels = 1
            header[23] = 0;
            length = rate;
            header[24] = (byte)(length & 0xff);
            header[25] = (byte)((length >> 8) & 0xff);
            header[26] = (byte)((length >> 16) & 0xff);
            header[27] = (byte)((length >> 24) & 0xff);
            // Byte rate is sample rate times 2 bytes per sample: 16000 * 16 / 8 = 32000.
            length = rate * 16 / 8;
            header[28] = (byte)(length & 0xff);
            header[29] = (byte)((length >> 8) & 0xff);
            header[30] = (byte)((length >> 16) & 0xff);
            header[31] = (byte)((length >> 24) & 0xff);
            length = 16 * 1 / 8;  // block align
            header[32] = (byte)(length & 0xff);
            header[33] = (byte)((length >> 8) & 0xff);
            length = 16;
            header[34] = (byte)(length & 0xff);
            header[35] = (byte)((length >> 8) & 0xff);
            header[36] = (byte)'d';
            header[37] = (byte)'a';
            header[38] = (byte)'t';
            header[39] = (byte)'a';
            // The data size is stored as 4 little-endian bytes, so only the low 32 bits of
            // file_size are kept.
            length = file_size;
            header[40] = (byte)(length & 0xff);
            header[41] = (byte)((length >> 8) & 0xff);
            header[42] = (byte)((length >> 16) & 0xff);
            header[43] = (byte)((length >> 24) & 0xff);
            fs.Seek(0, SeekOrigin.Begin);
            fs.Write(header, 0, header.Length);
        }

        /// <summary>
        /// Splits concatenated JSON objects at their top level. For "{a}{b}", index 0 is pushed
        /// first, the '}' at 2 pops it and emits "{a}", and the '{' at 3 is pushed and popped at 5
        /// to emit "{b}". Input that does not start with '{' gives an empty list.
        /// </summary>
        private IList<string> SplitJson(string json)
        {
            IList<string> listjson = new List<string>();
            if (!json.StartsWith("{"))
            {
                return listjson;
            }
            Stack<int> stack = new Stack<int>();//记录{}出现的位置
            bool inString = false;//是否处于双字节符之间
            //初始化压入0位置
            stack.Push(0);
            // Scanning starts at 1 because the opening brace at index 0 is already on the stack.
            for (int i = 1; i < json.Length; i++)
            {
                char c = json[i];
                if (c == '"')
                {
                    // Braces between double quotes are ignored, so braces inside string values do
                    // not affect nesting.
                    inString = !inString;
                }
                else if (!inString)
                {
                    if (c == '{')
                    {
                        stack.Push(i);
                    }
                    else if (c == '}')
                    {
                        int index = stack.Pop();
                        // An object is emitted only when the outermost brace closes. In "{x{y}}"
                        // the inner pair pops to a count of 1, and only the whole string is added.
                        if (stack.Count == 0)
                        {
                            string js = json.Substring(index, i - index + 1);
                            listjson.Add(js);
                        }
                    }
                }
            }
            return listjson;
        }

        /// <summary>
        /// Returns null on any exception, including a JSON object whose Sentence field is missing,
        /// so one bad object drops only its own sentence.
        /// </summary>
        private TTSSentence JsonToSentence(string json)
        {
            try
            {
                MspJsonModel jsonmodel = JsonConvert.DeserializeObject<MspJsonModel>(json);
                Sentence sententce = jsonmodel.Sentence;
                //转化为TTSSentence
                return ConvertToTTSSentence(sententce);
            }
            catch (Exception ex)
            {
                Console.WriteLine("JsonToSentence failed:{0}", ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Duration is WavEnd minus WavBegin. TG packs each phrase's bounds as "begin,end", for
        /// example 120 and 480 become "120,480".
        /// </summary>
        private TTSSentence ConvertToTTSSentence(Sentence sen)
        {
            TTSSentence sentence = new TTSSentence();
            sentence.Dur = sen.WavEnd - sen.WavBegin;
            sentence.ST = sen.WavBegin;
            sentence.ET =  sen.WavEnd;
            sentence.Text = sen.Hz;
            foreach (Phrase phrase in sen.Phrase)
            {
                TTSPhrase phar = new TTSPhrase();
                phar.PT = phrase.Hz;
                phar.OT = string.Empty;
                phar.PY = phrase.Py;
                phar.TG = phrase.WavBegin.ToString() + "," + phrase.WavEnd.ToString();
                sentence.Phrases.Add(phar);
            }
            return sentence;
        }

        /// <summary>
        /// Calls QTTSFini only if Init succeeded and UnInit has not run since.
        /// </summary>
        public void Dispose()
        {
            if (isInited)
            {
                this.UnInit();
            }
        }
    }
}
