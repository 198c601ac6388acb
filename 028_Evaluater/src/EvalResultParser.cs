/*
 * Fills an EvaluatingResult from an evaluation-engine XML report. It finds the result element
 * named after the root's first child and reads the overall scores. It then walks sentence, word,
 * syllable and phone nodes, sorting each item by its dp_message flag into normal, inserted or
 * repeated lists. One IndexInfo carries per-level and running totals through the whole walk.
 * Syllable error codes are built as bit flags from phone attributes and OR-ed up into their word.
 * For read_chapter reports, sentence times are then replaced from the rec_tree section.
 */
using System.Xml;
using System;
using MelroFen.Common;
using System.Collections.Generic;
using System.Globalization;

namespace Evaluater
{
    public class EvalResultParser
    {
        /// <summary>
        /// Target set by ParseEvalResult and written by every private method. It is instance state
        /// shared across the whole parse.
        /// </summary>
        private EvaluatingResult evalResult = null;

        public void ParseEvalResult(EvaluatingResult evalResult, ref string xmlContent)
        {
            this.evalResult = evalResult;

            // An empty string leaves the passed result untouched.
            if (xmlContent != "")
            {
                ParseEvalResult_SEE(ref xmlContent);
                return;
            }
     
        }

        protected void ParseEvalResult_SEE(ref string xmlContent)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xmlContent);
            XmlNode typeNode = xmlDoc.DocumentElement.FirstChild;

            string evalType = typeNode.Name;
            // The ".//" search looks for a descendant of the type node with the same element name
            // as the type node itself, not the type node.
            XmlNode resultNode = typeNode.SelectSingleNode(".//" + evalType);
            if (resultNode == null)
            {
                throw new Exception("EvalResultParser:ParseEvalResult_SEE, cannot find type node: " + evalType);
            }
            InnerParseEvalResult(resultNode);

            XmlNode recTreeNode = typeNode.SelectSingleNode(".//rec_tree");
            // Timeline correction runs only for read_chapter reports that carry a rec_tree
            // section.
            if (evalType == "read_chapter" && recTreeNode != null)
            {
                FixUserRecTimeline(recTreeNode);
            }
        }

        private void FixUserRecTimeline(XmlNode recNode)
        {
            // Sentences holds only normal and missing sentences, in SentenceIndex order, so i
            // lines up with the sent_index used in rec_tree. When no rec_tree sentence matches, ST
            // is set equal to ET, giving a zero-length span.
            for (int i=0;i<evalResult.Sentences.Count;i++)
            {
                SentenceEvalResult eachSentResult = evalResult.Sentences[i];
                XmlNode recSentNode = FindBestRecSentence(recNode, i);
                if (recSentNode != null)
                {
                    // Positions are in hundredths of a second, so beg_pos 250 gives 2.5.
                    eachSentResult.ST = Convert.ToDouble(GetXmlAttrOrDefault(recSentNode, "beg_pos", "0")) / 100;
                    eachSentResult.ET = Convert.ToDouble(GetXmlAttrOrDefault(recSentNode, "end_pos", "0")) / 100;
                }
                else
                {
                    eachSentResult.ST = eachSentResult.ET;
                }
            }
        }

        private XmlNode FindBestRecSentence(XmlNode recNode, int sentIdx)
        {
            // When several rec_tree sentences share an index, the first one in document order is
            // used.
            XmlNodeList recSentNodes = recNode.SelectNodes(string.Format("read_chapter/sentence[@sent_index='{0}']", sentIdx.ToString()));
            if (recSentNodes.Count == 0)
            {
                return null;
            }
            return recSentNodes[0];
        }

        private void InnerParseEvalResult(XmlNode xmlNode)
        {
            evalResult.Score = Convert.ToSingle(GetXmlAttrOrDefault(xmlNode, "total_score", "0"), CultureInfo.InvariantCulture);
            evalResult.AccuracyScore = Convert.ToSingle(GetXmlAttrOrDefault(xmlNode, "phone_score", "0"), CultureInfo.InvariantCulture);
            evalResult.FluencyScore = Convert.ToSingle(GetXmlAttrOrDefault(xmlNode, "fluency_score", "0"), CultureInfo.InvariantCulture);
            
            float toneScore = Convert.ToSingle(GetXmlAttrOrDefault(xmlNode, "tone_score", "0"), CultureInfo.InvariantCulture);
            evalResult.GetAdditionalInfo()["ToneScore"] = toneScore;

            // Blends the four scores with the total weighted triple. For example, total 80, phone
            // 90, fluency 70 and tone 60 give (240+90+70+60)/6 ≈ 76.67.
            evalResult.Score = (3 * evalResult.Score + evalResult.AccuracyScore + evalResult.FluencyScore + toneScore) / 6;

            evalResult.Sentences = new List<SentenceEvalResult>();
            evalResult.Insert = new List<SentenceEvalResult>();
            evalResult.Repeat = new List<SentenceEvalResult>();

            // A single IndexInfo serves the whole report, so the Total* counters keep running
            // across sentence boundaries.
            IndexInfo indexInfo = new IndexInfo();
            XmlNodeList sentNodes = xmlNode.SelectNodes("sentence");
            foreach (XmlNode sentNode in sentNodes)
            {
                var sentenceEvalResult = InnerParseSenteceResult(sentNode, indexInfo);
                // 32 sends a sentence to Insert and 64 to Repeat. Any other value, including 16
                // for missing, keeps it in Sentences.
                int dpMessage = Convert.ToInt32(GetXmlAttrOrDefault(sentNode, "dp_message", "0"));
                if (dpMessage == 32)
                {//insert sentences, see manpual #define MSG_INSERTION  0x00000020
                    evalResult.Insert.Add(sentenceEvalResult);
                }
                else if (dpMessage == 64)
                {//repeat sentences, see manpual #define MSG_REDUNDANT  0x00000040
                    evalResult.Repeat.Add(sentenceEvalResult);
                }
                else
                {
                    //missing sentence,see manpual #define MSG_MISSING	 0x00000010
                    if (dpMessage == 16)
                    {
                        // Only the fluency, phone and tone scores are zeroed here; S keeps the
                        // total_score read by ParseBasicInfo.
                        sentenceEvalResult.EC = ((int)ErrorCodes.ErrorMiss).ToString();
                        sentenceEvalResult.FS = 0;
                        sentenceEvalResult.PS = 0;
                        sentenceEvalResult.TS = 0;           
                    }                

                    evalResult.Sentences.Add(sentenceEvalResult);
                    // Only sentences kept in Sentences advance the index, so an inserted or
                    // repeated sentence shares its index with the next kept one.
                    indexInfo.SentenceIndex++;
                }
            }
        }

        private SentenceEvalResult InnerParseSenteceResult(XmlNode xmlNode, IndexInfo indexInfo)
        {
            SentenceEvalResult resultItem = new SentenceEvalResult();
            resultItem.IS = "0";
            resultItem.FS = Convert.ToSingle(GetXmlAttrOrDefault(xmlNode, "fluency_score", "0"), CultureInfo.InvariantCulture);
            resultItem.TS = Convert.ToSingle(GetXmlAttrOrDefault(xmlNode, "tone_score", "0"), CultureInfo.InvariantCulture);
            resultItem.PS = Convert.ToSingle(GetXmlAttrOrDefault(xmlNode, "phone_score", "0"), CultureInfo.InvariantCulture);

            ParseBasicInfo(xmlNode, resultItem,indexInfo.SentenceIndex);

            resultItem.DV = new List<WordEvalResult>();
            resultItem.DI = new List<WordEvalResult>();
            resultItem.DR = new List<WordEvalResult>();

            // WordIndex restarts for each sentence, while TotalWordIndex does not.
            indexInfo.WordIndex = 0;
            XmlNodeList wordNodes = xmlNode.SelectNodes("word");
            foreach (XmlNode wordNode in wordNodes)
            {
                // Words are parsed before they are classified, so syllables of inserted or
                // repeated words still advance TotalSyllIndex.
                WordEvalResult resultWord = InnerParseWordResult(wordNode, indexInfo);
                int dpMessage = Convert.ToInt32(GetXmlAttrOrDefault(wordNode, "dp_message", "0"));
                if (dpMessage == 32)   //insert word
                {
                    resultItem.DI.Add(resultWord);
                }
                else if (dpMessage == 64)  //repeat word
                {
                    resultItem.DR.Add(resultWord);
                }
                else
                {
                    if (dpMessage == 16)  //missing word
                    {
                        resultWord.EC = ((int)ErrorCodes.ErrorMiss).ToString();
                    }

                    //to store the visual result
                    resultWord.I = indexInfo.TotalWordIndex;
                    resultItem.DV.Add(resultWord);

                    indexInfo.WordIndex++;
                    indexInfo.TotalWordIndex++;
                }
            }
            return resultItem;
        }
       
       
        private WordEvalResult InnerParseWordResult(XmlNode xmlNode, IndexInfo indexInfo)
        {
            WordEvalResult resultItem = new WordEvalResult();
            ParseBasicInfo(xmlNode, resultItem,indexInfo.WordIndex);
            resultItem.DV = new List<WordEvalResult>();
            resultItem.DI = new List<WordEvalResult>();
            resultItem.DR = new List<WordEvalResult>();

            // SyllIndex restarts for each word.
            indexInfo.SyllIndex = 0;
            XmlNodeList syllNodes = xmlNode.SelectNodes("syll");
            foreach (XmlNode syllNode in syllNodes)
            {
                string content = GetXmlAttrOrDefault(syllNode, "content", "");
                // Silence, pause and filler syllables are skipped entirely: they get no index, no
                // list entry and no error bits.
                if (!string.IsNullOrEmpty(content) && content != "sil" && content != "silv" && content != "sp" && content != "fil")
                {
                    WordEvalResult resultSyll = InnerParseSyllResult(syllNode, indexInfo);
                    
                    int dpMessage = Convert.ToInt32(GetXmlAttrOrDefault(syllNode, "dp_message", "0"));
                   
                    if (dpMessage == 32)   //增音  insert extra tune
                    {
                        resultItem.DI.Add(resultSyll);
                    }
                    else if (dpMessage == 64)  //重读音  repeat tune
                    {
                        resultItem.DR.Add(resultSyll);
                    }
                    else
                    {
                        if (dpMessage == 16)  //wrong syll
                        {
                            resultSyll.EC = ((int)ErrorCodes.ErrorMiss).ToString();
                        }

                        //to store the visual result
                        resultSyll.I = indexInfo.TotalSyllIndex;
                        resultItem.DV.Add(resultSyll);

                        indexInfo.SyllIndex++;
                        indexInfo.TotalSyllIndex++;
                    }
                    // A word's EC is the OR of the EC of every syllable it contains, including
                    // inserted and repeated ones. For example, syllables with 2 and 8 give a word
                    // EC of 10.
                    int dpInt = Convert.ToInt32(resultItem.EC);
                    dpInt |= Convert.ToInt32(resultSyll.EC);
                    resultItem.EC = dpInt.ToString();
                }
            }

            return resultItem;
        }

        private WordEvalResult InnerParseSyllResult(XmlNode xmlNode, IndexInfo indexInfo)
        {
            WordEvalResult resultItem = new WordEvalResult();
            ParseBasicInfo(xmlNode, resultItem, indexInfo.SyllIndex);

            // Error bits build up over all non-filler phones of the syllable and are stored as a
            // decimal string at the end.
            int dpInt = 0;
            bool hasTone = false;
            XmlNodeList phoneNodes = xmlNode.SelectNodes("phone");
            foreach (XmlNode phoneNode in phoneNodes)
            {
                string phoneContent = GetXmlAttrOrDefault(phoneNode, "content", "");
                if (!string.IsNullOrEmpty(phoneContent) && phoneContent != "sil" && phoneContent != "silv" && phoneContent != "sp" && phoneContent != "fil")
                {
                    // A missing is_yun attribute gives -1, so such a phone counts as neither vowel
                    // nor non-vowel below.
                    int is_vowel = Convert.ToInt32(GetXmlAttrOrDefault(phoneNode, "is_yun", "-1"));

                    if (is_vowel == 1)
                    {
                        string toneStr = GetXmlAttrOrDefault(phoneNode, "mono_tone", "");
                        if (!string.IsNullOrEmpty(toneStr))
                        {
                            char finalChar = toneStr[toneStr.Length - 1];
                            int tone = -1;
                            if (int.TryParse(finalChar.ToString(), out tone))
                            {
                                // && binds tighter than ||, so this tests for 0 or for 5 through
                                // 9. For example, mono_tone "a6" sets hasTone, while "a3" does
                                // not.
                                if (tone == 0 || tone > 4 && tone < 10)  //6 is the neutral tone
                                {
                                    hasTone = true;
                                }
                            }
                        }
                    }

                    int dpMessage = Convert.ToInt32(GetXmlAttrOrDefault(phoneNode, "dp_message", "0"));
                    int perrMessage = Convert.ToInt32(GetXmlAttrOrDefault(phoneNode, "perr_msg", "0"));
                    // Missing flags (dp 16 or 0x8000, perr bit 1) mark the phone by type and add
                    // 32 for dp 16. For example, a vowel with dp 16 and perr 4 gives 2|32|8 = 42.
                    if (perrMessage > 0 || dpMessage > 0)
                    {
                        if ((dpMessage & 16) != 0 || (dpMessage & 0x8000) != 0 || (perrMessage & 1) != 0)
                        {
                            if (is_vowel == 1)
                            {
                                dpInt |= 2;   //main tune
                            }
                            else if (is_vowel == 0)
                            {
                                dpInt |= 1;   //rear tune
                            }

                            if ((dpMessage & 16) != 0) //多读音素
                            {
                                dpInt |= 32;  //ErrorCodes.ExtraTune
                            }
                        }
                        // hasTone is updated before this check, so a neutral-tone vowel hides tone
                        // errors on itself and on later phones, but not on phones before it.
                        if (!hasTone && (perrMessage & 2) != 0) //声调错误  
                        {
                            dpInt |= 4;  //ErrorCodes.WrongTone
                        }
                        if ((perrMessage & 4) != 0) //音素错误
                        {
                            dpInt |= 8;  //ErrorCodes.WrongTune
                        }
                        if ((perrMessage & 8) != 0) //音素词重音错误，就是不该轻读而轻读了
                        {
                            dpInt |= 16; //ErrorCodes.WrongStress
                        }
                    }
                }
            }
            resultItem.EC = dpInt.ToString();
            return resultItem;
        }

        private void ParseBasicInfo(XmlNode xmlNode, WordEvalResult resultItem, int index)
        {
            resultItem.T = GetXmlAttrOrDefault(xmlNode, "content", "");
            resultItem.I = index;
            resultItem.EC = "0";
            resultItem.ED = "";
            // Times are scaled from hundredths of a second. EC starts at "0" so the later OR steps
            // can parse it.
            resultItem.ST = Convert.ToDouble(GetXmlAttrOrDefault(xmlNode, "beg_pos", "0")) / 100;
            resultItem.ET = Convert.ToDouble(GetXmlAttrOrDefault(xmlNode, "end_pos", "0")) / 100;
            resultItem.S = Convert.ToSingle(GetXmlAttrOrDefault(xmlNode, "total_score", "0"), CultureInfo.InvariantCulture);
            resultItem.S1 = GetXmlAttrOrDefault(xmlNode, "symbol", "");
        }

        /// <summary>
        /// Values are trimmed. A missing attribute and a blank value both return defVal.
        /// </summary>
        private string GetXmlAttrOrDefault(XmlNode node, string attrName, string defVal)
        {
            XmlNode attrNode = node.Attributes.GetNamedItem(attrName);
            if (attrNode == null)
            {
                return defVal;
            }
            string nodeVal = attrNode.InnerText.Trim();
            if (string.IsNullOrEmpty(nodeVal))
            {
                return defVal;
            }
            return nodeVal;
        }
    }

    /// <summary>
    /// Holds the counters for one parse. SentenceIndex and both Total counters run for the whole
    /// report. WordIndex restarts per sentence and SyllIndex restarts per word.
    /// </summary>
    public class IndexInfo
    {
        public IndexInfo()
        {
            SentenceIndex = 0;
            WordIndex = 0;
            TotalWordIndex = 0;
            SyllIndex = 0;
            TotalSyllIndex = 0;
        }
        public int SentenceIndex { get; set; }
        public int WordIndex { get; set; }
        public int TotalWordIndex { get; set; }
        public int SyllIndex { get; set; }
        public int TotalSyllIndex { get; set; }
    }
}
