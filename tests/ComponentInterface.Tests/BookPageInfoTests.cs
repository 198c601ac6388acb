using System.IO;
using System.Windows;
using System.Xml;
using ComponentInterface;
using Model;
using Xunit;

namespace ComponentInterface.Tests
{
    public class BookPageInfoTests
    {
        private const string PageXml =
            "<eb:page xmlns:eb=\"EBookLib\" background=\"img\\p1.png\">" +
            "<eb:absolutelayout>" +
            "<eb:img id=\"g1\" bound=\"10;20;300;200\" editable=\"true\">" +
            "<img src=\"cat.png\" title=\"Cat\" /><layout src=\"grid\" col=\"3\" />" +
            "</eb:img>" +
            "</eb:absolutelayout>" +
            "</eb:page>";

        private static XmlElement Load(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.DocumentElement;
        }

        [Fact]
        public void PageIsParsedAndSavedBackToTheUserCopy()
        {
            DirectoryStructure.InstallPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var book = new Book();
            book.IndexInfo.Code = "b1";
            var unit = new Unit();
            unit.Pages.Add(new BookPage { Code = "p01" });
            book.Units.Add(unit);

            BookPageInfo page = BookPageInfo.Parse(book, Load(PageXml));
            page.PageIndex = 0;
            page.Save();

            string saved = book.GetUserPageXaml(0);
            BookPageInfo reread = BookPageInfo.Parse(book, Load(File.ReadAllText(saved)));
            Assert.Equal("p1.png", reread.Background);
            var group = (ImageControlInfo)reread.GetGroup("g1");
            Assert.Equal(new Rect(10, 20, 300, 200), group.Bound);
            Assert.True(group.CanEdit);
            Assert.Equal("Cat", group.GetInfo().Title);
            Assert.Equal(LayoutType.Grid, group.Layout.Type);
            Directory.Delete(DirectoryStructure.InstallPath, true);
        }
    }
}
