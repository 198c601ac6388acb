/*
 * Holds the working state of a search that runs in stages. It keeps three result lists: results
 * already shown, results just found that may still need filtering before display, and the
 * remainder. It also records the next step, network availability for each resource category, a
 * count of newly displayed items and a no-resources flag. AllHasSearchedResult merges the three
 * lists, and ClearState resets everything for a new search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Model;
using VirLib;

namespace NewResourceThumbnail.ViewModel
{
    public class SearchResultData
    {
        /// <summary>
        /// 已经搜索到的资源,且已显示
        /// </summary>
        public List<ResourceItem> AllHasDisplayedRes = new List<ResourceItem>();
        /// <summary>
        /// 刚搜索到的结果, 某可能还需经过筛选才可显示到前台
        /// </summary>
        public List<ResourceItem> CurrentNeedDisplayRes = new List<ResourceItem>();
        /// <summary>
        /// 剩余的搜索结果
        /// </summary>
        public List<ResourceItem> RemainRes = new List<ResourceItem>();
        /// <summary>
        /// 下个搜索步骤
        /// </summary>
        public Steps nextStep;
        /// <summary>
        /// 各类资源网络的连通性
        /// </summary>
        private Dictionary<ResourceCategory, bool> isNetAvailables = new Dictionary<ResourceCategory, bool>();
        /// <summary>
        /// 此次搜索出并已显示到前台的资源的数量
        /// </summary>
        public int HasNewDisplayedResCount = 0;
        /// <summary>
        /// 没有资源
        /// </summary>
        public bool NoResources = false;

        /// <summary>
        /// Builds a new list on every read, in the order displayed, pending, remaining. For
        /// example, lists of 2, 3 and 1 items give 6 items in that order. An exception while
        /// merging yields an empty list instead.
        /// </summary>
        public List<ResourceItem> AllHasSearchedResult
        {
            get
            {
                try
                {
                    return AllHasDisplayedRes.Concat(CurrentNeedDisplayRes).Concat(RemainRes).ToList();
                }
                catch (Exception)
                {
                    return new List<ResourceItem>();
                }
            }
        }
        /// <summary>
        /// 资源网络的连通性
        /// </summary>
        public Dictionary<ResourceCategory, bool> IsNetAvailables
        {
            // Returns the same dictionary instance every time, so callers add and read
            // per-category entries on it directly, and ClearState empties it.
            get {return isNetAvailables;}
        }
        /// <summary>
        /// 清空数据状态
        /// </summary>
        public void ClearState()
        {
            AllHasDisplayedRes.Clear();
            CurrentNeedDisplayRes.Clear();
            RemainRes.Clear();
            AllHasSearchedResult.Clear();
            // Sets the next step back to SearchStartView, so a following search begins from that
            // step.
            nextStep = Steps.SearchStartView;
            NoResources = false;
            HasNewDisplayedResCount = 0;
            IsNetAvailables.Clear();
        }
        /// <summary>
        /// 清空并释放对象
        /// </summary>
        public void Dispose()
        {
            // Only resets state through ClearState; the lists and dictionary stay allocated and
            // can be reused.
            ClearState();
        }
    }
}
