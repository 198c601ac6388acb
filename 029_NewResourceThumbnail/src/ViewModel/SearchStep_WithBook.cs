/*
 * Drives the book-based search. It builds one view object per search source by reflection, links
 * them into a chain, and on each SearchSteps call starts from the step recorded in the result
 * data. The main chain runs through start, base, U-disk, demo, downloaded net drive and net drive.
 * It then continues into the bound views Unit, Book, Subject and Other before ending at
 * SearchEndView, and some filters shorten it. Each view reports found items through this object's
 * RefreshItems. The constructor order matters, because the dictionaries must be filled before
 * events and links are set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using Model;

namespace NewResourceThumbnail.ViewModel
{
    public class SearchStep_WithBook : SearchStepsBase
    {
        #region 构造函数...
        public SearchStep_WithBook()
        {
            InitSearchElements();
            InitEvent();
            InitNextSteps();
        }
        #endregion

        #region 属性...
        /// <summary>
        /// Both bound collections are created on first access and are keyed by the ResourceBound
        /// names added in InitSearchElmentKeys.
        /// </summary>
        protected List<string> SearchElementBoundKeys
        {
            get
            {
                if (_searchElementBoundKeys == null)
                {
                    _searchElementBoundKeys = new List<string>();
                }
                return _searchElementBoundKeys;
            }
        }
        protected Dictionary<string, SearchBoundView> SearchElementBoundList
        {
            get
            {
                if (_searchElementBoundList == null)
                {
                    _searchElementBoundList = new Dictionary<string, SearchBoundView>();
                }
                return _searchElementBoundList;
            }
        }
        #endregion

        #region 公开成员...
        /// <summary>
        /// Clears state first, then disposes each view and detaches RefreshItems. Removing a new
        /// delegate works because delegates for the same target and method compare equal.
        /// </summary>
        public override void Dispose()
        {
            ClearState();
            foreach (var item in SearchElementList)
            {
                SearchElementViewBase elem = item.Value;
                if (elem != null)
                {
                    elem.Dispose();
                    elem.RefreshItemsHandler -= new RefreshItemsEvent(RefreshItems);
                    elem = null;
                }
            }
            SearchElementList.Clear();
            SearchElementKeys.Clear();

            foreach (var item in SearchElementBoundList)
            {
                SearchBoundView elem = item.Value;
                if (elem != null)
                {
                    elem.Dispose();
                    elem.RefreshItemsHandler -= new RefreshItemsEvent(RefreshItems);
                    elem = null;
                }
            }
            SearchElementBoundList.Clear();
            SearchElementBoundKeys.Clear();
        }

        /// <summary>
        /// Forwards ClearState to every main and bound view, which for SearchBaseView and
        /// SearchUDiskView drops their cached pages.
        /// </summary>
        public override void ClearState()
        {
            foreach (var item in SearchElementList)
            {
                SearchElementViewBase elem = item.Value;
                if (elem != null)
                {
                    elem.ClearState();
                }
            }

            foreach (var item in SearchElementBoundList)
            {
                SearchBoundView elem = item.Value;
                if (elem != null)
                {
                    elem.ClearState();
                }
            }
        }

        /// <summary>
        /// paramData must be a SearchParamsData and resultData a SearchResultData. Each call resets
        /// the display counter, rebuilds the chain for the filter and resumes at data.nextStep, so
        /// repeated calls with the same result data continue where the last one stopped.
        /// </summary>
        public override void SearchSteps(object paramData, object resultData)
        {
            SearchParamsData paras = paramData as SearchParamsData;
            SearchResultData data = resultData as SearchResultData;
            data.HasNewDisplayedResCount = 0;
            ReSetNextStepsByFilter(paras.Filter);

            LogSearchOrder(); //记录搜索顺序

            SearchElementViewBase searchElement = ConvertStep2SearchElementView(paras.SearchingBound, data.nextStep);
            searchElement.Search(paras, resultData);
        }


        private void LogSearchOrder()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Walks the chain from the view after SearchStartView through nextStepView until
                // it reaches null; any error, such as a missing key, is swallowed.
                SearchElementViewBase firstElement = SearchElementList["SearchStartView"].nextStepView;
                while (firstElement != null)
                {
                    sb.Append(firstElement.step.ToString() + "  ====>  ");
                    firstElement = firstElement.nextStepView;
                }
                Logger.Log.Info(string.Format("开始进行选书搜索!!!!搜索顺序为::\r\n{0}", sb.ToString()));
            }
            catch (System.Exception) { }
        }
        #endregion

        #region 私有函数...
        private void InitSearchElmentKeys()
        {
            SearchElementKeys.Clear();
            SearchElementBoundKeys.Clear();
            //注意添加各个类名的时候的顺序（搜索顺序）
            SearchElementKeys.Add("SearchStartView");
            // InitNextSteps links each key in this list to the one after it.
            SearchElementKeys.Add("SearchBaseView");
            SearchElementKeys.Add("SearchUDiskView");
            SearchElementKeys.Add("SearchDemoView");
            SearchElementKeys.Add("SearchDownloadedNetDriveView");
            SearchElementKeys.Add("SearchNetDriveView");
            SearchElementKeys.Add("SearchEndView");

            // Bound keys must parse as ResourceBound names, since InitSearchElements converts them
            // with Enum.Parse.
            SearchElementBoundKeys.Add("Unit");
            SearchElementBoundKeys.Add("Book");
            SearchElementBoundKeys.Add("Subject");
            SearchElementBoundKeys.Add("Other");
        }

        private void InitSearchElements()
        {
            InitSearchElmentKeys();

            string Namespace = "NewResourceThumbnail.ViewModel";
            // Views are found by name in the assembly loaded as NewResourceThumbnail. Each key
            // must therefore match a class in this namespace that has a public parameterless
            // constructor.
            Assembly Assem = System.Reflection.Assembly.Load("NewResourceThumbnail");

            SearchElementList.Clear();
            SearchElementBoundList.Clear();

            foreach (var item in SearchElementKeys)
            {
                try
                {
                    string ClassName = Namespace + "." + item;
                    SearchElementViewBase t = Assem.CreateInstance(ClassName) as SearchElementViewBase;
                    // A failed creation is logged and skipped, but InitNextSteps then throws
                    // KeyNotFoundException for the missing key.
                    if (t != null)
                    {
                        SearchElementList.Add(item, t);
                    }
                }
                catch (Exception)
                {
                    Logger.Log.Error(string.Format("InitSearchElements Error,Cannot Create Instance of {0}", item));
                }
            }

            foreach (var item in SearchElementBoundKeys)
            {
                try
                {
                    string ClassName = "SearchBoundView";
                    string ClassFullName = Namespace + "." + ClassName;
                    // Each key becomes the constructor argument; for example, "Unit" parses
                    // case-insensitively to ResourceBound.Unit.
                    object[] ClassArgs = { (ResourceBound)Enum.Parse(typeof(ResourceBound), item, true) };
                    SearchBoundView t = Assem.CreateInstance(ClassFullName, true, BindingFlags.Default, null, ClassArgs, null, null) as SearchBoundView;
                    if (t != null)
                    {
                        SearchElementBoundList.Add(item, t);
                    }
                }
                catch (Exception)
                {
                    Logger.Log.Error(string.Format("InitSearchElementBounds Error,Cannot Create Instance of {0}", item));
                }
            }
        }

        private void InitEvent()
        {
            foreach (var item in SearchElementList)
            {
                // Assignment replaces any earlier handler, so each view reports only to this
                // object.
                item.Value.RefreshItemsHandler = new RefreshItemsEvent(RefreshItems);
            }

            foreach (var item in SearchElementBoundList)
            {
                item.Value.RefreshItemsHandler = new RefreshItemsEvent(RefreshItems);
                item.Value.InitEvents(); //每一个都需要自己添加的Event
            }
        }

        /// <summary>
        /// Called by the constructor and again before every search, so links changed by a filter
        /// are reset. The two splices join the chains: SearchNetDriveView leads to Unit, and Other
        /// leads to SearchEndView.
        /// </summary>
        private void InitNextSteps()
        {
            string[] sKeys = SearchElementKeys.ToArray();
            for (int i = 0; i < sKeys.Length - 1; i++)
            {
                SearchElementList[sKeys[i]].SetNextStep(SearchElementList[sKeys[i + 1]]);
            }

            string[] bKeys = SearchElementBoundKeys.ToArray();
            for (int i = 0; i < bKeys.Length - 1; i++)
            {
                SearchElementBoundList[bKeys[i]].SetNextStep(SearchElementBoundList[bKeys[i + 1]]);
            }

            SearchElementList["SearchNetDriveView"].SetNextStep(SearchElementBoundList["Unit"]);
            SearchElementBoundList["Other"].SetNextStep(SearchElementList["SearchEndView"]);
            foreach (var item in SearchElementBoundList)
            {
                item.Value.InitNextSteps();
            }
        }

        /// <summary>
        /// A step that names a main view resolves to that view. Any other step resolves to the
        /// bound view for the requested bound, and a bound with no entry throws
        /// KeyNotFoundException.
        /// </summary>
        private SearchElementViewBase ConvertStep2SearchElementView(ResourceBound bound, Steps step)
        {
            if (SearchElementList.ContainsKey(step.ToString()))
            {
                return SearchElementList[step.ToString()];
            }
            else if (bound != ResourceBound.Other)
            {
                return SearchElementBoundList[bound.ToString()];
            }
            else
            {
                return SearchElementBoundList[bound.ToString()];
            }
        }

        /// <summary>
        /// Rebuilds the default chain first, then shortens it. The dictionary, poem and virtual
        /// experiment filters search only SearchBaseView between start and end, matching the
        /// sources SearchBaseView queries for them; other filters keep the full chain.
        /// </summary>
        private void ReSetNextStepsByFilter(ResourceItemFilter filter)
        {
            InitNextSteps();

            switch (filter)
            {
                case ResourceItemFilter.Courseware:
                case ResourceItemFilter.CardPackage:
                case ResourceItemFilter.Material:
                    SearchElementList["SearchDemoView"].SetNextStep(SearchElementList["SearchDownloadedNetDriveView"]);
                    break;
                case ResourceItemFilter.Dictionary:
                case ResourceItemFilter.Poem:
                case ResourceItemFilter.VirExpriment:
                    SearchElementList["SearchStartView"].SetNextStep(SearchElementList["SearchBaseView"]);
                    SearchElementList["SearchBaseView"].SetNextStep(SearchElementList["SearchEndView"]);
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region 私有变量...
        private List<string> _searchElementBoundKeys;
        private Dictionary<string, SearchBoundView> _searchElementBoundList;
        #endregion
    }
}
