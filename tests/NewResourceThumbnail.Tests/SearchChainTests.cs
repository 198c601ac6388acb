/*
 * Tests of the resource-search step chain and of folder-history navigation. A search step passes
 * SearchParamsData and a shared SearchResultData along the chain. Each step sets nextStep,
 * NoResources and RemainRes, and reports the items it shows through RefreshItemsHandler. The
 * history tests push directory items and then check the current, previous and next entries and the
 * displayed path.
 */
using System.Collections.Generic;
using System.IO;
using Model;
using NewResourceThumbnail;
using NewResourceThumbnail.ViewModel;
using Xunit;

namespace NewResourceThumbnail.Tests
{
    public class SearchChainTests
    {
        /// <summary>
        /// Links a start step to an end step. Both record the item count of each refresh in shown,
        /// so one list captures every display across the chain.
        /// </summary>
        private static SearchElementViewBase Chain(List<int> shown)
        {
            var start = new SearchStartView();
            var end = new SearchEndView();
            start.SetNextStep(end);
            start.RefreshItemsHandler = end.RefreshItemsHandler = items => shown.Add(items.Count);
            return start;
        }

        [Fact]
        public void A_search_that_finds_nothing_ends_at_the_end_step_marked_empty()
        {
            var shown = new List<int>();
            var data = new SearchResultData();
            // Puts the result data into its starting state before the search.
            data.ClearState();

            Chain(shown).Search(new SearchParamsData(), data);

            Assert.Equal(Steps.SearchEndView, data.nextStep);
            Assert.True(data.NoResources);
            // The end step still refreshes once, with zero items.
            Assert.Equal(new[] { 0 }, shown);
        }

        [Fact]
        public void Results_left_over_are_shown_one_batch_per_search_more()
        {
            var shown = new List<int>();
            var data = new SearchResultData();
            data.ClearState();
            string file = Path.GetTempFileName();
            for (int i = 0; i < SearchHelper.LimitMaxCountEachSearch + 5; i++)
                data.RemainRes.Add(new ResourceItem(new FileInfo(file)));
            var start = Chain(shown);

            // The first search shows LimitMaxCountEachSearch items and leaves the extra 5 in
            // RemainRes.
            start.Search(new SearchParamsData(), data);
            Assert.Equal(5, data.RemainRes.Count);
            Assert.False(data.NoResources);

            // The follow-up search calls the next step directly, the end step, which shows the 5
            // remaining items.
            data.HasNewDisplayedResCount = 0;
            start.nextStepView.Search(new SearchParamsData(), data);
            Assert.Equal(new[] { SearchHelper.LimitMaxCountEachSearch, 5 }, shown);
            Assert.Empty(data.RemainRes);
            File.Delete(file);
        }

        [Fact]
        public void A_search_resumed_in_the_other_bound_goes_on_to_the_end()
        {
            // The search below reads the store configuration that StoreFixture writes; disposing
            // it stops the servers and removes the folder.
            using (new ResourceIO.Tests.StoreFixture())
            {
                var steps = new SearchStep_WithBook();
                steps.RefreshResourceItemsHandler = items => { };
                var search = new SearchParamsData();
                search.ClearState();
                search.SearchingBound = ResourceBound.Other;
                var data = new SearchResultData();
                data.ClearState();
                // Resumes the chain at the other-view step, with the bound set to Other.
                data.nextStep = Steps.SearchOtherView;

                steps.SearchSteps(search, data);

                Assert.Equal(Steps.SearchEndView, data.nextStep);
            }
        }

        [Fact]
        public void Letters_of_a_keyword_are_not_taken_for_separators()
        {
            // With ConvertSeprator, the letters of "math unit" are left as they are.
            Assert.Equal("math unit", ParamConvert.KeywordConvert("math unit", ParamConvert.ConvertSeprator, true));
        }
    }

    public class HistoryDirManagerTests
    {
        /// <summary>
        /// Builds a history by pushing the given directories in order.
        /// </summary>
        private static HistoryDirManager Pushed(params HistoryDirItem[] dirs)
        {
            var history = new HistoryDirManager();
            foreach (var dir in dirs)
                history.PushDir(dir);
            return history;
        }

        /// <summary>
        /// A shared root entry with no payload, used as the first push in each test.
        /// </summary>
        private static readonly HistoryDirItem Root = new HistoryDirItem("Root", null, DirType.RootDir, 0);

        [Fact]
        public void Another_book_after_going_back_takes_the_current_place()
        {
            var history = Pushed(Root, new HistoryDirItem("Book A", new BookIndex(), DirType.BookDir, 0),
                new HistoryDirItem("Unit 1", new Unit(), DirType.UnitDir, 0));
            // Moves back from Unit 1 to Book A, so Unit 1 becomes the next entry.
            history.Previous();
            var bookB = new HistoryDirItem("Book B", new BookIndex(), DirType.BookDir, 0);

            // Pushing after going back replaces the current Book A and drops the forward Unit 1
            // entry.
            history.PushDir(bookB);

            Assert.Same(bookB, history.CurrentDir);
            Assert.Same(Root, history.PreviousDir);
            Assert.Null(history.NextDir);
            // The shown path joins the names from the root to the current entry with the platform
            // separator.
            Assert.Equal(Path.Combine("Root", "Book B"), history.CurrentShowDir);
        }

        [Fact]
        public void Popping_leaves_no_next_entry()
        {
            var book = new HistoryDirItem("Book A", new BookIndex(), DirType.BookDir, 0);
            var history = Pushed(Root, book, new HistoryDirItem("Unit 1", new Unit(), DirType.UnitDir, 0));

            // Removes Unit 1; Book A becomes current and no forward entry is left.
            history.PopDir();

            Assert.Same(book, history.CurrentDir);
            Assert.Null(history.NextDir);
        }

        [Fact]
        public void A_book_pushed_after_clearing_starts_a_new_history()
        {
            var history = Pushed(Root, new HistoryDirItem("Book A", new BookIndex(), DirType.BookDir, 0));
            history.ClearHistory();

            history.PushDir(new HistoryDirItem("Book B", new BookIndex(), DirType.BookDir, 0));

            // After ClearHistory the pushed book is the only entry, so it has no neighbours and
            // its name alone is the shown path.
            Assert.Null(history.PreviousDir);
            Assert.Null(history.NextDir);
            Assert.Equal("Book B", history.CurrentShowDir);
        }
    }
}
