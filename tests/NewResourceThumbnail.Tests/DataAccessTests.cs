/*
 * Checks that DataAccess.GetBooks reads the library of the category asked for. Each library holds
 * one book with grade 01, subject 02 and volume 03. The test expects an empty subject or volume to
 * match that book.
 */
using Model;
using ResourceIO.Tests;
using Xunit;

namespace NewResourceThumbnail.Tests
{
    public class DataAccessTests
    {
        private static BookLibraryInfo Library(string title)
        {
            var library = new BookLibraryInfo();
            library.Books.Add(new BookIndex { Title = title, Grade = "01", Subject = "02", Volumn = "03" });
            return library;
        }

        [Fact]
        public void The_books_of_a_grade_come_from_the_library_of_the_store_asked()
        {
            using (new StoreFixture())
            {
                // DataAccess is a single shared instance, so the finally block clears all three
                // libraries for later tests.
                DataAccess data = DataAccess.Instance;
                try
                {
                    data.RemoteLibrary = Library("cloud book");
                    data.RegionalLibrary = Library("regional book");
                    data.ProvinceLibrary = Library("province book");

                    Assert.Equal("regional book", Assert.Single(data.GetBooks(ResourceCategory.Regional, "01", "", "")).Title);
                    Assert.Equal("province book", Assert.Single(data.GetBooks(ResourceCategory.Provinces, "01", "02", "")).Title);
                    Assert.Equal("cloud book", Assert.Single(data.GetBooks(ResourceCategory.Remote, "01", "", "03")).Title);
                }
                finally
                {
                    data.RemoteLibrary = data.RegionalLibrary = data.ProvinceLibrary = null;
                }
            }
        }
    }
}
