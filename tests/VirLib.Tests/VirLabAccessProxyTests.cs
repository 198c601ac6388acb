/*
 * Tests the lab store behind VirLabAccessProxy against a real temporary folder tree. Each test
 * builds a proxy on a lab root and adds the sample lesson through AddLesson. It then checks the
 * stored record, the files under phase and subject folders, and the counts. The tests cover
 * adding, moving by update, deleting, default phases and subjects, merging another lab's database,
 * keeping roots apart, grouped queries, and the shared default thumbnail.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VirLib;
using VirLib.Model;
using Xunit;

namespace VirLib.Tests
{
    /// <summary>
    /// The lab code joins paths with backslashes; they are given so here (MONO_IOMAP=all maps them).
    /// </summary>
    public class VirLabAccessProxyTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance for every test, so each test gets its own empty temp
        /// folder, which Dispose removes.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public VirLabAccessProxyTests()
        {
            // The fixture has a source lesson folder holding a start page, a thumbnail beside it,
            // and two empty lab roots, "lab" and "other", that tests can compare.
            Directory.CreateDirectory(Path.Combine(dir, "src", "lesson"));
            Directory.CreateDirectory(Path.Combine(dir, "lab"));
            Directory.CreateDirectory(Path.Combine(dir, "other"));
            File.WriteAllText(Path.Combine(dir, "src", "lesson", "index.html"), "<html/>");
            File.WriteAllBytes(Path.Combine(dir, "src", "thumb.jpg"), new byte[] { 1 });
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Builds an equality filter on a single column, which the tests use to fetch a record by
        /// Id or Keyword.
        /// </summary>
        private static QueryParam Where(string column, string value)
        {
            return new QueryParam { EqualParam = { new KeyValuePair<string, string>(column, value) } };
        }

        /// <summary>
        /// Builds the column and value pair that QueryCount counts matches for.
        /// </summary>
        private static QueryParam Count(string column, string value)
        {
            return new QueryParam { CountParam = new KeyValuePair<string, string>(column, value) };
        }

        private string AddLesson(VirLabAccessProxy proxy)
        {
            // Package, StartFile and Thumbnail are absolute backslash paths into the fixture, and
            // Keyword holds two comma-separated terms.
            return proxy.Add(new Resource
            {
                Title = "Lens", Keyword = "光,透镜", Phase = "初中", Subject = "物理", Sort = "1",
                Package = dir + @"\src\lesson", StartFile = dir + @"\src\lesson\index.html", Thumbnail = dir + @"\src\thumb.jpg"
            });
        }

        [Fact]
        public void AddPacksTheExperimentAndCopiesItsThumbnail()
        {
            VirLabAccessProxy proxy = new VirLabAccessProxy(Path.Combine(dir, "lab"));
            string id = AddLesson(proxy);

            Resource res = proxy.QueryRes(Where("Id", id)).Single();
            // The stored package is the lesson folder packed into lab\Phase\Subject\<folder
            // name>.dat, and StartFile is kept relative to that package.
            Assert.Equal(Path.Combine(dir, "lab") + @"\初中\物理\lesson.dat", res.Package);
            Assert.Equal("index.html", res.StartFile);
            Assert.True(File.Exists(Path.Combine(dir, "lab", "初中", "物理", "thumb.jpg")));
            Assert.True(File.Exists(Path.Combine(dir, "lab", "初中", "物理", "lesson.dat")));
            Assert.Equal(1, proxy.QueryCount(Count("Subject", "物理")));
            // A match is expected although only one of the two query terms, 透镜, is among the
            // record's keywords.
            Assert.Single(proxy.QueryRes(Where("Keyword", "透镜,电")));
        }

        [Fact]
        public void UpdateToAnotherSubjectMovesTheFiles()
        {
            VirLabAccessProxy proxy = new VirLabAccessProxy(Path.Combine(dir, "lab"));
            string id = AddLesson(proxy);
            Resource res = proxy.QueryRes(Where("Id", id)).Single();
            res.Subject = "科学";

            // Update reports one changed row, and the new Subject moves the package to the 科学
            // folder and removes it from 物理.
            Assert.Equal(1, proxy.Update(id, res));

            Assert.Equal(Path.Combine(dir, "lab") + @"\初中\科学\lesson.dat", proxy.QueryRes(Where("Id", id)).Single().Package);
            Assert.True(File.Exists(Path.Combine(dir, "lab", "初中", "科学", "lesson.dat")));
            Assert.False(File.Exists(Path.Combine(dir, "lab", "初中", "物理", "lesson.dat")));
            res.StartFile = "other.html";
            // Assert.Throws needs exactly System.Exception, raised here for a start file that the
            // source lesson folder does not contain.
            Assert.Throws<Exception>(() => proxy.Update(id, res));
        }

        [Fact]
        public void DeleteRemovesTheRecordAndItsFiles()
        {
            VirLabAccessProxy proxy = new VirLabAccessProxy(Path.Combine(dir, "lab"));
            string id = AddLesson(proxy);

            Assert.Equal(1, proxy.Delete(id));

            Assert.Equal(0, proxy.QueryCount(Count("Id", id)));
            // The subject folder stays in place, but both the package and the copied thumbnail are
            // gone.
            Assert.Empty(Directory.GetFiles(Path.Combine(dir, "lab", "初中", "物理")));
        }

        [Fact]
        public void PhasesFallBackToDefaultsAndSubjectsComeFromTheNewDatabase()
        {
            VirLabAccessProxy proxy = new VirLabAccessProxy(Path.Combine(dir, "lab"));

            // A new lab has no phases of its own, so these five come back in this fixed order.
            Assert.Equal(new[] { "幼儿园", "小学", "初中", "高中", "大学" }, proxy.GetAllPhase());
            Assert.Equal(25, proxy.GetAllSubject().Count);
        }

        [Fact]
        public void MergeCopiesTheOtherLabsExperimentsOnce()
        {
            AddLesson(new VirLabAccessProxy(Path.Combine(dir, "other")));
            VirLabAccessProxy proxy = new VirLabAccessProxy(Path.Combine(dir, "lab"));

            // The other lab keeps its database as VirLab.db3 in its root. Merging a second time
            // still returns true.
            Assert.True(proxy.Merge(Path.Combine(dir, "other", "VirLab.db3")));
            Assert.True(proxy.Merge(Path.Combine(dir, "other", "VirLab.db3")));

            // Single proves that the repeated merge added no duplicate record.
            Assert.Equal("Lens", proxy.QueryRes(new QueryParam()).Single().Title);
        }

        [Fact]
        public void EachLabKeepsItsOwnExperiments()
        {
            VirLabAccessProxy proxy = new VirLabAccessProxy(Path.Combine(dir, "lab"));
            VirLabAccessProxy other = new VirLabAccessProxy(Path.Combine(dir, "other"));
            AddLesson(proxy);

            // The two roots share the process but not a database, so a record added to one is
            // invisible in the other.
            Assert.Single(proxy.QueryRes(new QueryParam()));
            Assert.Empty(other.QueryRes(new QueryParam()));
        }

        [Fact]
        public void QueryGroupsAndSortsByTwoColumns()
        {
            VirLabAccessProxy proxy = new VirLabAccessProxy(Path.Combine(dir, "lab"));
            AddLesson(proxy);
            // Group entries name only a column and leave the value empty, while order entries pair
            // a column with "asc" or "desc".
            QueryParam param = new QueryParam
            {
                GroupParam = { new KeyValuePair<string, string>("Phase", ""), new KeyValuePair<string, string>("Subject", "") },
                OrderParam = { new KeyValuePair<string, string>("Title", "asc"), new KeyValuePair<string, string>("Sort", "desc") }
            };

            Assert.Equal("Lens", proxy.QueryRes(param).Single().Title);
        }

        [Fact]
        public void TheSharedDefaultThumbnailIsKeptOnMoveAndDelete()
        {
            VirLabAccessProxy proxy = new VirLabAccessProxy(Path.Combine(dir, "lab"));
            // defaultThumbnail.jpg sits in the lab root, and the resource below is added with no
            // Thumbnail of its own.
            string defaultThumbnail = Path.Combine(dir, "lab") + @"\defaultThumbnail.jpg";
            File.WriteAllBytes(defaultThumbnail, new byte[] { 1 });
            string id = proxy.Add(new Resource { Title = "Lens", Phase = "初中", Subject = "物理", Package = dir + @"\src\lesson", StartFile = dir + @"\src\lesson\index.html" });
            Resource res = proxy.QueryRes(Where("Id", id)).Single();
            res.Subject = "科学";

            Assert.Equal(1, proxy.Update(id, res));
            // After the move the record still points at the root default thumbnail rather than at
            // a per-subject copy.
            Assert.Equal(defaultThumbnail, proxy.QueryRes(Where("Id", id)).Single().Thumbnail);
            Assert.Equal(1, proxy.Delete(id));
            // Deleting the record must leave the shared file in place for other records.
            Assert.True(File.Exists(defaultThumbnail));
        }
    }
}
