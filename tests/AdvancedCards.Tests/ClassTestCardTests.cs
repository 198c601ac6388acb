/*
 * Round-trips a class test through XML serialization into a .cxml file in a fresh temp folder,
 * then checks that assigning FilePath on the loaded TestInfor moves every picture reference into
 * that folder. Fields that are not paths, such as answer indexes and item types, must come back
 * unchanged.
 */
using System.Collections.Generic;
using System.IO;
using AdvancedCard.ClassTest.Model;
using Utils;
using Xunit;

namespace AdvancedCards.Tests
{
    public class ClassTestCardTests
    {
        // A test written to a .cxml reads back whole; setting FilePath then points its pictures
        // into the .cxml's folder.
        [Fact]
        public void SavedCxmlLoadsWithPicturesBesideIt()
        {
            string dir = Path.Combine(Path.GetTempPath(), "ClassTestCard", Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            // The two items put pictures in both places they can go: a PicTest whose answer
            // options are picture paths (one of them empty), and a PicTextTest whose picture is in
            // ImgUrl.
            var pic = new TestItem { Type = TestType.PicTest, RightAnswerIndex = 1, Answers = new List<AnswerOption>
                { new AnswerOption { Index = 0, Option = "/elsewhere/a.png" }, new AnswerOption { Index = 1, Option = "" } } };
            var picText = new TestItem { Type = TestType.PicTextTest, Content = "?", ImgUrl = "/elsewhere/b.png",
                RightAnswerIndex = 0, Answers = new List<AnswerOption> { new AnswerOption { Option = "yes" } } };
            string cxml = Path.Combine(dir, "t.cxml");
            SerializeUtil.SerializeToXML(cxml, new TestInfor { HeadTitle = "T", Type = TestType.PicTest, Items = new List<TestItem> { pic, picText } });

            TestInfor loaded = SerializeUtil.DeserializeFromXml<TestInfor>(cxml);
            loaded.FilePath = cxml;

            // Only the file name is kept, so "/elsewhere/a.png" becomes dir + "\\a.png". The
            // expected value joins the parts with a backslash.
            Assert.Equal(dir + "\\a.png", loaded.Items[0].Answers[0].Option);
            // An empty option stays empty and is not turned into the folder path.
            Assert.Equal("", loaded.Items[0].Answers[1].Option);
            Assert.Equal(dir + "\\b.png", loaded.Items[1].ImgUrl);
            Assert.Equal(new[] { 1, 0 }, new[] { loaded.Items[0].RightAnswerIndex, loaded.Items[1].RightAnswerIndex });
            Assert.Equal(TestType.PicTextTest, loaded.Items[1].Type);
        }
    }
}
