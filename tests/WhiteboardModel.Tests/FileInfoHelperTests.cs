/*
 * Tests FileInfoHelper, which turns resource indexes, poems and plain paths into FileItemInfo
 * values. The type is taken from the file extension, or from the index's Usage for card files.
 * Titles come from the source object or the file name. One test changes the static
 * GlobalVariables._resExlporerOwner and restores it afterwards.
 */
using System;
using System.IO;
using Model;
using WhiteboardModel;
using Xunit;

namespace WhiteboardModel.Tests
{
    public class FileInfoHelperTests
    {
        [Fact]
        public void FileConvert_GivesTypeAndTitleOfResourceIndexAndPoem()
        {
            // The upper-case .MP4 extension checks that type detection ignores case.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".MP4");
            File.WriteAllText(file, "");
            FileItemInfo item = FileInfoHelper.FileConvert(new ResourceIndex { ResourceFile = file, Title = "Lesson 1" });
            Assert.Equal(file, item.FilePath);
            Assert.Equal(FileItemType.Video, item.FileItemType);
            // When the item comes from a ResourceIndex, its Title wins over the file name.
            Assert.Equal("Lesson 1", FileInfoHelper.GetFileItemTitle(item));

            item = FileInfoHelper.FileConvert(new Poem("静夜思", "李白"));
            Assert.Equal(FileItemType.Poem, item.FileItemType);
            Assert.Equal("静夜思", FileInfoHelper.GetFileItemTitle(item));
        }

        [Fact]
        public void GetFileItemType_ByExtension()
        {
            // An empty path maps to Undefined, but a name with no extension at all, as with
            // "readme" below, maps to Other.
            Assert.Equal(FileItemType.Undefined, FileInfoHelper.GetFileItemType(""));
            Assert.Equal(FileItemType.Image, FileInfoHelper.GetFileItemType(@"C:\pic\a.JPG"));
            Assert.Equal(FileItemType.DocPPT, FileInfoHelper.GetFileItemType("a.pptx"));
            Assert.Equal(FileItemType.Undefined, FileInfoHelper.GetFileItemType("a.psd"));   // known, not handled
            Assert.Equal(FileItemType.Other, FileInfoHelper.GetFileItemType("a.xyz"));
            Assert.Equal(FileItemType.Other, FileInfoHelper.GetFileItemType("readme"));
            // Cards are software only when their index says so.
            Assert.Equal(FileItemType.Software, FileInfoHelper.GetFileItemType("a.card", new ResourceIndex { Usage = ResourceUsage.Software }));
            // Only the Software usage makes a card Software. A Card usage, or no index at all,
            // leaves it Other.
            Assert.Equal(FileItemType.Other, FileInfoHelper.GetFileItemType("a.scard", new ResourceIndex { Usage = ResourceUsage.Card }));
            Assert.Equal(FileItemType.Other, FileInfoHelper.GetFileItemType("a.card"));
        }

        [Fact]
        public void Titles_FromPathOrNothing_AndSemicolonsMadeFullWidth()
        {
            // With no title source, the file name with its extension is used.
            Assert.Equal("lesson.ppt", FileInfoHelper.GetFileItemTitle(new FileItemInfo { FilePath = "/x/lesson.ppt" }));
            Assert.Equal(string.Empty, FileInfoHelper.GetFileItemTitle(null));
            // A half-width ';' is replaced with the full-width '；'.
            Assert.Equal("a；b", FileInfoHelper.FileTitleConvert("a;b"));
        }

        [Fact]
        public void FileConvertByFilePath_ChecksTheFileOnlyForBlackboard()
        {
            string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".doc");
            // The owner is process-wide static state, so it is saved here and restored in finally
            // for the other tests.
            EnumApplicationId owner = GlobalVariables._resExlporerOwner;
            try
            {
                GlobalVariables._resExlporerOwner = EnumApplicationId.WhiteboardCourseware;
                // For a whiteboard owner, the missing file is still converted, and its type comes
                // from the .doc extension alone.
                Assert.Equal(FileItemType.DocWord, FileInfoHelper.FileConvertByFilePath(missing).FileItemType);
                GlobalVariables._resExlporerOwner = EnumApplicationId.BlackboardCourseware;
                // For a blackboard owner, a file that does not exist gives null.
                Assert.Null(FileInfoHelper.FileConvertByFilePath(missing));
            }
            finally
            {
                GlobalVariables._resExlporerOwner = owner;
            }
        }
    }
}
