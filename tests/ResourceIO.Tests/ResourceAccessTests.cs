using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Model;
using ResourceIO;
using Xunit;

namespace ResourceIO.Tests
{
    [Collection("store")]
    public class ResourceAccessTests
    {
        private readonly StoreFixture f;

        public ResourceAccessTests(StoreFixture fixture)
        {
            f = fixture;
        }

        [Fact]
        public void ImportsQueriesFetchesAndDeletesALocalResource()
        {
            string file = f.NewFile("lesson.txt", "hello");
            ResourceIndex index = StoreFixture.NewIndex("lesson.txt", "L1", "B1");
            index.Keywords = "math,read";
            // Keywords are set before the import so the keyword query below can find the resource.
            ResourceAccess.ImportResource(file, index, ResourceCategory.EBook, false, null);

            int total = -1;
            // total starts at -1 and the query fills it in. "math" is one of the two keywords, and
            // B1 limits the search to this test's book.
            var found = ResourceAccess.QueryResourceListByPage(ResourceCategory.EBook, new ResourceQueryParams { Keyword = "math", Book = "B1" }, ref total, 1, 10);
            Assert.Equal(index.ID, found.Single().ID);
            Assert.Equal(1, total);
            Assert.True(ResourceAccess.ResourceExist(ResourceCategory.EBook, index.ID));
            // The stored file is a copy inside the store, not the imported path.
            string stored = ResourceAccess.GetResourceFile(ResourceCategory.EBook, index.ID, "", null);
            Assert.NotEqual(file, stored);
            Assert.Equal("hello", File.ReadAllText(stored));
            // The checksum in ViewData must equal the lowercase hex MD5 of the source file.
            Assert.Equal(MD5(file), ResourceAccess.GetResourceIndex(ResourceCategory.EBook, index.ID).ViewData["checksum"]);

            ResourceAccess.DeleteResource(index.ID, ResourceCategory.EBook);
            // Deleting removes both the record and the stored copy.
            Assert.False(ResourceAccess.ResourceExist(ResourceCategory.EBook, index.ID));
            Assert.False(File.Exists(stored));
        }

        [Fact]
        public void AHelperWithoutAConnectionReadsTheResourceFoldersDatabase()
        {
            ResourceIndex index = StoreFixture.NewIndex("helper.txt", "H1", "B5");
            ResourceAccess.ImportResource(f.NewFile("helper.txt", "hi"), index, ResourceCategory.EBook, false, null);

            // No connection is passed, only the resources folder, yet the helper must find the
            // index imported through ResourceAccess.
            var helper = new LocalResourceHelper(null, Path.Combine(f.Root, "resources"));
            Assert.Equal("helper.txt", helper.GetEBookTreeResourceProxy().GetResourceIndex(index.ID).Title);
        }

        [Fact]
        public void QueryMatchesKeywordsExactly()
        {
            // The two titles differ only by "_" against "x", and each gets the keyword "k" plus
            // its title.
            foreach (string title in new[] { "a_b.txt", "axb.txt" })
            {
                ResourceIndex index = StoreFixture.NewIndex(title, title, "B3");
                index.Keywords = "k" + title;
                ResourceAccess.ImportResource(f.NewFile(title, title), index, ResourceCategory.EBook, false, null);
            }
            // Only the exact keyword kaxb.txt matches; the shorter kaxb finds nothing, so keywords
            // are not matched by prefix.
            Assert.Equal(new[] { "axb.txt" }, ResourceAccess.QueryResourceList(ResourceCategory.EBook, book: "B3", keyword: "kaxb.txt").Select(r => r.Title));
            Assert.Empty(ResourceAccess.QueryResourceList(ResourceCategory.EBook, book: "B3", keyword: "kaxb"));
        }

        [Fact]
        public void ATitleSearchTakesAnUnderscoreLiterally()
        {
            foreach (string title in new[] { "c_d.txt", "cxd.txt" })
            {
                ResourceIndex index = StoreFixture.NewIndex(title, title, "B4");
                index.Keywords = "k";
                ResourceAccess.ImportResource(f.NewFile(title, title), index, ResourceCategory.EBook, false, null);
            }
            // In SQL LIKE an underscore matches any one character, yet here c_d must find only
            // c_d.txt, not cxd.txt.
            Assert.Equal(new[] { "c_d.txt" }, ResourceAccess.QueryResourceList(ResourceCategory.EBook, book: "B4", title: "c_d", matchKeyword: false).Select(r => r.Title));
        }

        [Fact]
        public void MergingTheCatalogueTakesANewVersionOfABook()
        {
            // Both lists hold code M1; the merge keeps one entry, the one with version 2.
            var merged = new BookLibraryInfoMerger().MergeBooks(
                new System.Collections.Generic.List<BookIndex> { new BookIndex { Code = "M1", Version = 1, Title = "old" } },
                new System.Collections.Generic.List<BookIndex> { new BookIndex { Code = "M1", Version = 2, Title = "new" } });
            Assert.Equal(new[] { "2 new" }, merged.Select(b => b.Version + " " + b.Title));
        }

        [Fact]
        public void PacksAPackageMountsItAndImportsItWithItsCards()
        {
            // The card's content sits in a folder named after its code, C1, holding C1.xaml.
            string dir = f.NewDir();
            Directory.CreateDirectory(Path.Combine(dir, "C1"));
            File.WriteAllText(Path.Combine(dir, "C1", "C1.xaml"), "<Canvas/>");
            var package = new ResourcePackage { IndexInfo = StoreFixture.NewIndex("pack", "P1", "B2") };
            package.IndexInfo.ResourceType = ResourceType.Package;
            package.Resources.Add(new ResourceObject { IndexInfo = StoreFixture.NewIndex("card", "C1", "B2") });

            // The package file is named by the package ID with a .card extension.
            string cardFile = ResourceAccess.MakeResourcePackageFile("", package, dir, null);
            Assert.Equal(package.IndexInfo.ID + ".card", Path.GetFileName(cardFile));
            // Mounting exposes the packed folder on disk, and UnmountFile removes it again.
            string mounted = ResourceAccess.MountResourcePackageFile(cardFile);
            Assert.True(File.Exists(Path.Combine(mounted, "C1", "C1.xaml")));
            // The package's own descriptor records its cards as packed, with the package as their PackageCode.
            Assert.Equal(package.IndexInfo.ID, Utils.SerializeUtil.DeserializeFromXml<ResourcePackage>(Path.Combine(mounted, "index.xmlx")).Resources.Single().IndexInfo.PackageCode);
            ResourceAccess.UnmountFile(cardFile);
            Assert.False(Directory.Exists(mounted));

            // The import adds the package and its card to the EBook store, so the card can then be
            // found through its package ID.
            ResourceAccess.ImportResourcePackage(cardFile, null, ResourceCategory.EBook, true, true, null);
            ResourceIndex card = ResourceAccess.QueryResourceByPackage(ResourceCategory.EBook, package.IndexInfo.ID).Single();
            Assert.Equal("C1", card.Code);
            ResourcePackage read = ResourceAccess.GetResourcePackage(ResourceAccess.GetResourceIndex(ResourceCategory.EBook, package.IndexInfo.ID), null);
            Assert.Equal("card", read.Resources.Single().IndexInfo.Title);
            ResourceObject obj = ResourceAccess.GetResourceObject(card, null);
            // The card's Xaml path must lead to a readable file with the packed content.
            Assert.Equal("<Canvas/>", File.ReadAllText(obj.Xaml));
        }

        [Fact]
        public void PackageIndexPrefersXmlxAndDropsCardsWithoutFolder()
        {
            string dir = f.NewDir();
            var package = new ResourcePackage { IndexInfo = StoreFixture.NewIndex("new", "P2", "B2") };
            package.Resources.Add(new ResourceObject { IndexInfo = StoreFixture.NewIndex("gone", "C9", "B2") });
            // Both descriptors are written in UTF-16: index.xmlx with the title "new", and
            // index.xml with "old".
            File.WriteAllText(Path.Combine(dir, "index.xmlx"), Utils.SerializeUtil.SerializeToXML(package), System.Text.Encoding.Unicode);
            package.IndexInfo.Title = "old";
            File.WriteAllText(Path.Combine(dir, "index.xml"), Utils.SerializeUtil.SerializeToXML(package), System.Text.Encoding.Unicode);

            // The reader must prefer index.xmlx. Card C9 is dropped because dir has no C9 folder.
            ResourcePackage read = ResourceAccess.GetResourcePackageFromPath(dir);
            Assert.Equal("new", read.IndexInfo.Title);
            Assert.Empty(read.Resources);
        }

        [Fact]
        public void AResourcePathLiesUnderTheStoreOfItsCategory()
        {
            ResourceIndex index = StoreFixture.NewIndex("path.txt", "R5", "B5");
            string ebook = ResourceAccess.ResourceConfig.GetResourceLocation(ResourceCategory.EBook);
            // A resource path starts with its category's location followed by the book code.
            Assert.StartsWith(Path.Combine(ebook, "B5"), ResourcePath.GetResourcePath(index, ResourceCategory.EBook));
        }

        [Fact]
        public void ConfigMapsEachCategoryToItsProxy()
        {
            Assert.IsType<LocalResourceProxy>(ResourceAccess.GetResourceProxy(ResourceCategory.EBook));
            Assert.IsType<RemotalResourceProxy>(ResourceAccess.GetResourceProxy(ResourceCategory.Remote));
            Assert.IsType<RemotalResourceProxy>(ResourceAccess.GetResourceProxy(ResourceCategory.Regional));
            Assert.IsType<NetDriveResourceProxy>(ResourceAccess.GetResourceProxy(ResourceCategory.NetDrive));
            Assert.IsType<NetDriveResourceProxy>(ResourceAccess.GetResourceProxy(ResourceCategory.Package));
            // The Card category has no proxy, so null comes back.
            Assert.Null(ResourceAccess.GetResourceProxy(ResourceCategory.Card));
        }

        [Fact]
        public void AMissingConfigGivesLocalStoresOnANewDatabase()
        {
            string dir = f.NewDir();
            // The config file does not exist in the fresh folder. Loading it still gives local
            // stores and creates resources/localresources.dat, which holds no resources yet.
            ResourceConfig config = ResourceConfig.GetResourceConfig(Path.Combine(dir, "Config", "ResourceConfig.xml"));
            Assert.False(((LocalResourceProxy)config.GetResourceProxy("ebook")).ResourceExist());
            Assert.True(File.Exists(Path.Combine(dir, "resources", "localresources.dat")));
        }

        [Fact]
        public void ReadsEBookDescriptionPlainAndFromAMountedBook()
        {
            string ebooks = ((LocalResourceProxy)ResourceAccess.GetResourceProxy(ResourceCategory.EBook)).ResourceLocation;
            // EB1 is a plain folder holding EB1.xml.
            var book = new Book { IndexInfo = { Code = "EB1", Title = "Plain" } };
            Directory.CreateDirectory(Path.Combine(ebooks, "EB1"));
            File.WriteAllText(Path.Combine(ebooks, "EB1", "EB1.xml"), Utils.SerializeUtil.SerializeToXML(book));
            string packed = f.NewDir();
            book.IndexInfo.Code = "EB2";
            book.IndexInfo.Title = "Packed";
            File.WriteAllText(Path.Combine(packed, "EB2.xml"), Utils.SerializeUtil.SerializeToXML(book));
            Directory.CreateDirectory(Path.Combine(ebooks, "EB2"));
            // EB2 exists only as an EB2.book file packed from another folder, so reading it needs
            // a mount.
            new DokanLib.DokanFile(Path.Combine(ebooks, "EB2", "EB2.book"), packed, true).Save();

            Assert.Equal("Plain", ResourceAccess.GetEBookInfo("EB1").IndexInfo.Title);
            Book mounted = ResourceAccess.GetEBookInfo("EB2");
            Assert.Equal("Packed", mounted.IndexInfo.Title);
            // The mounted book's FilePath is the mount point, not its store folder, and
            // UnmountBook deletes that folder.
            Assert.NotEqual(Path.Combine(ebooks, "EB2"), mounted.FilePath);
            ResourceAccess.UnmountBook("EB2");
            Assert.False(Directory.Exists(mounted.FilePath));
        }

        [Fact]
        public void ListsAUDiskFolderDirectoriesFirstThenAcceptedFiles()
        {
            string dir = f.NewDir();
            File.WriteAllText(Path.Combine(dir, "a.pdf"), "");
            File.WriteAllText(Path.Combine(dir, "b.txt"), "");
            Directory.CreateDirectory(Path.Combine(dir, "z"));
            // Directories come first, then only files whose extension fits the regex, so b.txt is
            // left out.
            var items = LocalDriveResourceProxy.GetFileSystemInfos(new DirectoryInfo(dir), false, new Regex(@"^\.pdf$"));
            Assert.Equal(new[] { "z", "a.pdf" }, items.Select(i => i.Name));
        }

        [Fact]
        public void SavesReadsAndSyncsTheBookCatalogue()
        {
            // Book BK holds exactly one resource, so the saved catalogue must count 1 for the book
            // and for its grade.
            ResourceIndex index = StoreFixture.NewIndex("count.txt", "K1", "BK");
            ResourceAccess.ImportResource(f.NewFile("count.txt", "1"), index, ResourceCategory.EBook, false, null);
            // The catalogue nests grade g, subject s, volume v and publisher p above book BK.
            var library = new BookLibraryInfo();
            library.Books.Add(new BookIndex { Code = "BK" });
            var publisher = new BookDirectoryPublisher { ID = "p" };
            publisher.Books.Add("BK");
            var volumn = new BookDirectoryVolumn { ID = "v" };
            volumn.Publishers.Add(publisher);
            var subject = new BookDirectorySubject { ID = "s" };
            subject.Volumns.Add(volumn);
            var grade = new BookDirectoryGrade { ID = "g" };
            grade.Subjects.Add(subject);
            library.BookDirectory.Add(grade);
            ResourceAccess.SaveBookLibraryInfo(library);
            ResourceAccess.SaveBookInfo(new Book { IndexInfo = { Code = "BK" }, Units = { new Unit() } });

            BookLibraryInfo read = ResourceAccess.GetBookLibraryInfo(ResourceCategory.EBook);
            Assert.Equal(1, read.Books.Single().ResourceCount);
            Assert.Equal(1, read.BookDirectory.Single().ResCount);
            Assert.Single(ResourceAccess.GetBookInfo(ResourceCategory.EBook, "BK").Units);

            File.WriteAllText(Path.Combine(f.Root, "gateway", "tree.json"), "{\"nodes\":[{\"categoryvalue\":{\"code\":\"g1\",\"name\":\"G1\"},\"nodes\":[{\"categoryvalue\":{\"code\":\"s1\",\"name\":\"S1\"},\"nodes\":[{\"categoryvalue\":{\"code\":\"v1\",\"name\":\"V1\"},\"nodes\":[{\"categoryvalue\":{\"code\":\"p1\",\"name\":\"P1\"},\"nodes\":[{\"categoryvalue\":{\"code\":\"SY\",\"name\":\"Sync\"}}]}]}]}]}]}");
            Directory.CreateDirectory(Path.Combine(f.Root, "gateway", "res", "sy1"));
            File.WriteAllText(Path.Combine(f.Root, "gateway", "res", "sy1", "meta.json"), "{\"general\":{\"id\":\"sy1\",\"title\":\"Sync\"},\"properties\":{\"type\":[\"1402\"],\"book\":[\"SY\"],\"grade\":[\"g1\"],\"subject\":[\"s1\"],\"volumn\":[\"v1\"],\"publisher\":[\"p1\"]}}");
            // After the sync, both the local catalogue and the NetDrive one show book SY under
            // grade g1.
            ResourceAccess.SyncBookLibraryInfo(true);
            BookLibraryInfo synced = ResourceAccess.GetLocalBookLibraryInfo();
            Assert.Equal("g1", synced.BookDirectory.Single().ID);
            Assert.Equal("G1", synced.Grades.Single().Name);
            Assert.Equal("SY", synced.Books.Single().Code);
            Assert.Equal("SY", ResourceAccess.GetBookLibraryInfo(ResourceCategory.NetDrive).Books.Single().Code);
        }

        [Fact]
        public void UploadsSearchesAndDownloadsThroughTheGateway()
        {
            string file = f.NewFile("remote.txt", "from server");
            ResourceIndex index = StoreFixture.NewIndex("remote.txt", "R1", "BR");
            // The upload is made with the Undefined category, yet it must count as uploaded under
            // Remote.
            ResourceAccess.UploadResource(file, index, ResourceCategory.Undefined, true, null);
            Assert.True(ResourceAccess.IsResourceUploaded(index.ID, ResourceCategory.Remote));
            ResourceAccess.DeleteRemotalCache(index.ID, ResourceCategory.Remote);

            int total = 0;
            var found = ResourceAccess.QueryResourceListByPage(ResourceCategory.Remote, new ResourceQueryParams { Title = "remote" }, ref total, 1, 20);
            Assert.Equal(index.ID, found.Single().ID);
            Assert.False(ResourceAccess.IsResourceDownloaded(index.ID, ResourceCategory.Remote));
            int status = -1;
            // The callback keeps the last status it saw; 2 is expected once the download has
            // finished.
            string local = ResourceAccess.GetResourceFile(ResourceCategory.Remote, index.ID, "", (id, action, progress, s, data) => status = s);
            Assert.Equal("from server", File.ReadAllText(local));
            Assert.Equal(2, status);
            Assert.True(ResourceAccess.IsResourceDownloaded(index.ID, ResourceCategory.Remote));
            // A thumbnail placed straight in the gateway's resource folder is what
            // GetRemotalThumbnailAddress must return.
            File.WriteAllText(Path.Combine(f.Root, "gateway", "res", index.ID, "thumbnail.jpg"), "thumb");
            Assert.Equal("thumb", File.ReadAllText(ResourceAccess.GetRemotalThumbnailAddress(index.ID, ResourceCategory.Remote)));
        }

        [Fact]
        public void ListsTheCloudStoresDownloadsOfOneType()
        {
            // The cache uses the remote store's temp folder and database, so entries saved through
            // it are what GetDownloadedResource lists.
            var cache = new RemoteResourceCache(ResourceCategory.Remote, ResourceAccess.ResourceConfig.TempFolder, ResourceAccess.ResourceConfig.ResourceIoList["remote"].DbFile);
            var ids = new[] { ResourceType.Video, ResourceType.Image }.Select(type =>
            {
                ResourceIndex index = StoreFixture.NewIndex(type + ".bin", type.ToString(), "BT");
                index.ResourceType = type;
                cache.SaveResource(f.NewFile(index.Title, "x"), index);
                return index.ID;
            }).ToList();
            int total = 0;
            var query = new ResourceQueryParams { ResourceType = new System.Collections.Generic.List<ResourceType> { ResourceType.Video } };
            // Only the Video entry fits the type filter; page -1 and size 15 are passed as they
            // are.
            Assert.Equal(ids[0], ResourceAccess.GetDownloadedResource(ResourceCategory.Remote, query, ref total, -1, 15).Single().ID);
        }

        [Fact]
        public void CancelsADownloadInProgress()
        {
            ResourceIndex index = StoreFixture.NewIndex("big.bin", "G1", "BG");
            // 100000 bytes at 10000 bytes a second take about 10 s, long enough to cancel midway.
            ResourceAccess.UploadResource(f.NewFile("big.bin", new string('x', 100000)), index, ResourceCategory.Remote, true, null);
            ResourceAccess.DeleteRemotalCache(index.ID, ResourceCategory.Remote);
            f.Gateway.BytesPerSecond = 10000;
            int last = -1;
            try
            {
                string local = null;
                // The callback cancels on every report and keeps the last status it saw.
                var download = System.Threading.Tasks.Task.Run(() => local = ResourceAccess.GetResourceFile(ResourceCategory.Remote, index.ID, "",
                    (id, action, progress, status, data) => { last = status; ResourceAccess.CancelDownloadFile(index.ID, ResourceCategory.Remote); }));
                Assert.True(download.Wait(20000));
                // The canceled fetch must return "" within 20 s. The throttle is reset in finally,
                // so later tests run at full speed.
                Assert.Equal("", local);
            }
            finally
            {
                f.Gateway.BytesPerSecond = 0;
            }
            Assert.False(ResourceAccess.IsResourceDownloaded(index.ID, ResourceCategory.Remote));
            // The gateway's closing report may come after the call returns.
            for (int i = 0; i < 50 && last != 3; i++) System.Threading.Thread.Sleep(100);
            Assert.Equal(3, last);
        }

        [Fact]
        public void UploadsQueriesAndDownloadsThroughTheNetworkDisk()
        {
            string file = f.NewFile("disk.txt", "on the disk");
            ResourceIndex index = StoreFixture.NewIndex("disk.txt", "D1", "BD");
            index.Author = "teacher";
            ResourceAccess.UploadResource(file, index, ResourceCategory.NetDrive, true, null);
            Assert.True(ResourceAccess.IsResourceUploaded(index.ID, ResourceCategory.NetDrive));

            int total = 0;
            // The author set before the upload is what the User filter matches.
            var found = ResourceAccess.QueryResourceListByPage(ResourceCategory.NetDrive, new ResourceQueryParams { User = "teacher", Keyword = "disk.txt" }, ref total, 1, 20);
            Assert.Equal(index.ID, found.Single().ID);
            Assert.Equal(1, total);
            ResourceAccess.DeleteRemotalCache(index.ID, ResourceCategory.NetDrive);
            // The fetch takes user settings: the user name and the network disk's handler address.
            var user = new System.Collections.Hashtable { { "UserName", "teacher" }, { "ResourceServerLocation", f.NetDisk.Url + "httphandler.php" } };
            string local = ResourceAccess.GetResourceFile(ResourceCategory.NetDrive, index.ID, "", null, user);
            Assert.Equal("on the disk", File.ReadAllText(local));
            Assert.True(ResourceAccess.GetUploadSizeLimit(ResourceCategory.NetDrive) > 0);
            ResourceAccess.DeleteResource(index.ID, ResourceCategory.NetDrive);
            // After the delete, the teacher's query returns nothing.
            Assert.Empty(ResourceAccess.QueryResourceListByPage(ResourceCategory.NetDrive, new ResourceQueryParams { User = "teacher" }, ref total, 1, 20));
        }

        private static string MD5(string file)
        {
            // Hashes the whole file and prints it as lowercase hex, the format of the stored
            // checksum.
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return string.Concat(md5.ComputeHash(File.ReadAllBytes(file)).Select(b => b.ToString("x2")));
        }
    }
}
