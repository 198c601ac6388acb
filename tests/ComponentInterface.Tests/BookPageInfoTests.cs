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
        private const string BookPageXml =
            "<eb:HotspotControl xmlns:eb=\"EBookLib\" PageImage=\"p1.png\">" +
            "<Rectangle Width=\"40\" Height=\"20\" Canvas.Left=\"5\" Canvas.Top=\"6\" />" +
            "</eb:HotspotControl>";

        // A widget's group as the page reads it; its bound holds the decimals AddWidget gives.
        private const string WidgetXml =
            "<eb:absolutelayout xmlns:eb=\"EBookLib\">" +
            "<eb:img id=\"g1\" bound=\"426.666;20.5;300;200\" editable=\"true\">" +
            "<img src=\"cat.png\" title=\"Cat\" /><layout src=\"grid\" col=\"3\" style=\"title:Cat\" />" +
            "</eb:img>" +
            "</eb:absolutelayout>";

        private static XmlElement Load(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.DocumentElement;
        }

        [Fact]
        public void HotspotPageKeepsItsHotspotsAndTheAddedWidgetOnReopening()
        {
            DirectoryStructure.InstallPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var book = new Book();
            book.IndexInfo.Code = "b1";
            var unit = new Unit();
            unit.Pages.Add(new BookPage { Code = "p01" });
            book.Units.Add(unit);
            book.FilePath = Path.Combine(DirectoryStructure.InstallPath, "b1");
            Directory.CreateDirectory(Path.Combine(book.FilePath, "p01"));
            File.WriteAllText(Path.Combine(book.FilePath, "p01", "p01.xaml"), BookPageXml);

            // As the main window opens the page of a book as read (its pages not yet read) and AddWidget
            // adds a group (shown first, so its pop button has read the layout's style) and saves.
            BookPageInfo page = BookPageInfo.Open(book, 0);
            Assert.Empty(page.LayoutInfo.GroupUIInfos);
            GroupUIInfo widget = LayoutControlInfo.Parse(page, Load(WidgetXml)).GroupUIInfos[0];
            widget.GetLayoutStyle(LayoutInfo.POP);
            page.LayoutInfo.GroupUIInfos.Add(widget);
            page.Save();

            BookPageInfo reopened = BookPageInfo.Open(book, 0);
            Assert.Single(reopened.Hotsopts);
            Assert.Equal("p1.png", reopened.Background);
            var group = (ImageControlInfo)reopened.GetGroup("g1");
            Assert.Equal(new Rect(426, 20, 300, 200), group.Bound);
            Assert.True(group.CanEdit);
            Assert.Equal("Cat", group.GetInfo().Title);
            Assert.Equal(LayoutType.Grid, group.Layout.Type);
            Assert.Equal(3, group.Layout.Columns);
            Assert.False(group.IsPopControl);
            Assert.Equal("Cat", group.GetLayoutStyle("title"));
            Directory.Delete(DirectoryStructure.InstallPath, true);
        }
    }
}
