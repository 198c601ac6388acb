/*
 * A view model for browsing school resources through a navigation history of directory entries:
 * root book list, then book, then unit resources, plus a downloaded-resources list and expanded
 * card packages. Each open, back or course change pushes or rebuilds history entries, refreshes
 * the path label, and calls ShowDirectory, which dispatches on the entry's DirType. Loading runs
 * on a ViewThread worker. Results and busy state are handed back to the UI through UIDispatcher.
 * Server queries are built from the current and previous history entries together with the
 * SortMode, SortDirection and Filter state. Only the unit level uses server-side paging, sorting
 * and filtering.
 */
using Logger;
using Model;
using NewResourceThumbnail.Common;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ResourceIO;
using ComponentBox;
using WhiteboardModel;

namespace NewResourceThumbnail.ViewModel
{
  internal sealed class RegionView : ResourceViewBase
  {
    /// <summary>
    /// The course catalog selection that the root listing and the prefilled book/unit history are
    /// built from. InitView and ChangeCourse replace it.
    /// </summary>
    CatalogInfo _catalogInfo;

    public RegionView() 
    {

      // These are only starting values. ShowDirectory, DisplayBookContent, DisplayUnitContent and
      // DisplayDownloadedResouces each set CanSort and CanFilter again for the level they show.
      CanFilterByPinYin = false;
      CanFilter = true;
      CanSort = true;

      ShowCureentPath = true;
      CanManageResource = true;

      InitView();
      Filter = ResourceItemFilter.All;
    }

    private bool _canFilter = true;
    /// <summary>
    /// Backed by a field so the change notification lets bound controls react when a directory
    /// level turns filtering on or off.
    /// </summary>
    public override bool CanFilter
    {
      get
      {
        return _canFilter;
      }
      set
      {
        _canFilter = value;
        NotifyPropertyChanged("CanFilter");
      }
    }
    private bool _canSort = true;
    /// <summary>
    /// Raises a change notification for the same reason as CanFilter; the book and root levels
    /// switch sorting off, and the unit and downloaded levels switch it on.
    /// </summary>
    public override bool CanSort
    {
      get
      {
        return _canSort;
      }
      set
      {
        _canSort = value;
        NotifyPropertyChanged("CanSort");
      }
    }

    /// <summary>
    /// History is prefilled before ShowDirectory runs. When the catalog names a book and a unit,
    /// the current entry is then a UnitDir and ShowDirectory goes straight to that unit's
    /// resources. Only exceptions thrown on the calling thread reach this handler; the worker
    /// threads handle their own.
    /// </summary>
    private void InitView()
    {
      _catalogInfo = CourseCatalogManager.CourseCatalog.CurrentCourseCatalogInfo;
      this.PushFullUnitDirToHistory(_catalogInfo);
      try
      {
        this.ShowDirectory(_catalogInfo);
      }
      catch (Exception ex)
      {
        this.IsBusy = false;
        Logger.Log.Error(string.Format("RemoteView InitView Error ex.Message[{0}],ex.StackTrace[{1}].", ex.Message, ex.StackTrace));
      }
    }

    /// <summary>
    /// Takes one of two paths: if the current history entry is already a complete unit, the unit
    /// page is shown; otherwise history is reset to a single root entry and the book list is loaded
    /// in the background.
    /// </summary>
    private void ShowDirectory(CatalogInfo catalogInfo)
    {
      this.ContentType = ViewContentType.AllResouces;
      // 若已为单元目录直接展示已有数据
      if (this.HistoryDirManager.CurrentDir != null && this.HistoryDirManager.CurrentDir.DirType == DirType.UnitDir
        && catalogInfo != null && catalogInfo.BookInfo != null && catalogInfo.Unit != null
        && catalogInfo.BookInfo.Code != string.Empty && catalogInfo.Unit.Code != string.Empty)
      {
        this.DisplayUnitResources(catalogInfo);
        return;
      }
      // The book list is a plain local list with no server paging, sorting or filtering.
      this.CanSort = false;
      this.CanFilter = false;
      this.RemotePager = false;

      // The root entry keeps the catalog as its RealDir and the current PageIndex, so going back
      // restores that page.
      this.HistoryDirManager.ClearHistory();
      HistoryDirItem dirItem = new HistoryDirItem(string.Empty, catalogInfo, DirType.RootDir, this.PageIndex);
      this.HistoryDirManager.PushDir(dirItem);
      this.OnSortDesRefreshed(new EventArgs());
      this.RefleshCurrentPath();
      this.IsBusy = true;
      // The finally block clears IsBusy on the UI thread whether the book fetch succeeds or
      // throws.
      ViewThread = new Thread(() =>
      {
        try
        {
          // When the catalog is null, or grade, subject and volume IDs are all empty, the whole
          // regional library book list is shown; otherwise books are queried by those three IDs.
          if (catalogInfo == null || (catalogInfo.Grade.ID == string.Empty && catalogInfo.Subject.ID == string.Empty && catalogInfo.Volumn.ID == string.Empty))
          {
            this.DisplayBooks(DataAccess.Instance.RegionalLibrary.Books);
          }
          else
          {
            List<BookIndex> books = DataAccess.Instance.GetBooks(ResourceCategory.School, catalogInfo.Grade.ID, catalogInfo.Subject.ID, catalogInfo.Volumn.ID);
            this.DisplayBooks(books);
          }
        }
        catch (Exception ex)
        {
          Logger.Log.Error("ShowDirectory(catorgory) Error", ex);
        }
        finally
        {
          UIDispatcher.Invoke(new Action(() =>
          {
            this.IsBusy = false;
          }));
        }
      });
      ViewThread.Start();
    }

    /// <summary>
    /// Runs on the worker thread and marshals only the final view update to the UI. Because the
    /// loop walks backwards, the kept books come out in reverse order: input [A(3 resources), B(0),
    /// C(5)] gives [C, A].
    /// </summary>
    private void DisplayBooks(List<BookIndex> books)
    {
      //过滤掉不包含资源的教辅
      List<BookIndex> filterBooks = new List<BookIndex>();
      for (int i = books.Count - 1; i >= 0; i--)
      {
        if (books[i].ResourceCount > 0)
        {
          filterBooks.Add(books[i]);
        }
      }
      var resourceItems = this.GetResoruceItems(filterBooks);
      UIDispatcher.Invoke(new Action(() =>
      {
        this.RemotePager = false;
        this.RefleshView(resourceItems);
      }));
    }  

    /// <summary>
    /// Loads the first page of the unit selected in history. The unit and book codes come from the
    /// history entries through GetQueryParas, not from the catalog argument. IsBusy is cleared by
    /// DisplayUnitContent's UI callback.
    /// </summary>
    private void DisplayUnitResources(CatalogInfo catalogInfo)
    {
      this.RefleshCurrentPath();
      this.IsBusy = true;
      this.DisplayUnitContent(1, PageSize);
    }

    /// <summary>
    /// Wraps each book in a ResourceItem and keeps the input order.
    /// </summary>
    private ObservableCollection<ResourceItem> GetResoruceItems(List<BookIndex> books)
    {
      ObservableCollection<ResourceItem> resourceItems = new ObservableCollection<ResourceItem>();
      foreach (BookIndex book in books)
      {
        ResourceItem item = new ResourceItem(book);
        resourceItems.Add(item);
      }
      return resourceItems;
    }

    /// <summary>
    /// Re-displays a history entry. RootDir reloads from the stored catalog, which also resets
    /// history to a lone root entry. LocalDir and CardPackage entries leave the current list
    /// unchanged.
    /// </summary>
    private void ShowDirectory(HistoryDirItem dirItem)
    {
      switch (dirItem.DirType)
      {
        case DirType.RootDir:
          this.ShowDirectory(this._catalogInfo);
          break;
        case DirType.BookDir:
          BookIndex bookIndexInfo = dirItem.RealDir as BookIndex;
          DisplayBookContent(bookIndexInfo);
          break;
        case DirType.UnitDir:
          // A unit is always reloaded from page 1. Which unit is loaded depends on the current
          // history entry, which GetQueryParas reads.
          this.DisplayUnitContent(1, PageSize);
          break;
        case DirType.DownloadedDir:
          this.DisplayDownloadedResouces();
          break;
        case DirType.LocalDir:
        case DirType.CardPackage:
          break;
        default:
          break;
      }
    }  
    /// <summary>
    /// When the catalog has both a book and a unit with non-empty codes, history is rebuilt as Root
    /// → Book → Unit so that Back walks up through the book to the root. Otherwise history is left
    /// as it was.
    /// </summary>
    private void PushFullUnitDirToHistory(CatalogInfo catalogInfo)
    {
      if (catalogInfo != null && catalogInfo.BookInfo != null && catalogInfo.Unit != null
        && catalogInfo.BookInfo.Code != string.Empty && catalogInfo.Unit.Code != string.Empty)
      {
        this.HistoryDirManager.ClearHistory();
        HistoryDirItem rootDir = new HistoryDirItem(string.Empty, catalogInfo, DirType.RootDir, this.PageIndex);
        this.HistoryDirManager.PushDir(rootDir);
        // 书目目录信息
        HistoryDirItem bookDir = new HistoryDirItem(catalogInfo.BookInfo.Title, catalogInfo.BookInfo, DirType.BookDir, this.PageIndex);
        this.HistoryDirManager.PushDir(bookDir);
        // 单元目录信息
        HistoryDirItem unitDir = new HistoryDirItem(catalogInfo.Unit.Name, catalogInfo.Unit, DirType.UnitDir, this.PageIndex);
        this.HistoryDirManager.PushDir(unitDir);

        this.OnSortDesRefreshed(new EventArgs());
        this.RefleshCurrentPath();
      }
    }
    /// <summary>
    /// Undoes the last push and updates the path label. OpenItem uses it when displaying a newly
    /// pushed directory fails.
    /// </summary>
    private void PopHistoryDir()
    {
      this.HistoryDirManager.PopDir();
      this.RefleshCurrentPath();
    }

    /// <summary>
    /// Lists the units of one book. Server and paging state are turned off because the list comes
    /// from a single GetBookInfo call made on a worker thread.
    /// </summary>
    private void DisplayBookContent(BookIndex bookIndexInfo)
    {
      this.CanSort = false;
      this.CanFilter = false;
      ObservableCollection<ResourceItem> resourceItems = new ObservableCollection<ResourceItem>();
      this.RemotePager = false;
      Book bookInfo = null;
      this.IsBusy = true;
      ViewThread = new Thread(delegate()
      {
        try
        {
          // 获取书目信息异常抛出
          bookInfo = ResourceAccess.GetBookInfo(ResourceCategory.School, bookIndexInfo.Code, true, false);
        }
        catch (Exception ex)
        {
          Logger.Log.Error(string.Format("book = ResourceAccess.GetBookInfo(Model.ResourceCategory.School, bookIndexInfo.Code) 可能网络连接失败导致从服务端获取最新的同步课本信息失败,Error{0}", ex.Message));
        }
        if (bookInfo == null)
        {
          // If the fetch threw or returned null, an empty book with no units is used, so the view
          // shows an empty list instead of failing.
          bookInfo = new Book();
          bookInfo.IndexInfo = bookIndexInfo;
          bookInfo.Units = new List<Unit>();
          Logger.Log.Error("RemoteView book = ResourceAccess.GetBookInfo(Model.ResourceCategory.Remote, bookIndexInfo.Code) =null ！");
        }
        foreach (Unit unit in bookInfo.Units)
        {
          ResourceItem item = new ResourceItem(unit);
          resourceItems.Add(item);
        }
        UIDispatcher.Invoke(new Action(() =>
        {

          this.RefleshView(resourceItems);
          this.IsBusy = false;
        }));
      });
      ViewThread.Start();
    }

    /// <summary>
    /// pageIndex is 1-based; callers that hold a 0-based index add 1 first. The query parameters
    /// are captured here on the calling thread, so sort or filter changes made after this call do
    /// not affect the request.
    /// </summary>
    private void DisplayUnitContent(int pageIndex = 1, int pageSize = 15)
    {
      this.CanSort = true;
      this.CanFilter = true;
      ObservableCollection<ResourceItem> resourceItems = new ObservableCollection<ResourceItem>();
      ResourceQueryParams paras = this.GetQueryParas();
      int totlaCount = 0;
      this.IsBusy = true;
      ViewThread = new Thread(delegate()
      {
        List<ResourceIndex> indexs = null;
        try
        {
          // Exceptions are swallowed here; a failed call leaves indexs null, and the branch below
          // handles that.
          indexs = ResourceAccess.QueryResourceListByPage(ResourceCategory.School, paras, ref totlaCount, pageIndex, pageSize);
        }
        catch (Exception)
        {
        }
 
        // On failure, busy is cleared and the error is logged. The final UI update below still
        // runs with an empty list and the total that was reached.
        if (indexs == null)
        {
          UIDispatcher.Invoke(new Action(() =>
          {
            this.IsBusy = false;
          }));
          Logger.Log.Error("ResourceAccess.QueryResourceListByPage(ResourceCategory.School, paras, ref totlaCount, -1, 15) 异常!");
        }
        else
        {
          foreach (ResourceIndex r in indexs)
          {
            // Null entries in the result are logged and skipped instead of being wrapped.
            if (r == null)
            {
              Logger.Log.Error("DisplayUnitContent item 值为NULL！");
              continue;
            }
            ResourceItem item = new ResourceItem(r);
            resourceItems.Add(item);
          }
        }
        UIDispatcher.Invoke(new Action(() =>
        {

          // Turning RemotePager on makes HandlePager fetch later pages from the server.
          // ResourceItemsCount carries the server total, not just this page's count.
          this.RemotePager = true;
          this.ResourceItemsCount = totlaCount;
          this.RefleshView(resourceItems);
          this.IsBusy = false;
          CommandManager.InvalidateRequerySuggested();
        }));
      });
      ViewThread.Start();
    }

    /// <summary>
    /// Replaces the whole collection instead of editing it, so bindings pick up a new list.
    /// </summary>
    private void RefleshView(ObservableCollection<ResourceItem> resourceItems)
    {
      this.ResourceItems = resourceItems;
    }

    /// <summary>
    /// The book code is read from the previous history entry and the unit code from the current
    /// one, so both are filled only when history ends in Book → Unit. Example: SortMode BySize,
    /// direction DESC and filter Material give OrderField "size", OrderBy "desc" and Usages
    /// [TeachMaterial].
    /// </summary>
    private ResourceQueryParams GetQueryParas()
    {
      ResourceQueryParams para = new ResourceQueryParams();
      HistoryDirItem currentDir = this.HistoryDirManager.CurrentDir;
      HistoryDirItem previousDir = this.HistoryDirManager.PreviousDir;
      if (previousDir != null && previousDir.RealDir is BookIndex)
      {
        para.Book = (previousDir.RealDir as BookIndex).Code;
      }
      if (currentDir != null && currentDir.RealDir is Unit)
      {
        para.Unit = (currentDir.RealDir as Unit).Code;
      }
      List<ResourceUsage> resourceUsages = new List<ResourceUsage>();
      if (this.SortDirection == SortDirection.ASC)
        para.OrderBy = "asc";
      else
        para.OrderBy = "desc";
      switch (this.SortMode)
      {
        // Creation time and modify time both map to the same server field.
        case ResourceItemSortMode.ByCreationTime:
        case ResourceItemSortMode.ByModifyTime:
          para.OrderField = "uploadtime";
          break;
        case ResourceItemSortMode.ByExtension:
          para.OrderField = "resourcetype";
          break;
        case ResourceItemSortMode.BySize:
          para.OrderField = "size";
          break;
        case ResourceItemSortMode.ByName:
          para.OrderField = "title";
          break;
        default:
          para.OrderField = "title";
          break;
      }
      // All asks for all three usages. A filter value not listed here leaves the usage list empty.
      switch ((ResourceItemFilter)this.Filter)
      {
        case ResourceItemFilter.All:
          resourceUsages.Add(ResourceUsage.CardPackage);
          resourceUsages.Add(ResourceUsage.Courseware);
          resourceUsages.Add(ResourceUsage.TeachMaterial);
          break;
        case ResourceItemFilter.CardPackage:
          resourceUsages.Add(ResourceUsage.CardPackage);
          break;
        case ResourceItemFilter.Material:
          resourceUsages.Add(ResourceUsage.TeachMaterial);
          break;
        case ResourceItemFilter.Courseware:
          resourceUsages.Add(ResourceUsage.Courseware);
          break;
        default:
          break;
      }

      para.Usages = resourceUsages;
      para.Usages = resourceUsages;
      return para;
    }

    /// <summary>
    /// Replaces the stored catalog, rebuilds the Root → Book → Unit history when the catalog is
    /// complete, and re-shows the view. The catalog's checked items are rechecked before display.
    /// </summary>
    public void ChangeCourse(CourseCatalogChangedEventArgs args)
    {
      if (this._catalogInfo == null)
      {
        this._catalogInfo = new CatalogInfo();
      }
      this._catalogInfo = args.CatalogInfo;
      this.PushFullUnitDirToHistory(_catalogInfo);
      try
      {
        CourseCatalogManager.CourseCatalog.ReCheckdItems();
        this.ShowDirectory(_catalogInfo);
      }
      catch (Exception ex)
      {
        this.IsBusy = false;
        Logger.Log.Error(string.Format("RemoteView ChangeCourse Error ex.Message[{0}],ex.StackTrace[{1}].", ex.Message, ex.StackTrace));
      }
    }

    /// <summary>
    /// Reads the page index saved in the entry being left before moving back, then restores it.
    /// That entry was created with the parent's PageIndex when it was opened. Example: on page 3 of
    /// the book list, opening a book stores 3, and Back sets PageIndex to 3 again.
    /// </summary>
    public override void BackDir()
    {
      try
      {
        int prevPageIndex = this.HistoryDirManager.CurrentDir.PageIndex;
        HistoryDirItem previousDir = this.HistoryDirManager.Previous();
        // Content type is reset to all resources unless the target is the root or a
        // downloaded-resources entry is still in history.
        if (previousDir.DirType != DirType.RootDir && this.HistoryDirManager.Exist(DirType.DownloadedDir) == false)
        {
          this.ContentType = ViewContentType.AllResouces;
        }
        this.OnSortDesRefreshed(new EventArgs());
        try
        {
          this.IsBusy = true;
          this.ShowDirectory(previousDir);
          this.RefleshCurrentPath();
          this.PageIndex = prevPageIndex;
        }
        catch (Exception Exp)
        {
          this.IsBusy = false;
          Logger.Log.Error(string.Format("RemoteView BackDir Error ex.Message[{0}],ex.StackTrace[{1}].", Exp.Message, Exp.StackTrace));
        }
      }
      catch (Exception e)
      {
        Logger.Log.Error("云资源 public override void BackDir(),Error[{0}].", e.Message);
        PopErrMsg("操作失败，可能原因：网络受限，加密进程未正常启动，资源中心服务器出现异常！");
        return;
      }

    }

    /// <summary>
    /// Dispatches on the item's source data. A book or unit becomes a new history entry and is
    /// displayed. A ResourceIndex is opened, expanded or queued for download. A ResourceObject from
    /// an expanded package is raised as selected and then unselected.
    /// </summary>
    public override void OpenItem(ResourceItem item)
    {
      HistoryDirItem dirItem = null;
      if (item.SourceData is BookIndex)
      {
        BookIndex bookIndexInfo = item.SourceData as BookIndex;
        dirItem = new HistoryDirItem(bookIndexInfo.Title, bookIndexInfo, DirType.BookDir, this.PageIndex);
      }
      else if (item.SourceData is Unit)
      {
        Unit unitInfo = item.SourceData as Unit;
        dirItem = new HistoryDirItem(unitInfo.Name, unitInfo, DirType.UnitDir, this.PageIndex);
      }
      else if (item.SourceData is ResourceIndex)
      {
        try
        {
          OpenResourceIndex(item);
        }
        catch (Exception e)
        {
          Logger.Log.Error("云资源 public override void BackDir(),Error[{0}].", e.Message);
          PopErrMsg("操作失败，可能原因：网络受限，加密进程未正常启动，资源中心服务器出现异常！");
          return;
        }
      }
      else if (item.SourceData is ResourceObject)
      {
        // The selection event carries only this item, marked as a local resource, and is followed
        // right away by the unselection event for the same item.
        ResourceItemsSelectedEventArgs para = new ResourceItemsSelectedEventArgs(new List<ResourceItem> { item }, FileSource.LocalResources);
        this.OnResourceItemsSelected(para);
        UnSelectedResourceItemEventArgs unselectPara = new UnSelectedResourceItemEventArgs(item);
        this.OnUnSelectedResourceItem(unselectPara);
      }
      if (dirItem != null)
      {
        this.IsBusy = true;
        try
        {
          this.HistoryDirManager.PushDir(dirItem);
          this.OnSortDesRefreshed(new EventArgs());
          this.ShowDirectory(dirItem);
          this.RefleshCurrentPath();
          // The new directory starts at page 0; the parent's page was already saved in dirItem for
          // Back.
          this.PageIndex = 0;
        }
        catch (Exception ex)
        {
          this.IsBusy = false;
          Logger.Log.Error("云资源 展开目录 ShowDirectory(dir) ,Error[{0}].", ex.Message);
          PopErrMsg("操作失败，可能原因：网络受限，加密进程未正常启动，资源中心服务器出现异常！");
          // Removes the entry just pushed, so history again matches the list still on screen.
          this.PopHistoryDir();
          return;
        }

      }

      CommandManager.InvalidateRequerySuggested();

    }

    /// <summary>
    /// If a local copy exists, a package is expanded in place and any other file is passed on
    /// through the selection event with FilePath set. If the local path is empty or the file is
    /// missing, a failure message is shown. A resource that is not downloaded is queued for
    /// download. Every branch except package expansion raises the unselection event for the item.
    /// </summary>
    private void OpenResourceIndex(ResourceItem item)
    {
      ResourceIndex indexInfo = item.SourceData as ResourceIndex;
      if (ResourceAccess.IsResourceDownloaded(indexInfo.ID, ResourceCategory.School))
      {
        string fullPath = ResourceAccess.GetResourceFile(ResourceCategory.School, indexInfo.ID, string.Empty, null, null, 100);
        FileInfo fileInfo = new FileInfo(fullPath);
        if (!string.IsNullOrEmpty(fullPath) && File.Exists(fullPath))
        {
          if (indexInfo.ResourceType == Model.ResourceType.Package)
          {
            ExpandCardPackage(indexInfo);
          }
          else
          {
            item.FilePath = fullPath;
            ResourceItemsSelectedEventArgs para = new ResourceItemsSelectedEventArgs(new List<ResourceItem> { item }, FileSource.LocalResources);
            this.OnResourceItemsSelected(para);
            UnSelectedResourceItemEventArgs unselectPara = new UnSelectedResourceItemEventArgs(item);
            this.OnUnSelectedResourceItem(unselectPara);
          }
        }
        else
        {
          MessageBoxEx.Show(GlobalVariables.GetResourceByConfig("MessageBoxTip", "openFailed").ToString());
          UnSelectedResourceItemEventArgs unselectPara = new UnSelectedResourceItemEventArgs(item);
          this.OnUnSelectedResourceItem(unselectPara);
        }
      }
      else
      {
        Common.DownloadManager.Instance.AddDownloadItem(new DownloadItem(item));
        UnSelectedResourceItemEventArgs unselectPara = new UnSelectedResourceItemEventArgs(item);
        this.OnUnSelectedResourceItem(unselectPara);
      }
    }

    // 展开卡包
    private void ExpandCardPackage(ResourceIndex indexInfo)
    {
      this.IsBusy = true;
      HistoryDirItem dirItem = new HistoryDirItem(indexInfo.Title, indexInfo, DirType.LocalDir, this.PageIndex);
      this.HistoryDirManager.PushDir(dirItem);
      this.OnSortDesRefreshed(new EventArgs());
      this.RefleshCurrentPath();
      this.ViewThread = new Thread(() =>
      {
        try
        {
          // With remote paging off, HandlePager does nothing for the package list.
          this.RemotePager = false;
          ObservableCollection<ResourceItem> resourceItems = new ObservableCollection<ResourceItem>();
          ResourcePackage resources = ResourceAccess.GetResourcePackage(indexInfo, null, true, null);
          if (resources != null)
          {
            foreach (ResourceObject resource in resources.Resources)
            {
              ResourceItem item = new ResourceItem(resource);
              if (item.IsEBookNotSupportResource == false)
              {
                resourceItems.Add(item);
              }
            }
            UIDispatcher.Invoke(new Action(() =>
            {
              this.ResourceItems = resourceItems;
              this.PageIndex = 0;
              this.IsBusy = false;
            }));
          }
          else
          {
            // A null package shows the open-failed message and clears busy without changing the
            // displayed list.
            MessageBoxEx.Show(GlobalVariables.GetResourceByConfig("MessageBoxTip", "openFailed").ToString());
            UIDispatcher.Invoke(new Action(() =>
            {
              this.IsBusy = false;
            }));
          }
        }
        catch(Exception ex)
        {
          UIDispatcher.Invoke(new Action(() =>
          {
            this.IsBusy = false;
          }));
          Logger.Log.Error("展开卡包错误 private void ExpandCardPackage(ResourceIndex indexInfo) Error[{0}].", ex.Message);
          MessageBoxEx.Show(GlobalVariables.GetResourceByConfig("MessageBoxTip", "openFailed").ToString());
        }


      });
      this.ViewThread.Start();
    }

    /// <summary>
    /// Runs through UIDispatcher so worker threads can call it. The current entry's display path is
    /// shown only when a parent entry exists; at the root, a fixed label is shown. Command requery
    /// then updates whether Back is enabled.
    /// </summary>
    private void RefleshCurrentPath()
    {
      UIDispatcher.Invoke(new Action(() =>
      {
        if (this.HistoryDirManager.PreviousDir != null)
        {
          this.CurrentPath = this.HistoryDirManager.CurrentShowDir;
        }
        else
        {
          this.CurrentPath = "区县资源";
        }
      }));
      CommandManager.InvalidateRequerySuggested();
    }
    /// <summary>
    /// Back is allowed only when a previous entry exists, that is, when the view is not at the
    /// root.
    /// </summary>
    public override bool CanBackDir()
    {
      return !(this.HistoryDirManager.PreviousDir == null);
    }
    /// <summary>
    /// Clears busy and shows the configured server-access message.
    /// </summary>
    private void PopErrMsg(string msg)
    {
      this.IsBusy = false;
      MessageBoxEx.Show(GlobalVariables.GetResourceByConfig("MessageBoxTip", "accessServerResFailed").ToString());
    }

    /// <summary>
    /// Resets history to Root → Downloaded, where both entries have a null RealDir. GetQueryParas
    /// therefore sets no book or unit, only ordering and usages. The server result is then narrowed
    /// to entries that have a local copy.
    /// </summary>
    public override void DisplayDownloadedResouces()
    {
      this.CanFilter = true;
      this.CanSort = true;
      this.ContentType = ViewContentType.LocalResouces;
      this.RemotePager = false;
      this.HistoryDirManager.ClearHistory();
      HistoryDirItem rootDir = new HistoryDirItem("区县资源", null, DirType.RootDir, this.PageIndex);
      this.HistoryDirManager.PushDir(rootDir);
      HistoryDirItem downloadedDir = new HistoryDirItem("已下载资源", null, DirType.DownloadedDir, this.PageIndex);
      this.HistoryDirManager.PushDir(downloadedDir);
      this.OnSortDesRefreshed(new EventArgs());
      this.RefleshCurrentPath();
      ResourceQueryParams paras = this.GetQueryParas();
      int totalCount = 0;
      this.IsBusy = true;
      this.ViewThread = new Thread(() =>
      {
        List<ResourceIndex> indexs = null;
        try
        {
          indexs = ResourceAccess.GetDownloadedResource(ResourceCategory.School, paras, ref totalCount, -1, 20);
        }
        catch (Exception ex)
        {
          Logger.Log.Error("云 DisplayDownloadedResoucesError[{0}].", ex.Message);
          MessageBoxEx.Show(GlobalVariables.GetResourceByConfig("MessageBoxTip", "accessServerResFailed").ToString());
        }

        // A failed or null query shows an empty list instead of keeping the previous one.
        if (indexs == null)
        {
          UIDispatcher.Invoke(new Action(() =>
          {
            this.ResourceItems = new ObservableCollection<ResourceItem>();
            this.IsBusy = false;
          }));
          return;

        }
        indexs = this.GetDownloadResources(indexs);
        ObservableCollection<ResourceItem> resourceItems = new ObservableCollection<ResourceItem>();
        resourceItems = this.GetResourceItems(indexs);
        UIDispatcher.Invoke(new Action(() =>
        {
          this.RemotePager = false;
          // The count is the total reported by the query, not the size of the locally filtered
          // list.
          this.ResourceItemsCount = totalCount;
          this.RefleshView(resourceItems);

          this.PageIndex = 0;
          this.IsBusy = false;
          CommandManager.InvalidateRequerySuggested();
        }));
      });
      this.ViewThread.Start();

    }

    /// <summary>
    /// 过滤资源中不属于已下载的
    /// </summary>
    /// <param name="resources"></param>
    /// <returns></returns>
    public List<ResourceIndex> GetDownloadResources(List<ResourceIndex> resources)
    {
      List<ResourceIndex> rs = new List<ResourceIndex>();
      foreach (ResourceIndex r in resources)
      {
        if (ResourceAccess.IsResourceDownloaded(r.ID, r.Category))
        {
          rs.Add(r);
        }
      }
      return rs;
    }

    /// <summary>
    /// A null list gives an empty collection, and null entries are logged and skipped.
    /// </summary>
    private ObservableCollection<ResourceItem> GetResourceItems(List<ResourceIndex> lstIndex)
    {
      ObservableCollection<ResourceItem> items = new ObservableCollection<ResourceItem>();
      if (lstIndex != null)
      {
        foreach (var index in lstIndex)
        {
          if (index == null)
          {
            Logger.Log.Error("Remote GetResourceItems item 值为NULL！");
            continue;
          }
          var item = new ResourceItem(index);
          items.Add(item);
        }
      }
      return items;
    }
    /// <summary>
    /// Deletes on a worker thread. Only ResourceIndex items are handled. An item that
    /// ResourceBeUsed reports as in use is not deleted, and a failure message is shown for it.
    /// Otherwise its remote cache and thumbnail cache are removed. A failure on one item does not
    /// stop the loop. Afterwards the downloaded list is reloaded.
    /// </summary>
    public override void DeleteResources(List<ResourceItem> resourceItemList)
    {
      Thread th = new Thread(() =>
      {
        try
        {
          foreach (ResourceItem item in resourceItemList)
          {
            this.BusyMessage = "正在处理,请稍候...";
            UIDispatcher.Invoke(new Action(() =>
            {
              this.IsBusy = true;
            }));
            ResourceIndex index = null;
            if (item.SourceData is ResourceIndex)
            {
              index = item.SourceData as ResourceIndex;
              try
              {
                if (ResourceBeUsed(index))
                {
                  this.ShowDelFailedMsg(item);
                }
                else
                {
                  ResourceAccess.DeleteRemotalCache(index.ID, index.Category);
                  DataAccess.Instance.DelThumbCache(index);
                }
              }
              catch (Exception ex)
              {
                this.ShowDelFailedMsg(item);
                Logger.Log.Error("RemoteView DeleteResources(List<ResourceItem> resourceItemList) 删除项 Error[{0}].", ex.Message);
              }
            }

          }
          UIDispatcher.Invoke(new Action(() =>
          {
            this.DisplayDownloadedResouces();
            this.IsBusy = false;
          }));
          // DelCompleted is raised on the worker thread, both after normal completion and after an
          // outer failure.
          if (DelCompleted != null)
            DelCompleted(this, new DelCompletedArgs());
        }
        catch (Exception ex)
        {
          Logger.Log.Error("NetwordDrive DeleteResources(List<ResourceItem> resourceItemList) Error[{0}].", ex.Message);
          UIDispatcher.Invoke(new Action(() =>
          {
            this.IsBusy = false;
          }));
          if (DelCompleted != null)
            DelCompleted(this, new DelCompletedArgs());
        }
      }
      );
      th.Start();
    }

    /// <summary>
    /// Converts the pager's index to the 1-based page that DisplayUnitContent expects: pageIndex 2
    /// requests page 3. Nothing happens when remote paging is off.
    /// </summary>
    public override void HandlePager(int pageIndex, int pageSize)
    {
      if (this.RemotePager)
      {

        this.DisplayUnitContent(pageIndex + 1, pageSize);
      }
    }

    /// <summary>
    /// Treats the list as unit-style when it is empty or its first item is not a ResourceObject.
    /// Package contents fall through to the base predicate for local filtering. In a unit
    /// directory, a new filter reloads from the server and returns null. In the downloaded list, it
    /// reloads and also returns the base predicate. Other levels get null.
    /// </summary>
    public override Predicate<object> HandleFilter(ResourceSelectionMode selectionMode, object filter)
    {
      bool isUnitDir = true;
      if (this.ResourceItems.Count > 0)
      {
        if (this.ResourceItems[0].SourceData is ResourceObject)
        {
          isUnitDir = false;
        }
        else
        {
          isUnitDir = true;
        }
      }
      // A changed filter restarts at page 0; an unchanged one keeps the current page. Example:
      // switching from All to Material in a unit gives ReloadCurrentCourseResource(0), which
      // requests page 1.
      int prevPageIndex = this.Filter != filter ? 0 : this.PageIndex;
      if (isUnitDir || this.CurrentHistoryDir.DirType == DirType.UnitDir)
      {
        if (this.Filter == filter)
          return null;
        this.Filter = filter;
        if (this.HistoryDirManager.CurrentDir != null && this.HistoryDirManager.CurrentDir.DirType == DirType.UnitDir)
        {
          this.ReloadCurrentCourseResource(prevPageIndex);
          this.PageIndex = prevPageIndex;
          return null;
        }
        else if (this.HistoryDirManager.CurrentDir != null && this.HistoryDirManager.CurrentDir.DirType == DirType.DownloadedDir)
        {
          this.DisplayDownloadedResouces();
          return base.HandleFilter(selectionMode, filter);
        }
      }
      else
      {
        return base.HandleFilter(selectionMode, filter);
      }
      return null;
    }

    /// <summary>
    /// Local content uses the base sort collection. For server content, a changed mode or direction
    /// is stored and the unit is reloaded, so GetQueryParas sends the new order field; null is
    /// returned because the server does the sorting. Package contents are not sorted.
    /// </summary>
    public override SortDescriptionCollection HandleSort(ResourceItemSortMode sortMode, SortDirection direction)
    {
      bool isUnitDir = true;
      if (this.ResourceItems.Count > 0)
      {
        if (this.ResourceItems[0].SourceData is ResourceObject)
        {
          isUnitDir = false;
        }
        else
        {
          isUnitDir = true;
        }
      }
      if (isUnitDir || this.CurrentHistoryDir.DirType == DirType.UnitDir)
      {
        if (this.ContentType == ViewContentType.LocalResouces)
        {
          return base.HandleSort(sortMode, direction);
        }
        else if (this.SortMode != sortMode || this.SortDirection != direction)
        {
          this.SortMode = sortMode;
          this.SortDirection = direction;
          this.ReloadCurrentCourseResource();
          return null;
        }
      }
      else
      {
        return null;
      }
      return null;
    }

    /// <summary>
    /// -999 means "keep the current PageIndex". The reload is skipped while busy and only runs when
    /// the current entry is a unit. The 0-based index is turned into a 1-based page, so index 0
    /// requests page 1.
    /// </summary>
    private void ReloadCurrentCourseResource(int pageIndex = -999)
    {
      if (!this.IsBusy)
      {
        int index = pageIndex == -999 ? this.PageIndex : pageIndex;
        this.ContentType = ViewContentType.AllResouces;
        if (this.HistoryDirManager.CurrentDir != null && this.HistoryDirManager.CurrentDir.DirType == DirType.UnitDir)
        {
          this.DisplayUnitContent(index + 1, PageSize);
        }
      }
    }

    /// <summary>
    /// Adds nothing of its own and hands disposal to the base class.
    /// </summary>
    public override void Dispose()
    {
      base.Dispose();
    }

  }
}
