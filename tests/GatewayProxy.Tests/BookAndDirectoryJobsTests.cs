using System.Collections.Generic;
using System.IO;
using System.Linq;
using Model;
using Xunit;

namespace GatewayProxy.Tests
{
    [Collection("gateway")]
    public class BookAndDirectoryJobsTests
    {
        private readonly GatewayFixture f;
        public BookAndDirectoryJobsTests(GatewayFixture fixture) { f = fixture; }

        /// <summary>
        /// The book info has code b1 and units u1 and u2. The replacements below derive b2 and b3
        /// from it, since "b1" appears only as the code.
        /// </summary>
        private const string Info = "{\"IndexInfo\":{\"Code\":\"b1\",\"Title\":\"Book One\"},\"Units\":[{\"Code\":\"u1\"},{\"Code\":\"u2\"}]}";

        [Fact]
        public void BookIndexJobs()
        {
            var c = f.Control;
            Assert.True(c.AddBookInfo("b1", Info));
            Assert.True(c.UpdateBookInfo("b1", Info));
            Assert.True(c.AddBookInfo("b2", Info.Replace("b1", "b2")));
            Assert.Equal(new[] { "b1", "b2" }, c.GetAllBookList().OrderBy(s => s));
            Assert.Equal("Book One", c.GetAllBookInfoList()["b1"].IndexInfo.Title);
            Assert.Equal(new[] { "b2" }, c.GetBookInfosBatch(new List<string> { "b2" }).Item1.Keys);
            // Replacing "One" with "& Three" gives the title "Book & Three", which checks that an
            // ampersand survives the round trip.
            Assert.True(c.AddBookInfo("b3", Info.Replace("b1", "b3").Replace("One", "& Three")));
            Assert.Equal("Book & Three", c.GetAllBookInfoList()["b3"].IndexInfo.Title);

            ResourceJobsTests.Upload(f, "cat-b1", "b1", 100, ResourceType.EBook);
            Book book = c.GetBookInfo("b1");
            Assert.Equal("b1", book.IndexInfo.Code);
            Assert.Equal(new[] { "u1", "u2" }, c.GetBookDirectoryResourceStatistics("b1")["b1"].Keys);
            // An unknown book still gets its own key in the statistics, mapped to an empty unit
            // map.
            Assert.Empty(c.GetBookDirectoryResourceStatistics("no-such-book")["no-such-book"]);
            Assert.True(c.UpdateBookResourceCount("b1"));
            Assert.True(c.AddPublisher("Publisher", "P", "p1"));
            Assert.True(c.DeleteBookInfo("b2"));
            // Deleting the same book a second time reports false.
            Assert.False(c.DeleteBookInfo("b2"));
        }

        [Fact]
        public void DirectoryCategoriesAndAudits()
        {
            var c = f.Control;
            string tree = Path.Combine(f.Dir, "tree.json");
            // The tree nests grade g1, subject s1, volume v1, publisher p1 and book b1, with one
            // node per level.
            File.WriteAllText(tree, "{\"nodes\":[{\"categoryvalue\":{\"code\":\"g1\",\"name\":\"Grade 1\"},\"nodes\":[{\"categoryvalue\":{\"code\":\"s1\",\"name\":\"Math\"},\"nodes\":[{\"categoryvalue\":{\"code\":\"v1\",\"name\":\"Vol 1\"},\"nodes\":[{\"categoryvalue\":{\"code\":\"p1\",\"name\":\"Pub\"},\"nodes\":[{\"categoryvalue\":{\"code\":\"b1\",\"name\":\"Book One\"}}]}]}]}]}]}");
            Assert.True(c.UploadBookDirectory(tree, "1", "{\"name\":\"booklibrary\"}"));
            string library = c.GetResourceDirectory("1");
            Assert.Contains("\"g1\"", library);
            Assert.Contains("\"b1\"", library);
            Assert.Contains("Grade 1", c.GetResourceCategory("grade"));
            Assert.Contains("\"g1\"", c.UpdateResourceDirectory("2", "{\"name\":\"renamed\"}"));
            Assert.Equal("{\"name\":\"renamed\"}", File.ReadAllText(Path.Combine(f.Dir, "store", "treemeta.json")));
            // Only b1, the single book leaf of the uploaded tree, is expected here.
            Assert.Equal(new[] { "b1" }, c.GetBooksResourceStatistics().Keys);

            ResourceJobsTests.Upload(f, "aud-1", "b1", 100);
            Assert.True(c.UpdateResourceAuditStatus("aud-1", "2"));
            Assert.True(c.AddResourceAuditLog("{\"resourceid\":\"aud-1\",\"status\":\"2\"}"));
            // The log comes back as formatted JSON, which is why a space follows the colon.
            Assert.Contains("\"status\": \"2\"", c.GetResourceAuditLog("aud-1"));
            Assert.True(c.AddUserAudit("opened b1"));
        }
    }
}
