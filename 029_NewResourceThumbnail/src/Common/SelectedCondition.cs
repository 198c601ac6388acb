/*
 * Decides whether a resource item is shown: directories backed by a BookIndex or Unit, and
 * ResourceIndex items that DataAccess reports as operation passage links, are rejected, while null
 * and all other items pass.
 */
using System;
using Model;

namespace NewResourceThumbnail.Common
{
    public class SelectedCondition
    {

        public bool Match(ResourceItem resourceItem)
        {
            if (resourceItem != null)
            {
                //根据范围条件。此处没有解析TreeItem，用于图书馆客户端。不能直接使用临床
                if (resourceItem.Type == ResourceItemType.Directory && (resourceItem.SourceData is BookIndex || resourceItem.SourceData is Unit))
                {
                    return false;
                }
                if (resourceItem.SourceData is ResourceIndex && DataAccess.Instance.IsOperationPassageLink(resourceItem.SourceData as ResourceIndex))
                { //阅读篇章和知识点不在前台显示
                    return false;
                }
            }
            return true;
        }
    }
}
