/*
 * Checks the pinyin-to-characters lookup of the Spell2Chinese singleton in both of its forms: one
 * fills a caller's list, the other returns the characters joined by semicolons.
 */
using System.Collections.Generic;
using AdvancedCard.SpellCard;
using Xunit;

namespace AdvancedCards.Tests
{
    public class SpellCardTests
    {
        // The table tts_py2hz.dat ships beside the binaries ("pinyin [字;字]" a line).
        [Fact]
        public void PinyinGivesItsCharacters()
        {
            var words = new List<string>();
            // The list is filled in table order, so words[0] is the first character listed for
            // "zhong".
            Spell2Chinese.Instance().GetWords("zhong", words);
            Assert.Equal("中", words[0]);
            Assert.Contains("钟", words);
            Assert.Equal("三;叁;彡;毵;伞;散;馓;霰", Spell2Chinese.Instance().GetWords("san"));
        }

        [Fact]
        public void UnknownPinyinGivesNothing()
        {
            var words = new List<string>();
            Spell2Chinese.Instance().GetWords("zz", words);
            Assert.Empty(words);
            // The lookup is case sensitive: "Zhong" gives an empty string while "zhong" finds
            // characters.
            Assert.Equal(string.Empty, Spell2Chinese.Instance().GetWords("Zhong"));
        }
    }
}
