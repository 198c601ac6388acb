/*
 * Drives one bounded resource search across a chain of search elements. The constructor builds an
 * ordered key list, filtered by which resource categories exist and by config flags, and creates
 * one element per key by reflection. InitNextSteps must then link each element to the next and the
 * last one to this view's own nextStepView, and InitEvents passes RefreshItemsHandler down; both
 * read those values at call time. Search writes the bound into the parameters and dispatches to
 * the element named by the result data's nextStep.
 */
using Model;
using System.Collections.Generic;
using System.Text;
using WhiteboardModel;
using System;
using System.Reflection;

namespace NewResourceThumbnail.ViewModel
{
    public class SearchBoundView : SearchElementViewBase
    {
        /// <summary>
        /// SearchBoundView对应的 ResourceBound
        /// </summary>
        public ResourceBound Bound { get; set; }
        /// <summary>
        /// SearchBoundView在Popup中对应的Postion
        /// </summary>
        public ResourcePosition Postion { get; set; }

        #region 全部查找的关键成员

        /// <summary>
        ///  (族)查找器列表,依次在(族)里面查找
        /// </summary>
        private List<string> _searchElementKeys;
        /// <summary>
        /// The order of this list is the search order that InitNextSteps links; it is created
        /// lazily, so it exists before InitSearchKeys runs.
        /// </summary>
        protected List<string> SearchElementKeys
        {
            get
            {
                if (_searchElementKeys == null)
                {
                    _searchElementKeys = new List<string>();
                }
                return _searchElementKeys;
            }
        }

        /// <summary>
        /// (族)查找器
        /// </summary>
        private Dictionary<string, SearchElementViewBase> _searchElementList;
        /// <summary>
        /// Maps each key, a type name, to its created element; a key whose creation failed has no
        /// entry.
        /// </summary>
        protected Dictionary<string, SearchElementViewBase> SearchElementList
        {
            get
            {
                if (_searchElementList == null)
                {
                    _searchElementList = new Dictionary<string, SearchElementViewBase>();
                }
                return _searchElementList;
            }
        }

        #endregion

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="bound"></param>
        public SearchBoundView(ResourceBound bound)
        {
            // Exceptions from bool.Parse in InitSearchKeys escape the constructor, while
            // per-element creation errors are only logged.
            this.InitSearchElems();
            this.Bound = bound;
        }

        /// <summary>
        /// 初始化(族)查找器的列表,即在哪个族上查找
        /// </summary>
        private void InitSearchKeys()
        {
            //初始化存储的所有查找器的key
            SearchElementKeys.Clear();

            // Default order is start first and remote last; the checks below only remove keys, so
            // the remaining keys keep this relative order.
            SearchElementKeys.Add(typeof(SearchStartView).Name);
            SearchElementKeys.Add(typeof(SearchMilefenView).Name);
            SearchElementKeys.Add(typeof(SearchDownloadedSchoolView).Name);
            SearchElementKeys.Add(typeof(SearchDownloadedRegionalView).Name);
            SearchElementKeys.Add(typeof(SearchDownloadedProvinceView).Name);
            SearchElementKeys.Add(typeof(SearchDownloadedRemoteView).Name);
            SearchElementKeys.Add(typeof(SearchSchoolView).Name);
            SearchElementKeys.Add(typeof(SearchRegionalView).Name);
            SearchElementKeys.Add(typeof(SearchProvinceView).Name);
            SearchElementKeys.Add(typeof(SearchRemoteView).Name);

            if (!DataAccess.Instance.ResourceExist(ResourceCategory.mileFen))
            {
                SearchElementKeys.Remove(typeof(SearchMilefenView).Name);
            }

            // A missing category drops both its downloaded and its network element; when the
            // category exists but its IsSearch flag is false, only the network element goes and
            // the downloaded one stays.
            if (!DataAccess.Instance.ResourceExist(ResourceCategory.School))
            {
                SearchElementKeys.Remove(typeof(SearchDownloadedSchoolView).Name);
                SearchElementKeys.Remove(typeof(SearchSchoolView).Name);
            }
            else
            {
                // The config value is turned into text and parsed; any text other than true or
                // false, ignoring case, makes bool.Parse throw.
                bool isOpen = bool.Parse(GlobalVariables.Instance.ReadConfig("IsSearchSchool", false).ToString());
                if (!isOpen)
                {
                    SearchElementKeys.Remove(typeof(SearchSchoolView).Name);
                }
            }

            if (!DataAccess.Instance.ResourceExist(ResourceCategory.Regional))
            {
                SearchElementKeys.Remove(typeof(SearchDownloadedRegionalView).Name);
                SearchElementKeys.Remove(typeof(SearchRegionalView).Name);
            }
            else
            {
                bool isSearchRegional = bool.Parse(GlobalVariables.Instance.ReadConfig("IsSearchRegional", false).ToString());
                if (!isSearchRegional)
                {
                    SearchElementKeys.Remove(typeof(SearchRegionalView).Name);
                }
            }

            // Example: with Regional data missing and Province present but IsSearchProvince false,
            // both Regional keys and SearchProvinceView are removed while
            // SearchDownloadedProvinceView stays.
            if (!DataAccess.Instance.ResourceExist(ResourceCategory.Provinces))
            {
                SearchElementKeys.Remove(typeof(SearchDownloadedProvinceView).Name);
                SearchElementKeys.Remove(typeof(SearchProvinceView).Name);
            }
            else
            {
                bool isSearchProvince = bool.Parse(GlobalVariables.Instance.ReadConfig("IsSearchProvince", false).ToString());
                if (!isSearchProvince)
                {
                    SearchElementKeys.Remove(typeof(SearchProvinceView).Name);
                }
            }
        }

        /// <summary>
        /// 初始化存储查找器的字典
        /// </summary>
        private void InitSearchElems()
        {
            this.InitSearchKeys();

            // Keys are type names, so each element is created as
            // NewResourceThumbnail.ViewModel.<key> from the NewResourceThumbnail assembly; a class
            // renamed or moved out of that namespace is no longer created.
            string nameSpaceHead = "NewResourceThumbnail.ViewModel";
            // 获取当前工程的引用
            Assembly assemblyLoad = Assembly.Load("NewResourceThumbnail");
            SearchElementList.Clear();

            foreach (string key in this.SearchElementKeys)
            {
                try
                {
                    //通过反射创建查找器
                    //<namespace>.CalsseName
                    string assemblyFullFileName = nameSpaceHead + "." + key;
                    // CreateInstance returns null when the type is not found, and the as-cast
                    // yields null for a type that is not a SearchElementViewBase; both are skipped
                    // without a log, while a throwing constructor is logged and the loop
                    // continues.
                    SearchElementViewBase oSearchElement = assemblyLoad.CreateInstance(assemblyFullFileName) as SearchElementViewBase;
                    if (oSearchElement != null)
                    {
                            // Keys stay in SearchElementKeys even when nothing is added here, and
                            // InitNextSteps and ConvertStep2SearchElementView index the dictionary
                            // by those keys.
                            SearchElementList.Add(key, oSearchElement);
                    }
                }
                catch (Exception)
                {
                    Logger.Log.Error(string.Format("InitSearchElements Error,Cannot Create Instance of {0}", key));
                }
            }
        }

        /// <summary>
        /// Steps==>SearchElement
        /// </summary>
        /// <returns></returns>
        private SearchElementViewBase ConvertStep2SearchElementView(Steps step)
        {
            // Every bound step starts at the SearchStartView element, SearchEndView resolves to
            // whatever follows the last family element, and any other step must match a key by its
            // enum name, e.g. Steps.SearchRegionalView finds the SearchRegionalView element.
            switch (step)
            {
                case Steps.SearchUnitView:
                case Steps.SearchBookView:
                case Steps.SearchSubjectView:
                case Steps.SearchOtherView:
                    return this.SearchElementList[typeof(SearchStartView).Name];
                case Steps.SearchEndView:
                    string searchElementViewKey = this.SearchElementKeys[this.SearchElementKeys.Count - 1];
                    return this.SearchElementList[searchElementViewKey].nextStepView;
                default:
                    return this.SearchElementList[step.ToString()];

            }
        }

        /// <summary>
        /// SearchBoundView对应的 Step
        /// </summary>
        public override Steps step
        {
            // Bounds other than Unit, Book, Subject and Other map to SearchEndView.
            get
            {
                switch (Bound)
                {
                    case ResourceBound.Unit:
                        return Steps.SearchUnitView;
                    case ResourceBound.Book:
                        return Steps.SearchBookView;
                    case ResourceBound.Subject:
                        return Steps.SearchSubjectView;
                    case ResourceBound.Other:
                        return Steps.SearchOtherView;
                    default:
                        return Steps.SearchEndView;
                }
            }
        }

        public override void Search(object parasData, object transData)
        {
            (parasData as SearchParamsData).SearchingBound = Bound;
            LogSearchOrder();
            // The starting element comes from transData.nextStep rather than from Bound, so a call
            // can begin anywhere in the chain.
            SearchElementViewBase firstSearchElementView = this.ConvertStep2SearchElementView((transData as SearchResultData).nextStep);
            firstSearchElementView.Search(parasData, transData);
            
        }
        #region log
        /// <summary>
        /// 记录查找顺序
        /// </summary>
        private void LogSearchOrder()
        {
            try
            {
                StringBuilder builder = new StringBuilder();
                // Walks from the element after SearchStartView until this view's nextStepView, so
                // with keys Start, DownloadedRemote and Remote the log lists DownloadedRemote then
                // Remote; any exception, such as a chain that ends in null, is swallowed.
                SearchElementViewBase currentView = this.SearchElementList[typeof(SearchStartView).Name].nextStepView;
                while (currentView != this.nextStepView)
                {
                    builder.Append(currentView.step.ToString() + "  ====>  ");
                    currentView = currentView.nextStepView;
                }
                Logger.Log.Info(string.Format("开始进行 Bound == {0} 的搜索 !!!!!!! 搜索顺序为::\r\n{1}", Bound, builder.ToString()));
            }
            catch (System.Exception)
            {
            }
        }
        #endregion

        /// <summary>
        /// 给每个(族)查找器设置下一个(族)查找器
        /// </summary>
        public void InitNextSteps()
        {

            // With keys [A, B, C] this links A to B, B to C, and C to this.nextStepView as it is
            // at call time.
            string[] indexs = this.SearchElementKeys.ToArray();
            for (int i = 0; i < indexs.Length - 1; i++)
            {
                this.SearchElementList[indexs[i]].SetNextStep(this.SearchElementList[indexs[i + 1]]);
            }
            this.SearchElementList[indexs[indexs.Length - 1]].SetNextStep(this.nextStepView);
        }

        public void InitEvents()
        {

            foreach (var each in SearchElementList)
            {
                // Assignment replaces any handler an element already had with this view's current
                // RefreshItemsHandler.
                each.Value.RefreshItemsHandler = RefreshItemsHandler;
            }
        }
        /// <summary>
        /// 清空每个查找Element的绑定状态，清空IsLoadExhausted,SearchIndex,并且变为初始态Start
        /// </summary>
        public override void ClearState()
        {
            base.ClearState();
            SearchElementViewBase item;
            foreach (KeyValuePair<string, SearchElementViewBase> element in SearchElementList)
            {
                item = element.Value;
                if (item != null)
                {
                    item.ClearState();
                }
            }
        }

		/// <summary>
		/// 对每个(族)查找器解除事件监听,并释放(族)搜索器资源
		/// </summary>
		public override void Dispose()
        {
			// Each element is unhooked from RefreshItemsHandler and disposed, then both
			// collections are emptied, so a later Search finds no elements.
			base.Dispose();
			foreach (KeyValuePair<string, SearchElementViewBase> element in SearchElementList)
			{
				SearchElementViewBase elementView = element.Value;
				if (elementView != null)
				{
					elementView.RefreshItemsHandler -= RefreshItemsHandler;
					elementView.Dispose();
					elementView = null;
				}
			}

			SearchElementList.Clear();
			SearchElementKeys.Clear();
		}
    }
}
