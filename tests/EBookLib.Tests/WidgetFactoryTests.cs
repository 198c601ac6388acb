/*
 * Tests WidgetFactory and FileExtInfo. A file dropped on a parsed book page becomes a pop-up image
 * widget whose picture is copied into the page's media folder, and the mapping from file extension
 * to widget type and supported status is checked.
 */
using System.IO;
using System.Linq;
using System.Windows;
using ComponentInterface;
using EBookLib;
using Model;
using Xunit;

namespace EBookLib.Tests
{
    public class WidgetFactoryTests
    {
        [Fact]
        public void DroppedImageBecomesAPopImageWidgetWithItsCopyInTheMediaFolder()
        {
            // Points the install path at a fresh temp folder so that the media folder is created
            // there.
            DirectoryStructure.InstallPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var book = new Book();
            book.IndexInfo.Code = "b1";
            var unit = new Unit();
            unit.Pages.Add(new BookPage { Code = "p01" });
            book.Units.Add(unit);
            var doc = new System.Xml.XmlDocument();
            doc.LoadXml("<eb:page xmlns:eb=\"EBookLib\" />");
            BookPageInfo page = BookPageInfo.Parse(book, doc.DocumentElement);
            Directory.CreateDirectory(DirectoryStructure.InstallPath);
            // The extension is uppercase and is kept as written in the copied name.
            string dropped = Path.Combine(DirectoryStructure.InstallPath, "cat.PNG");
            File.WriteAllText(dropped, "img");
            var factory = new WidgetFactory(page);

            var first = (ImageControlInfo)factory.Create(dropped, FileExtInfo.GetWidgetTypeByExt(".PNG"), new Point(30, 40));
            // A second drop of the same file gets "_2" added to its name instead of overwriting
            // the first copy.
            var second = (ImageControlInfo)factory.Create(dropped, WidgetType.ImageCtrl, new Point(0, 0));

            var image = (ImageInfo)first.ControlInfos[0];
            Assert.Equal("../media/cat.PNG", image.Source);
            Assert.Equal("../media/cat_2.PNG", ((ImageInfo)second.ControlInfos[0]).Source);
            Assert.True(File.Exists(Path.Combine(factory.MediaPath, "cat_2.PNG")));
            Assert.StartsWith("ImageCtrl_", first.Id);
            // The bound starts at the drop point with zero size.
            Assert.Equal(new Rect(30, 40, 0, 0), first.Bound);
            Assert.True(first.Layout.IsPopControl);
            Assert.Equal(new[] { "opened", "closed" }, first.Events.Select(e => e.Action));
        }

        [Theory]
        [InlineData(".swf", WidgetType.Flash)]
        [InlineData(".gsp", WidgetType.GeoPad)]
        [InlineData(".MP3", WidgetType.Audio)]
        [InlineData(".scard", WidgetType.UnknownCard)]
        [InlineData(".pdf", WidgetType.Proc3rd)]
        [InlineData(".card", WidgetType.Proc3rd)]
        public void ExtensionsPickTheWidgetType(string ext, WidgetType type)
        {
            Assert.Equal(type, FileExtInfo.GetWidgetTypeByExt(ext));
            // .card maps to Proc3rd but is the one extension here that is not supported.
            Assert.Equal(ext != ".card", FileExtInfo.IsSupported(ext));
        }
    }
}
