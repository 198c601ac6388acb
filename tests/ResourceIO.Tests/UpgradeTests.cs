/*
 * Checks that the upgrade proxy works on a resource database in the old layout. A package and a
 * card are saved through the current LocalResourceProxy. The ResourceFile and Checksum columns are
 * then dropped. The upgrade proxy on the same database updates the package, the card's checksum
 * and the card's keywords, and the current proxy must read the results back.
 */
using System.IO;
using System.Linq;
using Model;
using Xunit;

namespace ResourceIO.Tests
{
    [Collection("store")]
    public class UpgradeTests
    {
        private readonly StoreFixture f;

        public UpgradeTests(StoreFixture fixture)
        {
            f = fixture;
        }

        [Fact]
        public void UpgradesAnOldResourceDatabase()
        {
            string dir = f.NewDir();
            // The current and upgrade proxies below share this one database connection.
            Utils.IDBAccess db = LocalResourceDb.OpenDatabase(Path.Combine(dir, "old.dat"));
            var store = new LocalResourceProxy(ResourceCategory.EBook, dir, db);
            ResourceIndex package = StoreFixture.NewIndex("pack", "P", "B");
            package.ResourceType = ResourceType.Package;
            ResourceIndex card = StoreFixture.NewIndex("card", "C", "B");
            // Ties the card to the package by the package's ID.
            card.PackageCode = package.ID;
            foreach (ResourceIndex index in new[] { package, card })
            {
                store.SaveResourceKeywords(index);
                store.AddResourceIndexInfo(index);
            }
            // Dropping these two columns turns the table into the old layout the upgrade works on.
            db.ExecuteSql("ALTER TABLE Resources DROP COLUMN ResourceFile; ALTER TABLE Resources DROP COLUMN Checksum");

            var upgrade = new ResourcesUpgrade.LocalResourceProxy(ResourceCategory.EBook, dir, db);
            // Exactly one package must be listed, and it must be the one saved above.
            ResourceIndex oldPackage = upgrade.QueryPackageList(ResourceCategory.EBook).Single();
            Assert.Equal(package.ID, oldPackage.ID);
            // After this update the current store reports the package's usage as CardPackage.
            upgrade.UpdatePackResourceIndexInfo(oldPackage);
            ResourceIndex oldCard = upgrade.GetResourceIndex(card.ID);
            oldCard.ViewData["checksum"] = "c0ffee";
            upgrade.UpdateResourceIndexInfo(oldCard.ID, oldCard);
            oldCard.Title = "renamed";
            // Updating the keywords after renaming is what lets the "renamed" query below find the
            // card.
            upgrade.UpdateResourceKeyword(oldCard);

            Assert.Equal(ResourceUsage.CardPackage, store.GetResourceIndex(package.ID).Usage);
            ResourceIndex read = store.GetResourceIndex(card.ID);
            Assert.Equal("c0ffee", read.ViewData["checksum"]);
            int total = 0;
            Assert.Equal(card.ID, store.QueryResourceList(new ResourceQueryParams { Keyword = "renamed" }, ref total).Single().ID);
        }
    }
}
