/*
 * Shows school resources as a folder tree that the user walks through: the root lists books, a
 * book lists its units, a unit lists a server-paged set of resources, and a downloaded card
 * package opens to show the objects inside it. A separate downloaded-resources list is also
 * available. Where the user is gets kept as a stack in HistoryDirManager. Each push or move back
 * is followed by a ShowDirectory call, which picks the loader by DirType, and by a CurrentPath
 * refresh. Loaders run on a worker thread stored in base.ViewThread, with IsBusy blocking
 * overlapping loads, and hand their results to the UI through UIDispatcher.Invoke. Sort or filter
 * changes on a unit list query the server again with parameters taken from the history stack,
 * while package contents and downloaded lists use the base class's in-memory handling.
 */
using ComponentBox;
using IconUtil;
using Model;
using NewResourceThumbnail.Common;
using NewResourceThumbnail.ViewModel;
using ResourceIO;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using WhiteboardModel;
namespace NewResourceThumbnail
{
	internal sealed class SchoolView : ResourceViewBase
	{
		/// <summary>
		/// Catalog selection (grade, subject, volume, book, unit) the view was opened with or last
		/// switched to by ChangeCourse; returning to the root reloads from it.
		/// </summary>
		private CatalogInfo _catalogInfo;

		private ObservableCollection<ResourceItemFilter> _filterSource;

		private ObservableCollection<ResourceItemSortMode> _sortConditionSource;

		private bool _canSort = true;

		private bool _canFilter = true;

		/// <summary>
		/// Each change raises a notification so the UI can enable or disable filtering; root and
		/// book lists turn it off, unit and downloaded lists turn it on.
		/// </summary>
		public override bool CanFilter
		{
			get => _canFilter;
			set
			{
				_canFilter = value;
				NotifyPropertyChanged("CanFilter");
			}
		}

		/// <summary>
		/// Created on first read and reused afterwards. GetQueryParas maps Courseware, Material and
		/// CardPackage to one usage each and any other value, such as All, to all three.
		/// </summary>
		public override System.Collections.IEnumerable FilterSource => _filterSource ?? (_filterSource = new ObservableCollection<ResourceItemFilter>
		{
			ResourceItemFilter.All,
			ResourceItemFilter.Courseware,
			ResourceItemFilter.CardPackage,
			ResourceItemFilter.Material
		});

		public override bool CanSort
		{
			get => _canSort;
			set
			{
				_canSort = value;
				NotifyPropertyChanged("CanSort");
			}
		}

		/// <summary>
		/// Flags and Filter are set before InitView because InitView may start the first load,
		/// whose query reads Filter.
		/// </summary>
		public SchoolView()
		{
			CanFilterByPinYin = false;
			CanFilter = true;
			CanSort = true;
			ShowCureentPath = true;
			CanManageResource = true;
			Filter = ResourceItemFilter.All;
			InitView();
		}

		private void InitView()
		{
			_catalogInfo = CourseCatalogManager.CourseCatalog.CurrentCourseCatalogInfo;
			// When the catalog names a book and a unit, this prefills root, book and unit entries,
			// so ShowDirectory sees a UnitDir on top and loads that unit's resources instead of
			// the book list.
			PushFullUnitDirToHistory(_catalogInfo);
			try
			{
				ShowDirectory(_catalogInfo);
			}
			catch (System.Exception ex)
			{
				IsBusy = false;
				Logger.Log.Error(string.Format("SchoolView InitView Error ex.Message[{0}],ex.StackTrace[{1}].", ex.Message, ex.StackTrace));
			}
		}

		private void ShowDirectory(CatalogInfo catalogInfo)
		{
			// A request made while a load is running is dropped, not queued.
			if (IsBusy)
			{
				return;
			}
			ContentType = ViewContentType.AllResouces;
			// Same book-and-unit test as PushFullUnitDirToHistory, combined with a UnitDir on top
			// of history, so a catalog prefilled there goes straight to the unit's resources.
			if (HistoryDirManager.CurrentDir != null && HistoryDirManager.CurrentDir.DirType == DirType.UnitDir && catalogInfo != null && catalogInfo.BookInfo != null && catalogInfo.Unit != null && catalogInfo.BookInfo.Code != string.Empty && catalogInfo.Unit.Code != string.Empty)
			{
				DisplayUnitResources(catalogInfo);
				return;
			}
			// Otherwise history is reset to a single RootDir entry and the book list is shown with
			// sort and filter disabled and paging done locally.
			CanSort = false;
			CanFilter = false;
			RemotePager = false;
			HistoryDirManager.ClearHistory();
			HistoryDirItem item = new HistoryDirItem(string.Empty, catalogInfo, DirType.RootDir, PageIndex);
			HistoryDirManager.PushDir(item);
			OnSortDesRefreshed(new System.EventArgs());
			RefleshCurrentPath();
			// Set on the calling thread before the worker starts; the finally block clears it
			// through the dispatcher even if loading throws.
			IsBusy = true;
			base.ViewThread = new Thread(delegate ()
			{
				try
				{
					List<BookIndex> books;
					// A null catalog, or one whose grade, subject and volume IDs are all empty,
					// shows the whole school book library; otherwise books are fetched for that
					// grade, subject and volume.
					if (catalogInfo == null || (catalogInfo.Grade.ID == string.Empty && catalogInfo.Subject.ID == string.Empty && catalogInfo.Volumn.ID == string.Empty))
					{
						if (DataAccess.Instance.SchoolBookLibrary != null && DataAccess.Instance.SchoolBookLibrary.Books != null)
						{
							DisplayBooks(DataAccess.Instance.SchoolBookLibrary.Books);
						}
					}
					else
					{
						books = DataAccess.Instance.GetBooks(ResourceCategory.School, catalogInfo.Grade.ID, catalogInfo.Subject.ID, catalogInfo.Volumn.ID);
						DisplayBooks(books);
					}
				}
				catch (System.Exception ex2)
				{
					Logger.Log.Error("ShowDirectory Error", ex2);
				}
				finally
				{
					base.UIDispatcher.Invoke(delegate
					{
						IsBusy = false;
					});
				}
			});
			base.ViewThread.Start();
		}

		/// <summary>
		/// Runs on the worker thread and walks the list from last to first, so output order is the
		/// reverse of input, keeping only books with ResourceCount above zero. Example: [A(3),
		/// B(0), C(5)] gives [C, A]. Only the view assignment goes through the dispatcher.
		/// </summary>
		private void DisplayBooks(List<BookIndex> books)
		{
			List<BookIndex> list = new List<BookIndex>();
			for (int i = books.Count - 1; i > -1; i--)
			{
				if (books[i].ResourceCount > 0)
				{
					list.Add(books[i]);
				}
			}
			ObservableCollection<ResourceItem> items = GetResoruceItems(list);
			base.UIDispatcher.Invoke(delegate
			{
				RemotePager = false;
				RefleshView(items);
			});
		}

		/// <summary>
		/// Loads page 1 of the unit on top of history; GetQueryParas takes the book and unit codes
		/// from the history stack.
		/// </summary>
		private void DisplayUnitResources(CatalogInfo catalogInfo)
		{
			RefleshCurrentPath();
			IsBusy = true;
			DisplayUnitContent(1, PageSize);
		}

		private ObservableCollection<ResourceItem> GetResoruceItems(List<BookIndex> books)
		{
			ObservableCollection<ResourceItem> observableCollection = new ObservableCollection<ResourceItem>();
			foreach (BookIndex book in books)
			{
				ResourceItem item = new ResourceItem(book);
				observableCollection.Add(item);
			}
			return observableCollection;
		}

		/// <summary>
		/// Called after OpenItem pushes an entry or after BackDir moves back. Unit lists restart at
		/// page 1, and RootDir reloads from _catalogInfo. Other types, LocalDir among them, start
		/// no load here.
		/// </summary>
		private void ShowDirectory(HistoryDirItem dirItem)
		{
			switch (dirItem.DirType)
			{
			case DirType.BookDir:
			{
				BookIndex bookIndexInfo = dirItem.RealDir as BookIndex;
				DisplayBookContent(bookIndexInfo);
				break;
			}
			case DirType.UnitDir:
				DisplayUnitContent(1, PageSize);
				break;
			case DirType.RootDir:
				ShowDirectory(_catalogInfo);
				break;
			case DirType.DownloadedDir:
				DisplayDownloadedResouces();
				break;
			}
		}

		/// <summary>
		/// Pushes root, book, unit in that order, each storing the current PageIndex. GetQueryParas
		/// reads the book code from the entry below the top and the unit code from the top, so this
		/// order matters. Without both codes, history is left unchanged.
		/// </summary>
		private void PushFullUnitDirToHistory(CatalogInfo catalogInfo)
		{
			if (catalogInfo != null && catalogInfo.BookInfo != null && catalogInfo.Unit != null && catalogInfo.BookInfo.Code != string.Empty && catalogInfo.Unit.Code != string.Empty)
			{
				HistoryDirManager.ClearHistory();
				HistoryDirItem item = new HistoryDirItem(string.Empty, catalogInfo, DirType.RootDir, PageIndex);
				HistoryDirManager.PushDir(item);
				HistoryDirItem bookDirItem = new HistoryDirItem(catalogInfo.BookInfo.Title, catalogInfo.BookInfo, DirType.BookDir, PageIndex);
				HistoryDirManager.PushDir(bookDirItem);
				HistoryDirItem unitDirItem = new HistoryDirItem(catalogInfo.Unit.Name, catalogInfo.Unit, DirType.UnitDir, PageIndex);
				HistoryDirManager.PushDir(unitDirItem);
				OnSortDesRefreshed(new System.EventArgs());
				RefleshCurrentPath();
			}
		}

		/// <summary>
		/// Used by OpenItem to drop the entry it pushed when opening that entry failed, so the path
		/// matches what is shown.
		/// </summary>
		private void PopHistoryDir()
		{
			HistoryDirManager.PopDir();
			RefleshCurrentPath();
		}

		private void PushHistoryDir(ViewContentType type, SortDescription sort)
		{
			RefleshCurrentPath();
		}

		/// <summary>
		/// Lists a book's units. If the book fetch throws or returns null, an empty Book stands in,
		/// so the view is cleared to an empty list rather than keeping the previous items.
		/// </summary>
		private void DisplayBookContent(BookIndex bookIndexInfo)
		{
			CanSort = false;
			CanFilter = false;
			ObservableCollection<ResourceItem> resourceItems = new ObservableCollection<ResourceItem>();
			RemotePager = false;
			Book book = null;
			IsBusy = true;
			base.ViewThread = new Thread(delegate ()
			{
				try
				{
					// The inner catch only logs, so control reaches the null check below, which
					// supplies the empty substitute.
					try
					{
						book = ResourceAccess.GetBookInfo(ResourceCategory.School, bookIndexInfo.Code);
					}
					catch (System.Exception)
					{
						Logger.Log.Error("DisplayBookContent 显示所有单元列表  book = ResourceAccess.GetBookInfo(Model.ResourceCategory.School, bookIndexInfo.Code) Error.");
					}
					if (book == null)
					{
						book = new Book();
						book.IndexInfo = bookIndexInfo;
						book.Units = new List<Unit>();
						Logger.Log.Error("SchoolView DisplayBookContent 显示所有单元列表  book = ResourceAccess.GetBookInfo(Model.ResourceCategory.School, bookIndexInfo.Code)=null Error.");
					}
					foreach (Unit unit in book.Units)
					{
						ResourceItem item = new ResourceItem(unit);
						resourceItems.Add(item);
					}
					// Items are assigned and IsBusy cleared together on the UI thread.
					base.UIDispatcher.Invoke(delegate
					{
						RefleshView(resourceItems);
						IsBusy = false;
					});
				}
				catch (System.Exception ex2)
				{
					base.UIDispatcher.Invoke(delegate
					{
						IsBusy = false;
					});
					Logger.Log.Error("DisplayBookContent Error", ex2);
				}
			});
			base.ViewThread.Start();
		}

		/// <summary>
		/// pageIndex is 1-based; HandlePager and ReloadCurrentCourseResource convert from the
		/// 0-based PageIndex by adding 1. Query parameters are built on the calling thread, so they
		/// reflect sort, filter and history at request time. totlaCount receives the server total
		/// by ref and drives the pager through ResourceItemsCount.
		/// </summary>
		private void DisplayUnitContent(int pageIndex = 1, int pageSize = 15)
		{
			CanSort = true;
			CanFilter = true;
			RemotePager = true;
			ObservableCollection<ResourceItem> resourceItems = new ObservableCollection<ResourceItem>();
			ResourceQueryParams paras = GetQueryParas();
			int totlaCount = 0;
			IsBusy = true;
			base.ViewThread = new Thread(delegate ()
			{
				List<ResourceIndex> list = null;
				// A failed query is swallowed and list stays null. It is logged below, and the
				// final dispatcher call still runs, showing an empty list with whatever total was
				// set (0 unless the call filled it).
				try
				{
					list = ResourceAccess.QueryResourceListByPage(ResourceCategory.School, paras, ref totlaCount, pageIndex, pageSize);
				}
				catch (System.Exception)
				{
				}
				if (list == null)
				{
					base.UIDispatcher.Invoke(delegate
					{
						IsBusy = false;
					});
					Logger.Log.Error("ResourceAccess.QueryResourceListByPage(ResourceCategory.School, paras, ref totlaCount, -1, 15) 异常!");
				}
				else
				{
					foreach (ResourceIndex item2 in list)
					{
						// Null entries are skipped so the rest of the page still shows.
						if (item2 == null)
						{
							Logger.Log.Error("DisplayUnitContent item 值为NULL！");
							continue;
						}
						ResourceItem item = new ResourceItem(item2);
						resourceItems.Add(item);
					}
				}
				// Runs on both paths, so the list, total and busy flag are always updated together
				// and command states are re-evaluated.
				base.UIDispatcher.Invoke(delegate
				{
					RemotePager = true;
					base.ResourceItemsCount = totlaCount;
					RefleshView(resourceItems);
					IsBusy = false;
					CommandManager.InvalidateRequerySuggested();
				});
			});
			base.ViewThread.Start();
		}

		private void RefleshView(ObservableCollection<ResourceItem> resourceItems)
		{
			base.ResourceItems = resourceItems;
		}

		/// <summary>
		/// Book code comes from the entry below the top and unit code from the top, which only
		/// matches a stack ending book then unit. Creation and modify time both map to uploadtime;
		/// unknown modes fall back to title; any direction other than ASC gives desc. Example:
		/// BySize, DESC, Material gives OrderField size, OrderBy desc, Usages [TeachMaterial].
		/// </summary>
		private ResourceQueryParams GetQueryParas()
		{
			ResourceQueryParams paras = new ResourceQueryParams();
			HistoryDirItem currentDir = HistoryDirManager.CurrentDir;
			HistoryDirItem previousDir = HistoryDirManager.PreviousDir;
			if (previousDir != null && previousDir.RealDir is BookIndex)
			{
				paras.Book = (previousDir.RealDir as BookIndex).Code;
			}
			if (currentDir != null && currentDir.RealDir is Unit)
			{
				paras.Unit = (currentDir.RealDir as Unit).Code;
			}
			List<ResourceUsage> list = new List<ResourceUsage>();
			if (base.SortDirection == SortDirection.ASC)
			{
				paras.OrderBy = "asc";
			}
			else
			{
				paras.OrderBy = "desc";
			}
			switch (SortMode)
			{
			case ResourceItemSortMode.ByCreationTime:
			case ResourceItemSortMode.ByModifyTime:
				paras.OrderField = "uploadtime";
				break;
			case ResourceItemSortMode.ByExtension:
				paras.OrderField = "resourcetype";
				break;
			case ResourceItemSortMode.BySize:
				paras.OrderField = "size";
				break;
			case ResourceItemSortMode.ByName:
				paras.OrderField = "title";
				break;
			default:
				paras.OrderField = "title";
				break;
			}
			switch ((ResourceItemFilter)Filter)
			{
			case ResourceItemFilter.Courseware:
				list.Add(ResourceUsage.Courseware);
				break;
			case ResourceItemFilter.Material:
				list.Add(ResourceUsage.TeachMaterial);
				break;
			case ResourceItemFilter.CardPackage:
				list.Add(ResourceUsage.CardPackage);
				break;
			default:
				list.Add(ResourceUsage.CardPackage);
				list.Add(ResourceUsage.Courseware);
				list.Add(ResourceUsage.TeachMaterial);
				break;
			}
			paras.Usages = list;
			return paras;
		}

		/// <summary>
		/// Replaces the stored catalog and rebuilds history when the catalog names a book and unit.
		/// It then has the catalog manager recheck its items before showing the directory.
		/// </summary>
		public void ChangeCourse(CourseCatalogChangedEventArgs args)
		{
			if (_catalogInfo == null)
			{
				_catalogInfo = new CatalogInfo();
			}
			_catalogInfo = args.CatalogInfo;
			PushFullUnitDirToHistory(_catalogInfo);
			try
			{
				CourseCatalogManager.CourseCatalog.ReCheckdItems();
				ShowDirectory(_catalogInfo);
			}
			catch (System.Exception ex)
			{
				IsBusy = false;
				Logger.Log.Error(string.Format("SchoolView ChangeCourse Error ex.Message[{0}],ex.StackTrace[{1}].", ex.Message, ex.StackTrace));
			}
		}

		/// <summary>
		/// PageIndex is read from the entry being left before moving back, then assigned once the
		/// returned entry's load has started. The outer catch covers failures in reading or moving
		/// through history and shows the server-access message.
		/// </summary>
		public override void BackDir()
		{
			try
			{
				int pageIndex = HistoryDirManager.CurrentDir.PageIndex;
				HistoryDirItem historyDirItem = HistoryDirManager.Previous();
				// ContentType returns to AllResouces unless going back to the root or a
				// DownloadedDir entry is still in history.
				if (historyDirItem.DirType != DirType.RootDir && !HistoryDirManager.Exist(DirType.DownloadedDir))
				{
					ContentType = ViewContentType.AllResouces;
				}
				OnSortDesRefreshed(new System.EventArgs());
				try
				{
					ShowDirectory(historyDirItem);
					RefleshCurrentPath();
					PageIndex = pageIndex;
				}
				catch (System.Exception ex)
				{
					IsBusy = false;
					Logger.Log.Error(string.Format("SchoolView BackDir Error ex.Message[{0}],ex.StackTrace[{1}].", ex.Message, ex.StackTrace));
				}
			}
			catch (System.Exception ex2)
			{
				Logger.Log.Error("校本 public override void BackDir(),Error[{0}].", ex2.Message);
				PopErrMsg("操作失败，可能原因：网络受限，加密进程未正常启动，资源中心服务器出现异常！");
			}
		}

		/// <summary>
		/// Books and units become new history entries opened below. Resource indexes are opened or
		/// queued for download. Loose ResourceObjects (inside an expanded package) go straight to
		/// selection listeners as local resources and are then unselected.
		/// </summary>
		public override void OpenItem(ResourceItem item)
		{
			HistoryDirItem historyDirItem = null;
			if (item.SourceData is BookIndex)
			{
				BookIndex book = item.SourceData as BookIndex;
				historyDirItem = new HistoryDirItem(book.Title, book, DirType.BookDir, PageIndex);
			}
			else if (item.SourceData is Unit)
			{
				Unit chunk = item.SourceData as Unit;
				historyDirItem = new HistoryDirItem(chunk.Name, chunk, DirType.UnitDir, PageIndex);
			}
			else if (item.SourceData is ResourceIndex)
			{
				try
				{
					OpenResourceIndex(item);
				}
				catch (System.Exception ex)
				{
					Logger.Log.Error("校本 public override void BackDir(),Error[{0}].", ex.Message);
					PopErrMsg("操作失败，可能原因：网络受限，加密进程未正常启动，资源中心服务器出现异常！");
				}
			}
			else if (item.SourceData is ResourceObject)
			{
				ResourceItemsSelectedEventArgs e = new ResourceItemsSelectedEventArgs(new List<ResourceItem>
				{
					item
				}, FileSource.LocalResources);
				OnResourceItemsSelected(e);
				UnSelectedResourceItemEventArgs unselectedArgs = new UnSelectedResourceItemEventArgs(item);
				OnUnSelectedResourceItem(unselectedArgs);
			}
			// ShowDirectory(HistoryDirItem) does not check IsBusy itself; the busy flag is set
			// here, and the book and unit loaders set it again and clear it from their workers.
			// PageIndex restarts at 0 for the newly opened level.
			if (historyDirItem != null && !IsBusy)
			{
				IsBusy = true;
				try
				{
					HistoryDirManager.PushDir(historyDirItem);
					OnSortDesRefreshed(new System.EventArgs());
					ShowDirectory(historyDirItem);
					RefleshCurrentPath();
					PageIndex = 0;
				}
				catch (System.Exception ex2)
				{
					IsBusy = false;
					Logger.Log.Error("校本 展开目录 ShowDirectory(dir) ,Error[{0}].", ex2.Message);
					PopErrMsg("操作失败，可能原因：网络受限，加密进程未正常启动，资源中心服务器出现异常！");
					// Removes the entry pushed above so history matches the content still shown.
					PopHistoryDir();
				}
			}
			CommandManager.InvalidateRequerySuggested();
		}

		/// <summary>
		/// Three outcomes: if downloaded with the file present, packages expand in place and other
		/// types are selected with their local FilePath; if downloaded but the file is missing, a
		/// message names the title; if not downloaded, the item is queued with DownloadManager.
		/// Each path except package expansion raises an unselect for the item.
		/// </summary>
		private void OpenResourceIndex(ResourceItem item)
		{
			ResourceIndex resourceIndex = item.SourceData as ResourceIndex;
			if (ResourceAccess.IsResourceDownloaded(resourceIndex.ID, resourceIndex.Category))
			{
				string resourceFile = ResourceAccess.GetResourceFile(ResourceCategory.School, resourceIndex.ID, string.Empty, null, null);
				if (!string.IsNullOrEmpty(resourceFile) && System.IO.File.Exists(resourceFile))
				{
					if (resourceIndex.ResourceType == ResourceType.Package)
					{
						ExpandCardPackage(resourceIndex);
						return;
					}
					item.FilePath = resourceFile;
					ResourceItemsSelectedEventArgs e = new ResourceItemsSelectedEventArgs(new List<ResourceItem>
					{
						item
					}, FileSource.LocalResources);
					OnResourceItemsSelected(e);
					UnSelectedResourceItemEventArgs unselectedArgs = new UnSelectedResourceItemEventArgs(item);
					OnUnSelectedResourceItem(unselectedArgs);
				}
				else
				{
					MessageBoxEx.Show(string.Format(((string)GlobalVariables.GetResourceByConfig("MessageBoxTip", "openFailed")).ToString(), resourceIndex.Title));
					UnSelectedResourceItemEventArgs unselectedArgs = new UnSelectedResourceItemEventArgs(item);
					OnUnSelectedResourceItem(unselectedArgs);
				}
			}
			else
			{
				DownloadManager.Instance.AddDownloadItem(new DownloadItem(item));
				UnSelectedResourceItemEventArgs e4 = new UnSelectedResourceItemEventArgs(item);
				OnUnSelectedResourceItem(e4);
			}
		}

		/// <summary>
		/// Pushes a LocalDir entry for the package, then loads its ResourceObjects on a worker,
		/// leaving out items flagged IsEBookNotSupportResource. With LocalDir on top and
		/// ResourceObjects listed, HandleFilter and HandleSort treat the list as package contents.
		/// </summary>
		private void ExpandCardPackage(ResourceIndex indexInfo)
		{
			if (IsBusy)
			{
				return;
			}
			IsBusy = true;
			HistoryDirItem item = new HistoryDirItem(indexInfo.Title, indexInfo, DirType.LocalDir, PageIndex);
			HistoryDirManager.PushDir(item);
			OnSortDesRefreshed(new System.EventArgs());
			RefleshCurrentPath();
			base.ViewThread = new Thread(delegate ()
			{
				try
				{
					RemotePager = false;
					ObservableCollection<ResourceItem> resourceItems = new ObservableCollection<ResourceItem>();
					ResourcePackage resourcePackage = ResourceAccess.GetResourcePackage(indexInfo, null);
					if (resourcePackage != null)
					{
						foreach (ResourceObject current in resourcePackage.Resources)
						{
							ResourceItem resourceItem = new ResourceItem(current);
							if (!resourceItem.IsEBookNotSupportResource)
							{
								resourceItems.Add(resourceItem);
							}
						}
						base.UIDispatcher.Invoke(delegate
						{
							ResourceItems = resourceItems;
							PageIndex = 0;
							IsBusy = false;
						});
					}
					else
					{
						MessageBoxEx.Show(((string)GlobalVariables.GetResourceByConfig("MessageBoxTip", "openFailed")).ToString());
						base.UIDispatcher.Invoke(delegate
						{
							IsBusy = false;
						});
					}
				}
				catch (System.Exception ex)
				{
					base.UIDispatcher.Invoke(delegate
					{
						IsBusy = false;
					});
					Logger.Log.Error("展开卡包错误 private void ExpandCardPackage(ResourceIndex indexInfo) Error[{0}].", ex.Message);
					MessageBoxEx.Show(((string)GlobalVariables.GetResourceByConfig("MessageBoxTip", "openFailed")).ToString());
				}
			});
			base.ViewThread.Start();
		}

		/// <summary>
		/// Goes through the dispatcher so workers can call it. At the root (no previous entry) a
		/// fixed root label is shown; otherwise the manager's CurrentShowDir is shown.
		/// </summary>
		private void RefleshCurrentPath()
		{
			base.UIDispatcher.Invoke(delegate
			{
				if (HistoryDirManager.PreviousDir != null)
				{
					CurrentPath = HistoryDirManager.CurrentShowDir;
				}
				else
				{
					CurrentPath = "校本资源";
				}
			});
			CommandManager.InvalidateRequerySuggested();
		}

		/// <summary>
		/// Back is available whenever an entry exists below the current one.
		/// </summary>
		public override bool CanBackDir()
		{
			bool result = HistoryDirManager.PreviousDir != null;
			return result;
		}

		/// <summary>
		/// Clears the busy flag, then shows the configured server-access failure message.
		/// </summary>
		private void PopErrMsg(string msg)
		{
			IsBusy = false;
			MessageBoxEx.Show(((string)GlobalVariables.GetResourceByConfig("MessageBoxTip", "accessServerResFailed")).ToString());
		}

		/// <summary>
		/// Replaces history with root and downloaded entries, so going back returns to the root.
		/// Query parameters keep the current sort and filter but have no book or unit, since
		/// neither entry holds one. Results are filtered again per item through
		/// IsResourceDownloaded.
		/// </summary>
		public override void DisplayDownloadedResouces()
		{
			if (!IsBusy)
			{
				CanFilter = true;
				CanSort = true;
				ContentType = ViewContentType.LocalResouces;
				RemotePager = false;
				HistoryDirManager.ClearHistory();
				HistoryDirItem item = new HistoryDirItem("校本资源", null, DirType.RootDir, PageIndex);
				HistoryDirManager.PushDir(item);
				HistoryDirItem downloadedDirItem = new HistoryDirItem("已下载资源", null, DirType.DownloadedDir, PageIndex);
				HistoryDirManager.PushDir(downloadedDirItem);
				OnSortDesRefreshed(new System.EventArgs());
				RefleshCurrentPath();
				ResourceQueryParams paras = GetQueryParas();
				int totalCount = 0;
				IsBusy = true;
				base.ViewThread = new Thread(delegate ()
				{
					List<ResourceIndex> downloadedResource = null;
					try
					{
						downloadedResource = ResourceAccess.GetDownloadedResource(ResourceCategory.School, paras, ref totalCount);
					}
					catch (System.Exception ex2)
					{
						IsBusy = false;
						Logger.Log.Error("云 DisplayDownloadedResoucesError[{0}].", ex2.Message);
						MessageBoxEx.Show(((string)GlobalVariables.GetResourceByConfig("MessageBoxTip", "accessServerResFailed")).ToString(), ((string)GlobalVariables.GetResourceByConfig("MessageBoxTip", "tipCaption")).ToString(), MessageBoxButton.OK, MessageBoxImage.Hand);
					}
					// A null result, from an error or an empty reply, clears the list instead of
					// leaving old items.
					if (downloadedResource == null)
					{
						base.UIDispatcher.Invoke(delegate
						{
							base.ResourceItems = new ObservableCollection<ResourceItem>();
							IsBusy = false;
						});
					}
					else
					{
						downloadedResource = GetDownloadResources(downloadedResource);
						ObservableCollection<ResourceItem> resourceItems = new ObservableCollection<ResourceItem>();
						resourceItems = GetResourceItems(downloadedResource);
						base.UIDispatcher.Invoke(delegate
						{
							RemotePager = false;
							base.ResourceItemsCount = totalCount;
							RefleshView(resourceItems);
							PageIndex = 0;
							IsBusy = false;
							CommandManager.InvalidateRequerySuggested();
						});
					}
				});
				base.ViewThread.Start();
			}
		}

		/// <summary>
		/// Keeps resources whose ID and category are reported downloaded, preserving order; an
		/// empty input gives an empty list.
		/// </summary>
		public List<ResourceIndex> GetDownloadResources(List<ResourceIndex> resources)
		{
			List<ResourceIndex> list = new List<ResourceIndex>();
			foreach (ResourceIndex resource in resources)
			{
				if (ResourceAccess.IsResourceDownloaded(resource.ID, resource.Category))
				{
					list.Add(resource);
				}
			}
			return list;
		}

		/// <summary>
		/// Null input gives an empty collection; null entries are logged and skipped.
		/// </summary>
		private ObservableCollection<ResourceItem> GetResourceItems(List<ResourceIndex> lstIndex)
		{
			ObservableCollection<ResourceItem> observableCollection = new ObservableCollection<ResourceItem>();
			if (lstIndex != null)
			{
				foreach (ResourceIndex item in lstIndex)
				{
					if (item == null)
					{
						Logger.Log.Error("Remote GetResourceItems item 值为NULL！");
						continue;
					}
					ResourceItem item2 = new ResourceItem(item);
					observableCollection.Add(item2);
				}
				return observableCollection;
			}
			return observableCollection;
		}

		/// <summary>
		/// Runs on its own thread, not ViewThread. For each item backed by a ResourceIndex, a
		/// resource still in use gets a failure message; otherwise its remote cache and thumbnail
		/// cache are deleted. Other items are skipped. Afterwards the downloaded list is reloaded
		/// and DelCompleted is raised, which also happens on the outer failure path.
		/// </summary>
		public override void DeleteResources(List<ResourceItem> resourceItemList)
		{
			if (IsBusy)
			{
				return;
			}
			Thread thread = new Thread(delegate ()
			{
				try
				{
					foreach (ResourceItem resourceItem in resourceItemList)
					{
						BusyMessage = "正在处理,请稍候...";
						base.UIDispatcher.Invoke(delegate
						{
							IsBusy = true;
						});
						ResourceIndex resourceIndex = null;
						if (resourceItem.SourceData is ResourceIndex)
						{
							resourceIndex = (resourceItem.SourceData as ResourceIndex);
							try
							{
								if (ResourceBeUsed(resourceIndex))
								{
									ShowDelFailedMsg(resourceItem);
								}
								else
								{
									ResourceAccess.DeleteRemotalCache(resourceIndex.ID, resourceIndex.Category);
									DataAccess.Instance.DelThumbCache(resourceIndex);
								}
							}
							catch (System.Exception ex2)
							{
								IsBusy = false;
								ShowDelFailedMsg(resourceItem);
								Logger.Log.Error("RemoteView DeleteResources(List<ResourceItem> resourceItemList) 删除项 Error1[{0}].", ex2.Message);
							}
						}
					}
					base.UIDispatcher.Invoke(delegate
					{
						IsBusy = false;
						DisplayDownloadedResouces();
					});
					if (DelCompleted != null)
					{
						DelCompleted(this, new DelCompletedArgs());
					}
				}
				catch (System.Exception ex)
				{
					Logger.Log.Error("RemoteView DeleteResources(List<ResourceItem> resourceItemList) Error2[{0}].", ex.Message);
					base.UIDispatcher.Invoke(delegate
					{
						IsBusy = false;
					});
					if (DelCompleted != null)
					{
						DelCompleted(this, new DelCompletedArgs());
					}
				}
			});
			thread.Start();
		}

		/// <summary>
		/// The pager's index is 0-based and server pages are 1-based, hence the +1. Only unit lists
		/// use RemotePager; other lists are paged locally by the base class.
		/// </summary>
		public override void HandlePager(int pageIndex, int pageSize)
		{
			if (RemotePager)
			{
				DisplayUnitContent(pageIndex + 1, pageSize);
			}
		}

		/// <summary>
		/// notPackageContents is true for an empty list or one whose first item is not a
		/// ResourceObject. On a unit list, a filter change re-queries from page 0 and returns null,
		/// so the base class does no client-side filtering. Example: All to Courseware on page 3
		/// gives DisplayUnitContent(1, PageSize) with Usages [Courseware].
		/// </summary>
		public override System.Predicate<object> HandleFilter(ResourceSelectionMode selectionMode, object filter)
		{
			bool notPackageContents = !(base.ResourceItems.Count > 0 && base.ResourceItems[0].SourceData is ResourceObject);
			int newPageIndex = (Filter != filter) ? 0 : PageIndex;
			if (notPackageContents || base.CurrentHistoryDir.DirType == DirType.UnitDir)
			{
				if (Filter != filter)
				{
					Filter = filter;
					if (HistoryDirManager.CurrentDir != null && HistoryDirManager.CurrentDir.DirType == DirType.UnitDir)
					{
						ReloadCurrentCourseResource(newPageIndex);
						PageIndex = newPageIndex;
						return null;
					}
					// The downloaded list is reloaded with the new filter, and the base predicate
					// is also returned.
					if (HistoryDirManager.CurrentDir != null && HistoryDirManager.CurrentDir.DirType == DirType.DownloadedDir)
					{
						DisplayDownloadedResouces();
						return base.HandleFilter(selectionMode, filter);
					}
				}
				return null;
			}
			return base.HandleFilter(selectionMode, filter);
		}

		/// <summary>
		/// Local content sorts in memory through the base class. Server-backed lists store the new
		/// mode and direction and re-query, returning null so no client sort runs. An unchanged
		/// sort returns null without reloading.
		/// </summary>
		public override SortDescriptionCollection HandleSort(ResourceItemSortMode sortMode, SortDirection direction)
		{
			bool notPackageContents = !(base.ResourceItems.Count > 0 && base.ResourceItems[0].SourceData is ResourceObject);
			if (notPackageContents || base.CurrentHistoryDir.DirType == DirType.UnitDir)
			{
				if (ContentType == ViewContentType.LocalResouces)
				{
					return base.HandleSort(sortMode, direction);
				}
				if (SortMode == sortMode && base.SortDirection == direction)
				{
					return null;
				}
				SortMode = sortMode;
				base.SortDirection = direction;
				ReloadCurrentCourseResource();
				return null;
			}
			if (ContentType == ViewContentType.LocalResouces)
			{
				return base.HandleSort(sortMode, direction);
			}
			return null;
		}

		/// <summary>
		/// -999 means keep the current PageIndex. The 0-based index becomes a 1-based page. Nothing
		/// reloads while busy or when the top entry is not a unit, though ContentType is still
		/// reset when not busy.
		/// </summary>
		private void ReloadCurrentCourseResource(int pageIndex = -999)
		{
			if (!IsBusy)
			{
				int index = (pageIndex != -999) ? pageIndex : PageIndex;
				ContentType = ViewContentType.AllResouces;
				if (HistoryDirManager.CurrentDir != null && HistoryDirManager.CurrentDir.DirType == DirType.UnitDir)
				{
					DisplayUnitContent(index + 1, PageSize);
				}
			}
		}

		public override void Dispose()
		{
			base.Dispose();
		}
	}
}
