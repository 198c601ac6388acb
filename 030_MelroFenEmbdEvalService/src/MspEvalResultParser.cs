/*
 * Static parsers that pull scores, word bounds and pitch contours out of the engine's result XML
 * and pack them into EmbdEvalResultArgs. Each method parses the string again and walks xml_result,
 * the mode element, rec_paper and a reading element. A missing element on that path, or a missing
 * required attribute, ends in an exception. Word and sentence results are tagged EvalResult and
 * carry scores. Imitation and reference results are tagged Pitch and fill the user or standard
 * pitch lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelroFen.EngineService.Model.EmbdEval;
using MelroFen.EngineService.Model;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Globalization;

namespace MelroFen.EmbdEvalService
{
    public class MspEvalResultParser
    {
        /// <summary>
        /// Scores are multiplied by 20 and cast to short, which truncates: 4.56 gives 91.2, stored
        /// as 91. double.Parse uses the invariant culture, so the dot is the decimal separator.
        /// </summary>
        public static EmbdEvalResultArgs ParseWord(string result)
        {
            // The parser has no session id; OnEvalResult and OnGenPaper overwrite EvalID
            // afterwards.
            var arg = new EmbdEvalResultArgs(Guid.Empty);
            arg.EventType = EventType.EvalResult;
            arg.Pitch = new PitchResult();
            arg.WordScoreList=new List<tagScore>();

            XDocument doc = XDocument.Parse(result);
            // In a word result, rec_paper holds a second read_word element. That inner element
            // holds the sentences and the overall total_score that is read at the end.
            XElement element = doc.Element("xml_result").Element("read_word").Element("rec_paper").Element("read_word");
            // Only sentence elements with an index attribute are used, and that index becomes the
            // bound's nWordIndex.
            var results = from e in element.Elements("sentence")
                               where e.Attribute("index") != null
                               select e;
            foreach (XElement ele in results)
            {
                tagBoundInfo bound = new tagBoundInfo();
                bound.nWordIndex = Int16.Parse(ele.Attribute("index").Value);

                tagScore aScore=new tagScore();

                // Words without total_score are skipped. Each scored word appends one score entry
                // and one bound, so WordScoreList and UserBounds grow by the same count.
                foreach (XElement wordElement in ele.Elements("word"))
                {
                    if (wordElement.Attribute("total_score")!=null)
                    {
                        short fraction = (short)(double.Parse(wordElement.Attribute("total_score").Value, CultureInfo.InvariantCulture)*20);
                        aScore.nOralScore = fraction;
                        arg.WordScoreList.Add(aScore);

                         // The positions must fit in Int16, which tops out at 32767; a larger
                         // value makes Int16.Parse throw OverflowException.
                         Int16 beg_pos = Int16.Parse(wordElement.Attribute("beg_pos").Value);
                        Int16 end_pos = Int16.Parse(wordElement.Attribute("end_pos").Value);

                        bound.nBegPos = beg_pos;
                        bound.nEndPos = end_pos;
                        arg.Pitch.UserBounds.Add(bound);
                    }
                }
            }
            // The overall score is scaled the same way, so 3.5 gives 70.
            arg.AllScore = new tagScore()
            {
                nOralScore = (short)(double.Parse(element.Attribute("total_score").Value, CultureInfo.InvariantCulture)*20),
            };

            return arg;
        }

        /// <summary>
        /// Reads only the overall total and fluency scores from read_chapter, each multiplied by 20
        /// and truncated, so 4.2 and 3.99 give 84 and 79. No bounds or per-word scores are filled,
        /// so WordScoreList stays empty.
        /// </summary>
        public static EmbdEvalResultArgs ParseSentence(string result)
        {
            var arg = new EmbdEvalResultArgs(Guid.Empty);
            arg.EventType = EventType.EvalResult;
            arg.Pitch = new PitchResult();
            arg.WordScoreList = new List<tagScore>();

            XDocument doc = XDocument.Parse(result);
            XElement element = doc.Element("xml_result").Element("read_sentence").Element("rec_paper").Element("read_chapter");
            
            tagScore allScore = new tagScore();
            
            allScore.nOralScore =(short)(double.Parse(element.Attribute("total_score").Value, CultureInfo.InvariantCulture)*20);
            allScore.nFluencyScore = (short)(double.Parse(element.Attribute("fluency_score").Value, CultureInfo.InvariantCulture)*20);
            arg.AllScore = allScore;

            return arg;
        }

        /// <summary>
        /// Reads the overall scores as ParseSentence does, then adds the user's pitch contour and
        /// the bounds of the first scored word in each indexed sentence.
        /// </summary>
        public static EmbdEvalResultArgs ParseImitation(string result)
        {
            var arg = new EmbdEvalResultArgs(Guid.Empty);
            arg.EventType = EventType.Pitch;//模仿跟读，单句bounds，分数,和单句评测不同的事件类型
            arg.Pitch = new PitchResult();

            XDocument doc = XDocument.Parse(result);
            XElement element = doc.Element("xml_result").Element("sentence_imitation").Element("rec_paper").Element("read_chapter");
            
            var allScore = new tagScore();
            allScore.nOralScore = (short)(double.Parse(element.Attribute("total_score").Value, CultureInfo.InvariantCulture) * 20);
            allScore.nFluencyScore = (short)(double.Parse(element.Attribute("fluency_score").Value, CultureInfo.InvariantCulture) * 20);
            arg.AllScore = allScore;

            var results = from e in element.Elements("sentence")
                          where e.Attribute("index") != null
                          select e;
            foreach (XElement sentenceElement in results)
            {
                // Only the begin and end positions are set on this bound; nWordIndex is not read
                // here, unlike in ParseStdSentence.
                tagBoundInfo bound = new tagBoundInfo();

                string pitchArray = string.Empty;
                string[] pitchItems;

                foreach (XElement wordElement in sentenceElement.Elements("word"))
                {
                    if (wordElement.Attribute("total_score") != null)
                    {
                        // A scored word without a pitch attribute throws NullReferenceException on
                        // Value.
                        pitchArray = wordElement.Attribute("pitch").Value;
                        // Pitch is a list of integers separated by spaces: "120 135 0" adds 120,
                        // 135 and 0 in order. A doubled or trailing space yields an empty item,
                        // and Int32.Parse throws on it.
                        pitchItems = pitchArray.Split(' ');
                        foreach (string pitchValue in pitchItems)
                        {
                            arg.Pitch.UserPitch.Add(Int32.Parse(pitchValue));
                        }

                        Int16 beg_pos = Int16.Parse(wordElement.Attribute("beg_pos").Value);
                        Int16 end_pos = Int16.Parse(wordElement.Attribute("end_pos").Value);

                        bound.nBegPos = beg_pos;
                        bound.nEndPos = end_pos;
                        arg.Pitch.UserBounds.Add(bound);
                         break;//目前只有一个单句
                    }
                }

            }
           
            return arg;
        }

        /// <summary>
        /// 生成句子参考bounds的解析
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public static EmbdEvalResultArgs ParseStdSentence(string result)
        {
            // Parses the paper-generation result with the same walk and pitch splitting as
            // ParseImitation, but under read_sentence, filling StdPitch and StdBounds and keeping
            // each sentence index in nWordIndex. No scores are read, so AllScore is not set here.
            var arg = new EmbdEvalResultArgs(Guid.Empty);
            arg.EventType = EventType.Pitch;//生成句子参考bounds，bounds值存放在StdBounds变量
            arg.Pitch = new PitchResult();

            XDocument doc = XDocument.Parse(result);
            XElement element = doc.Element("xml_result").Element("read_sentence").Element("rec_paper").Element("read_chapter");

            var results = from e in element.Elements("sentence")
                          where e.Attribute("index") != null
                          select e;
            foreach (XElement sentenceElement in results)
            {
                tagBoundInfo bound = new tagBoundInfo();
                bound.nWordIndex = Int16.Parse(sentenceElement.Attribute("index").Value);

                string pitchArray = string.Empty;
                string[] pitchItems;
                foreach (XElement wordElement in sentenceElement.Elements("word"))
                {
                    if (wordElement.Attribute("total_score") != null)
                    {
                        pitchArray = wordElement.Attribute("pitch").Value;
                        pitchItems = pitchArray.Split(' ');
                        foreach (string pitchValue in pitchItems)
                        {
                            // Pitch values from all sentences go into one flat StdPitch list; only
                            // StdBounds keeps where each sentence lies.
                            arg.Pitch.StdPitch.Add(Int32.Parse(pitchValue));
                        }

                        Int16 beg_pos = Int16.Parse(wordElement.Attribute("beg_pos").Value);
                        Int16 end_pos = Int16.Parse(wordElement.Attribute("end_pos").Value);

                        bound.nBegPos = beg_pos;
                        bound.nEndPos = end_pos;
                        arg.Pitch.StdBounds.Add(bound);
                        break;//目前只有一个单句
                    }
                }

            }

            return arg;
        }

    }
}
