/*
 * Exercises PinYinUtil's tone conversion and erhua splitting, and the culture-independent time
 * formatting of TTSSentences.GetTextGrid.
 */
using System.Globalization;
using System.Threading;
using CALLANIX.Model;
using Xunit;

namespace CALLANIX.Model.Tests
{
    public class PinYinUtilTests
    {
        [Fact]
        public void NumberedSyllablesBecomeToneMarks()
        {
            // Each numbered syllable becomes its tone-marked form and the results are joined by
            // commas: "ni3" gives "nǐ" and "hao3" gives "hǎo".
            Assert.Equal("nǐ,hǎo", PinYinUtil.ConvertToPy(PinYinUtil.GetHtPinyin(), "ni3hao3"));
        }

        [Fact]
        public void ErhuaSyllableIsSplit()
        {
            // The erhua "r" is split off as its own syllable "er2", and the tone digit 1 stays
            // with "hua".
            Assert.Equal("hua1,er2", PinYinUtil.ConvertToSplitPy("huar1"));
        }

        [Fact]
        public void TextGridReadsDotTimesWhateverTheCulture()
        {
            var sens = new TTSSentences();
            sens.Sentences.Add(new TTSSentence());
            sens.Sentences[0].Phrases.Add(new TTSPhrase("hello", "hh-ax", "0.10,0.25,0.40"));
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // de-DE uses a comma as its decimal separator. The expected text shows the times
            // "0.10,0.25,0.40" still read as dot decimals and written as hundredths (10, 25, 40),
            // one line per phone.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal("10 25 hh 0\r\n25 40 ax 0\r\n", sens.GetTextGrid(-1, -1));
            }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
        }
    }
}
