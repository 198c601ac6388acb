/*
 * Abstract base for one step of a search. Subclasses implement SearchSteps to run a round with
 * untyped parameter and result objects, along with Dispose and ClearState. Items to display leave
 * the step through the RefreshResourceItemsHandler delegate: RefreshItems invokes it, and
 * RefreshSearchData feeds it the result's pending list. The key list and the element dictionary
 * are each created on first access and then kept.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Model;

namespace NewResourceThumbnail.ViewModel
{
    /// <summary>
    /// 搜索步骤基类
    /// </summary>
    public abstract class SearchStepsBase
    {
        private List<string> _searchElementKeys;
        private Dictionary<string, SearchElementViewBase> _searchElementList;

        //把搜索到的结果delegate出去，供搜索步骤调用
        public RefreshItemsEvent RefreshResourceItemsHandler;

        /// <summary>
        /// 根据搜索参数进行某轮搜索（做某个搜索步骤）
        /// </summary>
        /// <param name="paramData">搜索参数</param>
        /// <param name="resultData">搜索结果</param>
        public abstract void SearchSteps(object paramData, object resultData);

        /// <summary>
        /// 存储搜索结果用的值的名称
        /// </summary>
        protected List<string> SearchElementKeys
        {
            get
            {
                // Created on first access, so subclasses that never use the keys allocate nothing.
                if (_searchElementKeys == null)
                {
                    _searchElementKeys = new List<string>();
                }
                return _searchElementKeys;
            }
        }

        /// <summary>
        /// 存储搜索结果用的资源展示器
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

        protected virtual void RefreshItems(List<ResourceItem> currentDispItems)
        {
            // If no handler is attached, the items are dropped without notice.
            if (RefreshResourceItemsHandler != null)
            {
                RefreshResourceItemsHandler(currentDispItems);
            }
        }

        /// <summary>
        /// Only CurrentNeedDisplayRes is pushed; already displayed and remaining results are not
        /// sent.
        /// </summary>
        protected virtual void RefreshSearchData(SearchResultData data)
        {
            RefreshItems(data.CurrentNeedDisplayRes);
        }
        /// <summary>
        /// 资源析构
        /// </summary>
        public abstract void Dispose();

        /// <summary>
        /// 清空缓存
        /// </summary>
        public abstract void ClearState();
    }
}
