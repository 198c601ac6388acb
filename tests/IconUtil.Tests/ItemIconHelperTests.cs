using Xunit;

namespace IconUtil.Tests
{
    public class ItemIconHelperTests
    {
        // The resource views open a card package when the type is CardPackage, cardfile or
        // Package, and unpack a whole zip for the Flash family; other files are opened alone.
        [Theory]
        [InlineData(".card", IconType.CardPackage)]
        [InlineData(".CARD", IconType.cardfile)]
        [InlineData(".Swf", IconType.swffile)]
        [InlineData(".html", IconType.WebPage)]
        [InlineData(".ppt", IconType.Unknown)]
        [InlineData(null, IconType.Unknown)]
        public void GetIconType_ByExtension(string extension, IconType expected)
        {
            Assert.Equal(expected, ItemIconHelper.GetIconType(extension));
        }
    }
}
