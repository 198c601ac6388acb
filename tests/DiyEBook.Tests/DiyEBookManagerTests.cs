/*
 * Tests DiyEBookManager's JSON catalog and resource folder under a fresh temp directory. Import of
 * a zip unpacks it into Res and lists the book, Import of a Book object only lists it, and Del
 * removes both the entry and its folder. A new manager is created for each check that reads the
 * saved catalog, because that manager must load the JSON file again.
 */
using System;
using System.IO;
using DiyEBook;
using ICSharpCode.SharpZipLib.Zip;
using Model;
using Xunit;

namespace DiyEBook.Tests
{
    public class DiyEBookManagerTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Res is created by the constructor. ebooks.json does not exist until a manager writes it.
        /// </summary>
        private string Res { get { return Path.Combine(dir, "res"); } }
        private string Db { get { return Path.Combine(dir, "ebooks.json"); } }

        public DiyEBookManagerTests()
        {
            Directory.CreateDirectory(Res);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Gives the book one unit so that the cleared Units after import shows up.
        /// </summary>
        private static Book NewBook(string code, string publisher)
        {
            Book book = new Book();
            book.IndexInfo.Code = code;
            book.IndexInfo.Publisher = publisher;
            book.Units.Add(new Unit());
            return book;
        }

        [Fact]
        public void ImportOfAZipUnpacksTheBookAndListsIt()
        {
            string src = Path.Combine(dir, "src", "G3A");
            Directory.CreateDirectory(src);
            File.WriteAllText(Path.Combine(src, "G3A.xml"), Utils.SerializeUtil.SerializeToXML(NewBook("G3A", "PEP")));
            string zip = Path.Combine(dir, "diy_G3A.zip");
            // Zips the src folder recursively, so the entry is "G3A/G3A.xml". The zip's name
            // "diy_G3A.zip" carries the code after the underscore.
            new FastZip().CreateZip(zip, Path.Combine(dir, "src"), true, null);

            new DiyEBookManager(Db, Res).Import(zip);

            // A new manager reads the JSON file: the book is there with its units cleared.
            DiyEBookManager manager = new DiyEBookManager(Db, Res);
            // The lookups by "g3a" and "pep" find the book saved as "G3A" and "PEP".
            Book book = manager.GetEBook("g3a");
            Assert.Empty(book.Units);
            // The catalog entry's thumbnail is expected at Res/G3A/G3A_Thumbnail.jpg, even though
            // no such file was written.
            Assert.Equal(Path.Combine(Res, "G3A", "G3A_Thumbnail.jpg"), book.IndexInfo.Thumbnail);
            Assert.Single(manager.GetEBooks("pep"));
            Assert.True(File.Exists(Path.Combine(Res, "G3A", "G3A.xml")));
        }

        [Fact]
        public void ImportOfABookAddsItAndDelRemovesItAndItsFolder()
        {
            // The folder is created first so that Del's removal of it can be observed.
            Directory.CreateDirectory(Path.Combine(Res, "B1"));
            DiyEBookManager manager = new DiyEBookManager(Db, Res);
            manager.Import(NewBook("B1", "PEP"));
            Assert.Single(new DiyEBookManager(Db, Res).GetAllEBooks());

            manager.Del("B1");

            Assert.False(Directory.Exists(Path.Combine(Res, "B1")));
            Assert.Empty(new DiyEBookManager(Db, Res).GetAllEBooks());
        }

        [Fact]
        public void AnUnreadableCatalogIsKeptOnDisk()
        {
            // A catalog cut off in the middle of its JSON.
            File.WriteAllText(Db, "[{\"IndexInfo\":");
            Assert.ThrowsAny<Exception>(() => new DiyEBookManager(Db, Res).GetAllEBooks());
            // The failed read must leave the file byte for byte as it was.
            Assert.Equal("[{\"IndexInfo\":", File.ReadAllText(Db));
        }

        [Fact]
        public void ImportRefusesEntriesOutsideTheResourceFolderAndExtractsNothing()
        {
            string zip = Path.Combine(dir, "diy_G3A.zip");
            using (ZipOutputStream zs = new ZipOutputStream(File.Create(zip)))
            {
                zs.PutNextEntry(new ZipEntry("G3A/G3A.xml"));
                // The second entry climbs out of the resource folder through "..".
                zs.PutNextEntry(new ZipEntry("../evil.txt"));
            }
            DiyEBookManager manager = new DiyEBookManager(Db, Res);

            Assert.Throws<InvalidOperationException>(() => manager.Import(zip));
            // Even the valid first entry is not extracted: the whole archive is checked before
            // anything is written.
            Assert.Empty(Directory.GetFileSystemEntries(Res));
            Assert.False(File.Exists(Path.Combine(dir, "evil.txt")));
            // The code part of the file name must be there and stay inside too.
            Assert.Throws<InvalidOperationException>(() => manager.Import(Path.Combine(dir, "G3A.zip")));
            // "G3A.zip" has no underscore to take a code from, and "x_...zip" gives the code "..",
            // which would point outside Res.
            Assert.Throws<InvalidOperationException>(() => manager.Import(Path.Combine(dir, "x_...zip")));
        }
    }
}
