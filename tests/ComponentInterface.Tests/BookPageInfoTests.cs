/*
 * These tests check that a book page's model survives a save and a reopen from disk. Each
 * file-based test builds a one-page hotspot book under a fresh random install folder, adds widget
 * groups parsed from XML to the opened page, saves it, reopens it with BookPageInfo.Open and
 * asserts on the groups it gets back. Other tests parse page XML that holds comments, or drive
 * BookPageGenerator against a small in-memory canvas and widget. Each file-based test deletes its
 * install folder as its last step, so a failed assertion leaves that folder behind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Xml;
using ComponentFactory;
using ComponentInterface;
using Model;
using Xunit;

namespace ComponentInterface.Tests
{
    public class BookPageInfoTests
    {
        /// <summary>
        /// A hotspot page with one rectangle and the page image p1.png. The reopening tests expect
        /// exactly one hotspot and this background back from it.
        /// </summary>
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

        /// <summary>
        /// Returns the root element of the given markup. XmlDocument.LoadXml throws on malformed
        /// text, so a typo here fails the test at parse time, not in the code under test.
        /// </summary>
        private static XmlElement Load(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.DocumentElement;
        }

        /// <summary>
        /// A book of one hotspot page, with a widget group added and saved in the user's copy of the page.
        /// </summary>
        private static Book BookWithSavedWidget()
        {
            // InstallPath is static and shared by every test in this class. xUnit runs the tests
            // of one class one after another, and each file-based test sets its own random folder
            // before it touches the disk.
            DirectoryStructure.InstallPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var book = new Book();
            book.IndexInfo.Code = "b1";
            var unit = new Unit();
            unit.Pages.Add(new BookPage { Code = "p01" });
            book.Units.Add(unit);
            // The page file ends up at <install>/b1/p01/p01.xaml, which is the book folder, then
            // the page code, then the page code with .xaml.
            book.FilePath = Path.Combine(DirectoryStructure.InstallPath, "b1");
            Directory.CreateDirectory(Path.Combine(book.FilePath, "p01"));
            File.WriteAllText(Path.Combine(book.FilePath, "p01", "p01.xaml"), BookPageXml);

            // As the main window opens the page of a book as read (its pages not yet read) and AddWidget
            // adds a group (shown first, so its pop button has read the layout's style) and saves.
            BookPageInfo page = BookPageInfo.Open(book, 0);
            // A freshly opened hotspot page has no widget groups. Any group found after reopening
            // must therefore come from the saved copy, not from the original page file.
            Assert.Empty(page.LayoutInfo.GroupUIInfos);
            // Parse is given the page as owner and the img element's wrapper. Its first group is
            // g1, with the fractional bound, the grid layout and the title style.
            GroupUIInfo widget = LayoutControlInfo.Parse(page, Load(WidgetXml)).GroupUIInfos[0];
            widget.GetLayoutStyle(LayoutInfo.POP);
            page.LayoutInfo.GroupUIInfos.Add(widget);
            // The save has to happen after the group is added and its style read. The tests then
            // open the book again and see only what this call wrote.
            page.Save();

            return book;
        }

        [Fact]
        public void HotspotPageKeepsItsHotspotsAndTheAddedWidgetOnReopening()
        {
            Book book = BookWithSavedWidget();
            BookPageInfo reopened = BookPageInfo.Open(book, 0);
            Assert.Single(reopened.Hotsopts);
            Assert.Equal("p1.png", reopened.Background);
            var group = (ImageControlInfo)reopened.GetGroup("g1");
            // The saved bound 426.666;20.5 comes back as 426,20. The fractions are dropped rather
            // than rounded, since 426.666 would round to 427.
            Assert.Equal(new Rect(426, 20, 300, 200), group.Bound);
            Assert.True(group.CanEdit);
            Assert.Equal("Cat", group.GetInfo().Title);
            Assert.Equal(LayoutType.Grid, group.Layout.Type);
            Assert.Equal(3, group.Layout.Columns);
            // GetLayoutStyle(POP) was called before saving, but the layout's style is only
            // "title:Cat", so the reopened group is still not a pop control.
            Assert.False(group.IsPopControl);
            Assert.Equal("Cat", group.GetLayoutStyle("title"));
            Directory.Delete(DirectoryStructure.InstallPath, true);
        }

        [Fact]
        public void WidgetDeletedInTheEditModeIsGoneFromTheSavedPage()
        {
            Book book = BookWithSavedWidget();

            // As the main window's Delete handler does: the page's generator takes the widget off the page and out of
            // the page's model, and the page is saved.
            BookPageInfo page = BookPageInfo.Open(book, 0);
            // The generator only needs an ILayoutControl. Here that is the list-backed canvas
            // below, so the test can inspect exactly what was added and removed.
            var canvas = new PageCanvas();
            var generator = new BookPageGenerator(canvas);
            generator.SetPage(page);
            var widget = new Widget { Info = page.GetGroup("g1") };
            generator.AddInsideCtrl(widget);
            // RemoveWidget has to take the widget both off the canvas and out of the page's group
            // list. The first is checked on the canvas, the second through the reopened page.
            generator.RemoveWidget(widget);
            page.Save();

            Assert.Empty(canvas.Children);
            BookPageInfo reopened = BookPageInfo.Open(book, 0);
            Assert.Null(reopened.GetGroup("g1"));
            // Deleting the widget must not touch the page's own hotspot.
            Assert.Single(reopened.Hotsopts);
            Directory.Delete(DirectoryStructure.InstallPath, true);
        }

        [Fact]
        public void PagesWithACommentStillLoad()
        {
            // The Replace inserts an XML comment node right before the hotspot rectangle, so the
            // parser meets a non-element child first. A null book is accepted when only parsing.
            BookPageInfo hotspots = BookPageInfo.Parse(null, Load(BookPageXml.Replace("<Rectangle", "<!-- page 1 --><Rectangle")));
            Assert.Single(hotspots.Hotsopts);

            // The widget markup has its own namespace declaration removed, so its eb prefix
            // resolves through the page root's declaration. A comment sits ahead of it inside the
            // page.
            BookPageInfo page = BookPageInfo.Parse(null, Load(
                "<eb:page xmlns:eb=\"EBookLib\" background=\"p1.png\"><!-- page 1 -->" + WidgetXml.Replace(" xmlns:eb=\"EBookLib\"", "") + "</eb:page>"));
            Assert.NotNull(page.GetGroup("g1"));
        }

        [Fact]
        public void AudioWidgetWithOnlyASourceIsSavedAndKeepsIt()
        {
            Book book = BookWithSavedWidget();
            BookPageInfo page = BookPageInfo.Open(book, 0);
            // This audio group has only a src attribute and a pop layout, and no child element
            // describing the file. The test checks that Source is still written and read back as
            // song.mp3.
            page.LayoutInfo.GroupUIInfos.Add(LayoutControlInfo.Parse(page, Load(
                "<eb:absolutelayout xmlns:eb=\"EBookLib\"><eb:audio id=\"a1\" bound=\"0;0;40;40\" src=\"song.mp3\">" +
                "<layout src=\"absolute\" style=\"pop\" /></eb:audio></eb:absolutelayout>")).GroupUIInfos[0]);
            page.Save();

            var audio = (AudioControlInfo)BookPageInfo.Open(book, 0).GetGroup("a1");
            Assert.Equal("song.mp3", audio.Source);
            Directory.Delete(DirectoryStructure.InstallPath, true);
        }

        [Fact]
        public void WidgetsWithoutALayoutAreSavedAndKeepTheirFiles()
        {
            Book book = BookWithSavedWidget();
            BookPageInfo page = BookPageInfo.Open(book, 0);
            // The groups mix three ways of naming a file: geopad and note use a child element's
            // src, proc3rd uses its own src attribute, and six more kinds name no file at all. All
            // of them must survive one save.
            page.LayoutInfo.GroupUIInfos.AddRange(LayoutControlInfo.Parse(page, Load(
                "<eb:absolutelayout xmlns:eb=\"EBookLib\"><eb:geopad id=\"g2\" bound=\"0;0;40;40\"><geopad src=\"shape.ggb\" /></eb:geopad>" +
                "<eb:note id=\"n1\" bound=\"0;0;40;40\"><note src=\"board.xml\" /></eb:note><eb:proc3rd id=\"p1\" bound=\"0;0;40;40\" src=\"lesson.docx\" />" +
                "<eb:img id=\"i1\" bound=\"0;0;40;40\" /><eb:audio id=\"a2\" bound=\"0;0;40;40\" /><eb:flash id=\"f1\" bound=\"0;0;40;40\" />" +
                "<eb:gallery id=\"l1\" bound=\"0;0;40;40\" /><eb:fadeCurtain id=\"c1\" bound=\"0;0;40;40\" /><eb:evaluate id=\"e1\" bound=\"0;0;40;40\" />" +
                "</eb:absolutelayout>")).GroupUIInfos);
            page.Save();

            BookPageInfo saved = BookPageInfo.Open(book, 0);
            Assert.Equal("shape.ggb", ((GeoPadControlInfo)saved.GetGroup("g2")).Source);
            Assert.Equal("board.xml", ((NoteControlInfo)saved.GetGroup("n1")).Source);
            Assert.Equal("lesson.docx", ((Process3rdInfo)saved.GetGroup("p1")).Source);
            // For the groups without a file, only their presence after reopening is checked.
            Assert.All(new[] { "i1", "a2", "f1", "l1", "c1", "e1" }, id => Assert.NotNull(saved.GetGroup(id)));
            Directory.Delete(DirectoryStructure.InstallPath, true);
        }

        [Fact]
        public void UnloadedPageNoLongerUpdatesItsWidgets()
        {
            // No page is set on this generator. The test only needs the observer list that
            // AddInsideCtrl fills and UnloadPage is expected to clear.
            var generator = new BookPageGenerator(new PageCanvas());
            var widget = new Widget();
            generator.AddInsideCtrl(widget);
            generator.UnloadPage();

            generator.NotifyObserver();
            // Updates stays 0 only if UnloadPage stopped NotifyObserver from reaching the widget
            // added before it.
            Assert.Equal(0, widget.Updates);
        }

        /// <summary>
        /// The page's canvas and a widget on it, as far as BookPageGenerator uses them (WPF's do not run under Mono).
        /// </summary>
        private class PageCanvas : ILayoutControl
        {
            /// <summary>
            /// List.Remove drops the first matching entry. Widget does not override Equals, so
            /// matching is by reference, and removing a widget that was never added leaves the list
            /// as it was.
            /// </summary>
            public readonly List<IBaseControl> Children = new List<IBaseControl>();
            public void AddChild(IBaseControl ctrl) => Children.Add(ctrl);
            public void RemoveChild(IBaseControl ctrl) => Children.Remove(ctrl);
        }

        private class Widget : IBaseControl
        {
            /// <summary>
            /// GetControlInfo returns this field. It stays null in the unload test, which never
            /// asks for it.
            /// </summary>
            public GroupUIInfo Info;
            public GroupUIInfo GetControlInfo() => Info;
            public bool IsEditing { get; set; }
            public bool IsSelected { get; set; }
            public IBaseControl Target { get; set; }
            public ViewCreatorType CreatorType { get; set; }
            public bool CardInBook => true;
            /// <summary>
            /// Counts Update calls, so a test can tell whether the generator still notifies this
            /// widget.
            /// </summary>
            public int Updates;
            public void Update() => Updates++;
            /// <summary>
            /// The members below are not expected on these code paths. If one is called, it throws
            /// instead of returning a default, so the call cannot pass unnoticed.
            /// </summary>
            public GroupUIType GetControlType() => throw new NotSupportedException();
            public IBookPageLoader GetLoader(GroupUIInfo info) => throw new NotSupportedException();
            public ViewPlayType GetViewType() => throw new NotSupportedException();
            public object GetParam(int param) => throw new NotSupportedException();
            public void SetParam(int param, object value) => throw new NotSupportedException();
            public void Execute(IActionFactory factory, EventInfo evt) => throw new NotSupportedException();
            public IBaseControl OnFullScreen(ref IBaseActionStyle action) => throw new NotSupportedException();
        }
    }
}
