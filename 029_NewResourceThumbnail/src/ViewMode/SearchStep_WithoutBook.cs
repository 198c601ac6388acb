/*
 * Runs a search without a selected book as a chain of search views, each handing on to the next.
 * At construction it picks which views take part, in a fixed order trimmed by resource
 * availability and configuration. It then creates them by reflection, hooks their RefreshItems
 * callback and links them in key order. Each SearchSteps call relinks the chain for the current
 * filter, logs the order and starts at the view named by the result's nextStep. ClearState resets
 * every view, and Dispose also unhooks and drops them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Windows;
using NewResourceThumbnail.ViewModel;
using CommonUtils;
using Model;
using WhiteboardModel;

namespace NewResourceThumbnail.ViewMode
{
    public class SearchStep_WithoutBook : SearchStepsBase
    {
        public SearchStep_WithoutBook()
        {
            InitSearchElements();
            InitEvent();
            InitNextSteps();
        }

        /// <summary>
        /// paramsData must be a SearchParamsData and searchResultData a SearchResultData. The chain
        /// is rebuilt before the first view runs, so the search follows the current filter.
        /// </summary>
        public override void SearchSteps(object paramsData, object searchResultData)
        {
            SearchParamsData paras = paramsData as SearchParamsData;
            SearchResultData resuleData = searchResultData as SearchResultData;

            resuleData.HasNewDisplayedResCount = 0;

            ReSetNextStepsByFilter(paras.Filter);
            LogSearchOrder();
            // The text of nextStep must equal a view's type name, the key in SearchElementList; a
            // step whose view was left out throws KeyNotFoundException.
            SearchElementViewBase beginview = ConvertStep2SearchElementView(resuleData.nextStep);
            beginview.Search(paras, searchResultData);
        }

        private void LogSearchOrder()
        {
            try
            {
                StringBuilder msgBuilder = new StringBuilder();
                // Walks the links from the start view until a view has no successor, so the start
                // view itself is not listed; any failure is swallowed, so logging cannot stop a
                // search.
                for (SearchElementViewBase node = SearchElementList[typeof(SearchStartView).Name].nextStepView; node != null; node = node.nextStepView)
                {
                    msgBuilder.Append(node.step.ToString() + "  ====>  ");
                }
                Logger.Log.Info(string.Format("开始进行未选书搜索!!!搜索顺序为::\r\n{0}", msgBuilder.ToString()));
            }
            catch (Exception) { }
        }

        /// <summary>
        /// State is cleared first, and then each view is disposed and loses this object's
        /// RefreshItems handler; with both collections emptied, a later SearchSteps finds no views.
        /// </summary>
        public override void Dispose()
        {
            ClearState();
            foreach (var searchElement in SearchElementList)
            {
                SearchElementViewBase searchview = searchElement.Value as SearchElementViewBase;
                if (searchview != null)
                {
                    searchview.Dispose();
                    searchview.RefreshItemsHandler -= this.RefreshItems;
                    searchview = null;
                }
            }
            SearchElementList.Clear();
            SearchElementKeys.Clear();
        }

        public override void ClearState()
        {
            foreach (var searchElement in SearchElementList)
            {
                SearchElementViewBase searchview = searchElement.Value as SearchElementViewBase;
                if (searchview != null)
                {
                    searchview.ClearState();
                }
            }
        }

        private SearchElementViewBase ConvertStep2SearchElementView(Steps step)
        {
            return SearchElementList[step.ToString()];
        }

        private void InitSearchElmentKeys()
        {
            SearchElementKeys.Clear();
            SearchElementKeys.Add(typeof(SearchStartView).Name);                //开始搜索
            SearchElementKeys.Add(typeof(SearchUDiskView).Name);                //到U盘搜索
            SearchElementKeys.Add(typeof(SearchDemoView).Name);                 //到演示资源搜索
            SearchElementKeys.Add(typeof(SearchDownloadedNetDriveView).Name);   //到已下载资源搜索
            SearchElementKeys.Add(typeof(SearchNetDriveView).Name);             //到网盘资源搜索
            SearchElementKeys.Add(typeof(SearchBaseView).Name);                 //安装包自带资源搜索
            SearchElementKeys.Add(typeof(SearchMilefenView).Name);
            SearchElementKeys.Add(typeof(SearchDownloadedSchoolView).Name);     //已下载的学校资源搜索
            SearchElementKeys.Add(typeof(SearchDownloadedRegionalView).Name);   //已下载的地区资源搜索
            SearchElementKeys.Add(typeof(SearchDownloadedProvinceView).Name);   //已下载的省市资源搜索
            SearchElementKeys.Add(typeof(SearchDownloadedRemoteView).Name);
            SearchElementKeys.Add(typeof(SearchSchoolView).Name);               //搜索征集的学校资源
            SearchElementKeys.Add(typeof(SearchRegionalView).Name);             //搜索征集的地区资源
            SearchElementKeys.Add(typeof(SearchProvinceView).Name);             //搜索征集的省市资源
            SearchElementKeys.Add(typeof(SearchRemoteView).Name);               //搜索征集的本地资源
            SearchElementKeys.Add(typeof(SearchEndView).Name);                  //搜索收尾

            // mileFen has no config flag; its view is kept only while such resources exist.
            if (!(DataAccess.Instance.ResourceExist(ResourceCategory.mileFen)))
            {
                SearchElementKeys.Remove(typeof(SearchMilefenView).Name);
            }

            // A category with no resources drops both its downloaded view and its collected view.
            // When the category exists, its flag, read with default false and parsed by
            // bool.Parse, controls only the collected view: with School present and IsSearchSchool
            // false, SearchDownloadedSchoolView stays and SearchSchoolView goes.
            if (!(DataAccess.Instance.ResourceExist(ResourceCategory.School)))
            {
                SearchElementKeys.Remove(typeof(SearchDownloadedSchoolView).Name);
                SearchElementKeys.Remove(typeof(SearchSchoolView).Name);
            }
            else
            {
                bool isSearchSchool = bool.Parse(GlobalVariables.Instance.ReadConfig("IsSearchSchool", false).ToString());
                if (!isSearchSchool)
                {
                    SearchElementKeys.Remove(typeof(SearchSchoolView).Name);
                }
            }

            if (!(DataAccess.Instance.ResourceExist(ResourceCategory.Regional)))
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

            if (!(DataAccess.Instance.ResourceExist(ResourceCategory.Provinces)))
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
        /// 初始化搜索类
        /// </summary>
        private void InitSearchElements()
        {
            // Keys are built first because instances are created for exactly the listed keys.
            InitSearchElmentKeys();
            string NameSpaceName = "NewResourceThumbnail.ViewModel";
            Assembly assembly = Assembly.Load("NewResourceThumbnail");
            SearchElementList.Clear();
            foreach (var searchEle in SearchElementKeys)
            {
                try
                {
                    string fullName = NameSpaceName + "." + searchEle;
                    // Assembly.CreateInstance returns null for an unknown type name, so such a key
                    // gets no instance and no log entry; a constructor that throws is logged and
                    // skipped.
                    SearchElementViewBase obj = assembly.CreateInstance(fullName) as SearchElementViewBase;
                    if (obj != null)
                        SearchElementList.Add(searchEle, obj);
                }
                catch (Exception)
                {
                    Logger.Log.Error(string.Format("InitSearchElements Error,Cannot Create Instance of {0}", searchEle));
                }
            }
        }

        /// <summary>
        /// 初始化各级搜索的事件函数
        /// </summary>
        private void InitEvent()
        {
            // Assigns rather than adds the handler, replacing whatever a view held; Dispose
            // removes it again.
            foreach (var subsearcher in SearchElementList)
            {
                subsearcher.Value.RefreshItemsHandler = this.RefreshItems;
            }
        }

        /// <summary>
        /// Links each key's view to the next key's view, and the last key, SearchEndView, gets no
        /// successor here. Every key needs an instance, or the dictionary lookup throws.
        /// </summary>
        private void InitNextSteps()
        {
            string[] keys = SearchElementKeys.ToArray();
            for (int i = 0; i < keys.Length - 1; i++)
            {
                var search = SearchElementList[keys[i]];
                search.SetNextStep(SearchElementList[keys[i + 1]]);
            }
        }

        private void ReSetNextStepsByFilter(ResourceItemFilter filter)
        {
            // Restores the full chain first so that links changed for an earlier filter do not
            // carry over.
            InitNextSteps();

            switch (filter)
            {
                case ResourceItemFilter.Courseware:
                case ResourceItemFilter.CardPackage:
                case ResourceItemFilter.Material:
                    SearchElementList[typeof(SearchDemoView).Name].SetNextStep(SearchElementList[typeof(SearchDownloadedNetDriveView).Name]);
                    break;

                case ResourceItemFilter.Dictionary:
                case ResourceItemFilter.Poem:
                case ResourceItemFilter.VirExpriment:                
                    // Only SearchBaseView runs between start and end; the other views keep their
                    // links but can no longer be reached from the start view.
                    SearchElementList[typeof(SearchStartView).Name].SetNextStep(SearchElementList[typeof(SearchBaseView).Name]);
                    SearchElementList[typeof(SearchBaseView).Name].SetNextStep(SearchElementList[typeof(SearchEndView).Name]);
                    break;

                // All and any unlisted filter keep the full chain from InitNextSteps.
                case ResourceItemFilter.All:
                default: //都搜索
                    break;
            }
        }
    }
}
