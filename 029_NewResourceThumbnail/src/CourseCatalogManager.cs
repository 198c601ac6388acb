/*
 * Holds the current course catalog selection (grade, subject, volume, book and unit) in one lazily
 * created shared instance. It relays changes between a catalog control, an ebook sync proxy and
 * one registered handler. RegisterService must run before the sync methods or the handlers,
 * because they all use the control and proxy it stores. Changes from the control are stored and
 * re-raised with the control as sender. Changes from the ebook side or from the Synth methods push
 * grade, subject and volume into the control on its dispatcher thread, store the selection and
 * raise with the proxy as sender.
 */
using Model;
using System;
using WhiteboardModel;

namespace NewResourceThumbnail
{
	public sealed class CourseCatalogManager
	{
		/// <summary>
		/// Created on the first read of CourseCatalog and returned on every later read.
		/// </summary>
		private static CourseCatalogManager _courseCatalog;

		private CourseCatalogCtrl _courseCatalogCtrl;

		private EbookCourseCatalogSynch _ebookCourseCatalogSynchTrigger;

		private CatalogInfo _currentCourseCatalogInfo;

		private ResourceCategory _resourceCategory;

		/// <summary>
		/// These library and catalog objects start empty and are only exposed through properties;
		/// nothing in this class fills them.
		/// </summary>
		private BookLibraryInfo _schoolBookLibrary = new BookLibraryInfo();

		private BookLibraryInfo _remoteBookLibrary = new BookLibraryInfo();

		private CatalogInfo _schoolCatalogInfo = new CatalogInfo();

		private CatalogInfo _remoteCatalogInfo = new CatalogInfo();

		/// <summary>
		/// Holds the single handler given to RegisterService, so a later call replaces it rather
		/// than adding to it. It is passed by ref to Raise.
		/// </summary>
		private EventHandler<CourseCatalogChangedEventArgs> CourseCatalogChanged;

		public static CourseCatalogManager CourseCatalog
		{
			get
			{
				if (_courseCatalog == null)
				{
					_courseCatalog = new CourseCatalogManager();
				}
				return _courseCatalog;
			}
		}

		public CatalogInfo CurrentCourseCatalogInfo => _currentCourseCatalogInfo;

		public ResourceCategory CurrentResourceCategory => _resourceCategory;

		public BookLibraryInfo SchoolBookLibraryInfo => _schoolBookLibrary;

		public BookLibraryInfo RemoteBookLibraryInfo => _remoteBookLibrary;

		public CatalogInfo SchoolCatalogInfo => _schoolCatalogInfo;

		public CatalogInfo RemoteCatalogInfo => _remoteCatalogInfo;

		/// <summary>
		/// Starts from DataAccess's whole grade, subject and volume and its empty book and unit, so
		/// CurrentCourseCatalogInfo has a value before any change arrives.
		/// </summary>
		public CourseCatalogManager()
		{
			Grade wholeGrade = DataAccess.Instance.WholeGrade;
			Subject wholeSubject = DataAccess.Instance.WholeSubject;
			Volumn wholeVolumn = DataAccess.Instance.WholeVolumn;
			BookIndex emptyBookIndex = DataAccess.Instance.EmptyBookIndex;
			Unit emptyUnit = DataAccess.Instance.EmptyUnit;
			_currentCourseCatalogInfo = new CatalogInfo(wholeGrade, wholeSubject, wholeVolumn, emptyBookIndex, emptyUnit);
		}

		/// <summary>
		/// Subscribes this manager to both the control's and the proxy's change events; every other
		/// instance method depends on the objects stored here.
		/// </summary>
		public void RegisterService(CourseCatalogCtrl pnlCourseCatalog, EbookCourseCatalogSynch synchProxy, EventHandler<CourseCatalogChangedEventArgs> courseCatalogChanged)
		{
			_courseCatalogCtrl = pnlCourseCatalog;
			_ebookCourseCatalogSynchTrigger = synchProxy;
			_courseCatalogCtrl.CourseCatalogChanged += CourseCatalogChangedHandler;
			_ebookCourseCatalogSynchTrigger.CourseCatalogChanged += EbookCourseCatalogChangedHandler;
			CourseCatalogChanged = courseCatalogChanged;
		}

		/// <summary>
		/// Rebuilds the selection from GlobalVariables' current book and unit and looks up grade,
		/// subject and volume by the book code. Any exception, for example when there is no current
		/// book, is logged, and the stored selection is left unchanged.
		/// </summary>
		public void SynthToEbookCatalog()
		{
			try
			{
				CourseCatalogChangedEventArgs args = new CourseCatalogChangedEventArgs();
				CatalogInfo catalogInfo = new CatalogInfo();
				catalogInfo.BookInfo = GlobalVariables.Instance.CurrentBook.IndexInfo;
				catalogInfo.Unit = GlobalVariables.Instance.CurrentUnit;
				catalogInfo.Grade = DataAccess.Instance.GetGradeByBookCode(catalogInfo.BookInfo.Code);
				catalogInfo.Subject = DataAccess.Instance.GetSubjectByBookCode(catalogInfo.BookInfo.Code);
				catalogInfo.Volumn = DataAccess.Instance.GetVolumnByBookCode(catalogInfo.BookInfo.Code);
				args.CatalogInfo = catalogInfo;
				// Invoke is synchronous, so the control shows the new grade, subject and volume
				// before the selection is stored and listeners run; book and unit are not pushed
				// to the control.
				_courseCatalogCtrl.Dispatcher.Invoke((Action)delegate
				{
					_courseCatalogCtrl.CurrentGrade = args.CatalogInfo.Grade;
					_courseCatalogCtrl.CurrentSubject = args.CatalogInfo.Subject;
					_courseCatalogCtrl.CurrentVolumn = args.CatalogInfo.Volumn;
				});
				_currentCourseCatalogInfo = catalogInfo;
				// The sender is the sync proxy, the same as in EbookCourseCatalogChangedHandler.
				args.Raise(_ebookCourseCatalogSynchTrigger, ref CourseCatalogChanged);
			}
			catch (Exception err)
			{
				Logger.Log.Error("同步资源失败,可能原因:网络受限,资源中心服务器故障! SynthToEbookCatalog Error[{0}].", err.Message);
			}
		}

		/// <summary>
		/// Ignores args that lack grade, subject or volume. Unlike SynthToEbookCatalog, it stores
		/// the selection before updating the control.
		/// </summary>
		public void SynthCatalog(CourseCatalogChangedEventArgs args)
		{
			try
			{
				if (args != null && args.CatalogInfo != null && args.CatalogInfo.Grade != null && args.CatalogInfo.Subject != null && args.CatalogInfo.Volumn != null)
				{
					_currentCourseCatalogInfo = args.CatalogInfo;
					_courseCatalogCtrl.Dispatcher.Invoke((Action)delegate
					{
						_courseCatalogCtrl.CurrentGrade = args.CatalogInfo.Grade;
						_courseCatalogCtrl.CurrentSubject = args.CatalogInfo.Subject;
						_courseCatalogCtrl.CurrentVolumn = args.CatalogInfo.Volumn;
					});
					args.Raise(_ebookCourseCatalogSynchTrigger, ref CourseCatalogChanged);
				}
			}
			catch (Exception err)
			{
				Logger.Log.Error("同步资源失败,可能原因:网络受限,资源中心服务器故障! SynthToEbookCatalog Error[{0}].", err.Message);
			}
		}

		public void ReCheckdItems()
		{
			try
			{
				_courseCatalogCtrl.ReCheckedItems();
			}
			catch (Exception ex)
			{
				Logger.Log.Error("CourseCatelogManager::ReCheckedItems Error[{0}]", ex.Message);
			}
		}

		/// <summary>
		/// The control already shows this selection, so it is only stored and re-raised with the
		/// original sender.
		/// </summary>
		private void CourseCatalogChangedHandler(object sender, CourseCatalogChangedEventArgs args)
		{
			_currentCourseCatalogInfo = args.CatalogInfo;
			args.Raise(sender, ref CourseCatalogChanged);
		}

		/// <summary>
		/// Has no try/catch, so exceptions from the dispatcher call or from listeners reach whoever
		/// raised the proxy's event.
		/// </summary>
		private void EbookCourseCatalogChangedHandler(object sender, CourseCatalogChangedEventArgs args)
		{
			_courseCatalogCtrl.Dispatcher.Invoke((Action)delegate
			{
				_courseCatalogCtrl.CurrentGrade = args.CatalogInfo.Grade;
				_courseCatalogCtrl.CurrentSubject = args.CatalogInfo.Subject;
				_courseCatalogCtrl.CurrentVolumn = args.CatalogInfo.Volumn;
			});
			_currentCourseCatalogInfo = args.CatalogInfo;
			args.Raise(_ebookCourseCatalogSynchTrigger, ref CourseCatalogChanged);
		}
	}
}
