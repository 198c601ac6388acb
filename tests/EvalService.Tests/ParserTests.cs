/*
 * Tests EvalResultParser and EvalResultConverter on hand-written engine XML. Parse wraps sentence
 * markup in a read_sentence result with fixed phone, fluency and tone scores. The tests check the
 * weighted total, the per-syllable error codes, the marking of missing words and sentences, the
 * ×20 scaling of English scores and the culture-independent reading of decimals.
 */
using System.Globalization;
using System.Linq;
using System.Threading;
using Evaluater;
using MelroFen.EmbdEvalService;
using MelroFen.EngineService.Model.EmbdEval;
using Xunit;

namespace EvalService.Tests
{
    public class ParserTests
    {
        /// <summary>
        /// total defaults to "80", and the other three scores are fixed at 70, 90 and 60.
        /// </summary>
        static EvaluatingResult Parse(string sentences, string total = "80")
        {
            string xml = "<xml_result><read_sentence><rec_paper><read_sentence total_score='" + total + "' phone_score='70' fluency_score='90' tone_score='60'>"
                + sentences + "</read_sentence></rec_paper></read_sentence></xml_result>";
            var result = new EvaluatingResult();
            new EvalResultParser().ParseEvalResult(result, ref xml);
            return result;
        }

        /// <summary>
        /// Builds one syllable with its dp_message (default 0) and its phone elements as inner XML.
        /// </summary>
        static string Syll(string content, string phones, int dp = 0)
        {
            return string.Format("<syll content='{0}' dp_message='{1}'>{2}</syll>", content, dp, phones);
        }

        [Fact]
        public void ChineseResult_WeighsTheTotalThrice()
        {
            // (3 × 80 + 70 + 90 + 60) / 6 = 460 / 6 ≈ 76.667, compared to three decimal places.
            Assert.Equal((3 * 80 + 70 + 90 + 60) / 6f, Parse("").Score, 3);
        }

        [Fact]
        public void ChineseResult_SetsErrorBitsPerSyllableAndOrsThemIntoTheWord()
        {
            var word = Parse("<sentence><word content='你好'>"
                + Syll("ni3", "<phone content='n' is_yun='0' perr_msg='1'/><phone content='i3' is_yun='1' mono_tone='TONE3' perr_msg='2'/>")
                + Syll("hao3", "<phone content='h' is_yun='0'/><phone content='ao3' is_yun='1' mono_tone='TONE3' perr_msg='1'/>")
                + Syll("ma5", "<phone content='a5' is_yun='1' mono_tone='TONE5' perr_msg='2'/>")
                + "</word></sentence>").Sentences[0].DV[0];
            Assert.Equal(new[] { "5", "2", "0" }, word.DV.Select(s => s.EC));   // consonant+tone, vowel, neutral tone not counted
            // The word's code is the OR of its syllables' codes: 5 | 2 | 0 = 7.
            Assert.Equal("7", word.EC);
        }

        [Fact]
        public void ChineseResult_MarksMissingWordsAndSentences()
        {
            var r = Parse("<sentence fluency_score='50' dp_message='16'><word content='我' dp_message='16'>" + Syll("wo3", "", 16) + "</word></sentence>"
                + "<sentence dp_message='32'/>");
            SentenceEvalResult s = r.Sentences.Single();
            Assert.Equal(0, s.FS);
            // dp_message 16 on the sentence, word and syllable is expected to end as EC "32" on
            // all three, with fluency forced to 0. The bare second sentence is not kept as a
            // sentence but appears once in Insert.
            Assert.Equal(new[] { "32", "32", "32" }, new[] { s.EC, s.DV[0].EC, s.DV[0].DV[0].EC });
            Assert.Single(r.Insert);
        }

        [Fact]
        public void EnglishResult_ScalesScoresByTwenty()
        {
            // Scores are ×20 and rounded: 4.56 gives 91.2, which becomes 91, and 3.01 gives 60.2,
            // which becomes 60. The second sentence's word has no score and no bounds, and the
            // Single calls show it is left out.
            string xml = "<xml_result><read_word><rec_paper><read_word total_score='4.56'>"
                + "<sentence index='0'><word total_score='3.01' beg_pos='10' end_pos='40'/></sentence><sentence index='1'><word/></sentence>"
                + "</read_word></rec_paper></read_word></xml_result>";
            EmbdEvalResultArgs r = EvalResultConverter.ToEmbdEvalResultArg(xml);
            Assert.Equal(MelroFen.EngineService.Model.EmbdEval.EventType.EvalResult, r.EventType);
            Assert.Equal(91, r.AllScore.nOralScore);
            Assert.Equal(60, r.WordScoreList.Single().nOralScore);
            Assert.Equal(40, r.Pitch.UserBounds.Single().nEndPos);
            // XML that is not an engine result gives null.
            Assert.Null(EvalResultConverter.ToEmbdEvalResultArg("<Data/>"));
        }

        [Fact]
        public void Scores_ReadTheDotWhateverTheCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // (3 × 80.5 + 220) / 6 = 461.5 / 6 ≈ 76.917. Read with a comma decimal separator,
                // "80.5" would not parse as this value.
                Assert.Equal((3 * 80.5f + 70 + 90 + 60) / 6f, Parse("", "80.5").Score, 3);
                string xml = "<xml_result><read_word><rec_paper><read_word total_score='4.56'><sentence index='0'><word total_score='3.01' beg_pos='10' end_pos='40'/></sentence></read_word></rec_paper></read_word></xml_result>";
                EmbdEvalResultArgs r = EvalResultConverter.ToEmbdEvalResultArg(xml);
                Assert.Equal(91, r.AllScore.nOralScore);
                Assert.Equal(60, r.WordScoreList.Single().nOralScore);
            }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
        }
    }
}
