using CALLANIX.Model;
using Xunit;

namespace CALLANIX.Model.Tests
{
    public class PinYinUtilTests
    {
        [Fact]
        public void NumberedSyllablesBecomeToneMarks()
        {
            Assert.Equal("nǐ,hǎo", PinYinUtil.ConvertToPy(PinYinUtil.GetHtPinyin(), "ni3hao3"));
        }

        [Fact]
        public void ErhuaSyllableIsSplit()
        {
            Assert.Equal("hua1,er2", PinYinUtil.ConvertToSplitPy("huar1"));
        }
    }
}
