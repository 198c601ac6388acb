/*
 * Caches synthesized speech on disk so that a repeated request skips the engine. A key hashed from
 * seven request values names a pair of files in cacheDir: a .wav with the audio and a .txt with
 * the sentence list as JSON. SaveTTSCache writes the JSON and copies the request's output audio
 * into the cache. GetTTSCache does the reverse: it copies the cached wave over param.AudioPath and
 * rebuilds the sentence list from the JSON. If either file of a pair is missing, or reading fails,
 * both files are deleted and null is returned. Errors are logged, not thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using MelroFen.Common;
using MelroFen.EngineService.Model;
using CALLANIX.Model;
using Newtonsoft.Json;

namespace MelroFen.EngineService
{
    public class TTSCache
    {
        private string cacheDir;
        public TTSCache(string cacheDir)
        {
            this.cacheDir = cacheDir;
        }

        public string CacheDir
        {
            get { return cacheDir; }
            set { cacheDir = value; }
        }

        /// <summary>
        /// The JSON is written before the wave is copied. File.Copy is called without overwrite, so
        /// if a cached wave with the same key already exists the copy throws, the exception is
        /// logged, and the new JSON file stays.
        /// </summary>
        public void SaveTTSCache(SynthParams param, CALLANIX.Model.TTSSentences sentense, bool highQuality)
        {
            try
            {
                string jsonFile = GetCacheJsonFileName(param, highQuality);
                string audioFile = GetCacheWaveFileName(param, highQuality);
                using (StreamWriter sw = new StreamWriter(jsonFile))
                {
                    sw.Write(ToSimpleModel(sentense).ToString());
                    sw.Close();
                }
                File.Copy(param.AudioPath, audioFile);
            }
            catch (Exception e)
            {
                LogUtil.Log.Error(e);
            }
        }

        public CALLANIX.Model.TTSSentences GetTTSCache(SynthParams param, bool highQuality)
        {
            string audioFile = GetCacheWaveFileName(param, highQuality);
            string jsonFile = GetCacheJsonFileName(param, highQuality);

            try
            {
                // A hit needs both files of the pair; the wave alone or the JSON alone is not
                // enough.
                if (File.Exists((audioFile)) && File.Exists(jsonFile))
                {
                    // File.Copy without overwrite throws when the target exists, so the caller's
                    // old output file is deleted first.
                    if (File.Exists(param.AudioPath))
                    {
                        File.Delete(param.AudioPath);
                    }
                    File.Copy(audioFile, param.AudioPath);
                    using (StreamReader sr = new StreamReader(jsonFile))
                    {
                        string txt = sr.ReadToEnd();
                        sr.Close();
                        SimpleTTSSentences ts = (SimpleTTSSentences)JsonConvert.DeserializeObject(txt, typeof(SimpleTTSSentences));
                        return ToTTSSentence(ts);
                    }
                }
                else
                {
                    // This removes whichever half of the pair exists. For example, a .wav with no
                    // .txt is deleted, so the next save starts from an empty slot.
                    ClearTTSCache(audioFile, jsonFile);
                    return null;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log.Error("GetTTSCache, exception happen: " + ex.Message);
                ClearTTSCache(audioFile, jsonFile);
                return null;
            }
        }

        /// <summary>
        /// Joins speaker, speed, text, CSSML flag, words type, quality flag and spelling flag with
        /// no separators, so a change in any of them gives a different key. The bools are formatted
        /// as "True" or "False".
        /// </summary>
        private string CreateHash(SynthParams param, bool highQuality)
        {
            string toHash = string.Format("{0}{1}{2}{3}{4}{5}{6}", param.Speecher, param.Speed, param.SynthText,
                                          param.UseCSSML, param.WordsType, highQuality, param.IsPinyinSpelling);
            return Hash(toHash);
        }

        /// <summary>
        /// Uses the same hash as GetCacheJsonFileName, so both files of a pair share a base name
        /// and differ only by extension.
        /// </summary>
        private string GetCacheWaveFileName(SynthParams param, bool highQuality)
        {
            return Path.Combine(cacheDir, CreateHash(param, highQuality) + ".wav");
        }

        private string GetCacheJsonFileName(SynthParams param, bool highQuality)
        {
            return Path.Combine(cacheDir, CreateHash(param, highQuality) + ".txt");
        }

        /// <summary>
        /// Only Sentences is carried across, so the cached JSON holds just the sentence list.
        /// </summary>
        private SimpleTTSSentences ToSimpleModel(CALLANIX.Model.TTSSentences sens)
        {
            SimpleTTSSentences sp = new SimpleTTSSentences();
            sp.Sentences = sens.Sentences;
            return sp;
        }

        private CALLANIX.Model.TTSSentences ToTTSSentence(SimpleTTSSentences ss)
        {
            CALLANIX.Model.TTSSentences tts = new CALLANIX.Model.TTSSentences();
            tts.Sentences = ss.Sentences;
            return tts;
        }

        private bool ClearTTSCache(string audiofile,string jsonFile)
        {
            string directory = Path.GetDirectoryName(audiofile);
            try
            {
                if (File.Exists(jsonFile))
                {
                    File.Delete(jsonFile);
                }
                if (File.Exists(audiofile))
                {
                    File.Delete(audiofile);
                }
                return true;
            }
            catch (Exception e)
            {
                LogUtil.Log.Error("ClearCache, exception happen:",e);
            }
            return false;
        }

        /// <summary>
        /// BitConverter gives pairs such as "AB-CD"; with the dashes removed the result is 32
        /// uppercase hex digits.
        /// </summary>
        private string GetMd5(string str)
        {
            MD5CryptoServiceProvider md5CSP = new MD5CryptoServiceProvider();
            string result = BitConverter.ToString(md5CSP.ComputeHash(Encoding.UTF8.GetBytes(str)));
            result = result.Replace("-", "");
            return result;
        }

        /// <summary>
        /// Hashes the UTF-7 bytes of the key with MD5. The 16-byte digest is written as two
        /// lowercase hex digits per byte (for example 0x0A becomes "0a"), so the name is always 32
        /// characters.
        /// </summary>
        private string Hash(string toHash)
        {
            MD5CryptoServiceProvider md5CSP = new MD5CryptoServiceProvider();
            Byte[] toHashBytes = Encoding.UTF7.GetBytes(toHash);
            toHashBytes = md5CSP.ComputeHash(toHashBytes);
            StringBuilder hashBuilder = new StringBuilder();
            foreach (byte characters in toHashBytes)
            {
                hashBuilder.AppendFormat("{0:x2}", characters);
            }
            return hashBuilder.ToString();
        }

    }

    /// <summary>
    /// The serializable JSON form of a sentence list; ToString serializes the whole object with
    /// Json.NET.
    /// </summary>
    [Serializable]
    public sealed class SimpleTTSSentences
    {
        private List<TTSSentence> _sentences;

        /// <summary>
        /// The list starts empty, so Sentences is only null if the setter is given null.
        /// </summary>
        public SimpleTTSSentences()
        {
            _sentences=new List<TTSSentence>();
        }


        public List<TTSSentence> Sentences
        {
            set { _sentences = value; }
            get { return _sentences; }
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
