using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using AdvancedSurfaceTool;
using ComponentBase;
using ComponentFactory;
using ComponentInterface;
using EBookLib;
using EngineServiceClient;
using FocusHotspotExporter;
using Model;
using NewResourceThumbnail;
using ResourceIO;
using UserTrackService;
using Path = System.IO.Path;

namespace EBook
{
    /// <summary>
    /// The main window: the resource browser beside a book page. What the browser raises is opened on the page.
    /// </summary>
    public partial class MainWindow : Window
    {
        private ResourcePanel resourcePanel;
        private USBDeviceWatcher usbWatcher;
        private Book book;
        private BookPageInfo pageInfo;
        private BookPageGenerator generator;
        private readonly CacheBitmap pageBitmaps = new CacheBitmap(4);
        private SurfaceControl surface;

        public MainWindow()
        {
            InitializeComponent();
            Loaded += MainWindow_Loaded;
            BookMenu.UnitSelected += (s, e) => OpenPage(e.PageIndex);
            Closing += (s, e) => LeavePage();
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            IntPtr handle = new WindowInteropHelper(this).Handle;
            resourcePanel = new ResourcePanel(handle);
            resourcePanel.ResourceItemsSelected += ResourcePanel_ResourceItemsSelected;
            resourcePanel.AllDownloadedCompleted += (s, args) => Dispatcher.BeginInvoke(new Action(() => OpenDownloaded(args.Files)));
            resourcePanel.SongAreaDisplay += (s, args) => OpenSongCard(args.Song);
            resourcePanel.OnDeleteResources += (s, args) => resourcePanel.DeleteResources(args.Items);
            resourcePanel.Closed += (s, args) => resourcePanel.Visibility = Visibility.Collapsed;
            // The browser's list needs a finite size, and its open animation scales about the middle of it.
            resourcePanel.Width = 560;
            resourcePanel.Height = ResourceHost.ActualHeight;
            resourcePanel.MoreResourcesDisplay += (s, args) => OpenMoreResources();
            ResourceHost.Children.Add(resourcePanel);
            BookMenu.UnitSelected += (s, args) => resourcePanel.EbookCourseCatalogSynchTrigger.SetCourseCatalog(book, BookMenu.CurrentUnit);
            BookChooser.ItemsSource = ResourceAccess.GetInstalledBookList();
            // An evaluation card asks for the licence dongle before it opens.
            AddHandler(BaseControl.CheckDongleStateEvent, new CheckDongleStateEventHandler((s, args) => CheckDongle()));

            // A U-disk plugged in or removed refreshes the browser's drive list.
            usbWatcher = new USBDeviceWatcher(handle);
            usbWatcher.DriveListChangedEvent += (s, args) => Dispatcher.Invoke(new Action(() =>
            {
                resourcePanel.RefreshDriveList(usbWatcher.DriveList);
                // The last U-disk pulled: the browser leaves the U-disk view.
                if (resourcePanel.DriveList.Count == 0)
                {
                    resourcePanel.RemoveUSBDrive();
                }
            }));
            resourcePanel.RefreshDriveList(usbWatcher.DriveList);

            GlobalVariables.SetPanel(PageHost);
            BookPageGenerator.InitiateData();
            // What the page's widgets raise in the edit mode.
            PageHost.AddHandler(BaseControl.ClickedEvent, new WidgetClickedHandler(Widget_Clicked));
            PageHost.AddHandler(BaseControl.DataChangedEvent, new WidgetDataChanagedHandler((s, args) => pageInfo.Save()));
            PageHost.AddHandler(BaseControl.DeletingEvent, new WidgetDeletingChanagedHandler(Widget_Deleting));
            resourcePanel.Open();
        }

        private void ResourcePanel_ResourceItemsSelected(object sender, ResourceItemsSelectedEventArgs e)
        {
            foreach (ResourceItem item in e.ResourceItems)
            {
                var index = item.SourceData as ResourceIndex;
                if (index != null && index.ResourceType == ResourceType.EBook)
                {
                    OpenBook(ResourceAccess.GetEBookInfo(index.Code));
                }
                else if (!string.IsNullOrEmpty(item.FilePath))
                {
                    // A card (.scard) becomes an UnknownCard widget: CardReader reads it and
                    // AdvancedCardCreator loads its card when it opens.
                    OpenFile(item.FilePath, item.Name);
                }
                else if (item.SourceData is FileInfo)
                {
                    OpenFile(((FileInfo)item.SourceData).FullName);
                }
                else if (item.SourceData is ResourceObject)
                {
                    // A card inside a package is its folder there: packed into a card file of its own (.scard).
                    var card = (ResourceObject)item.SourceData;
                    OpenFile(ResourceAccess.PackResourceFiles(null, card.IndexInfo, card.LocalFilePath, false));
                }
                else if (item.SourceData is VirLib.Model.Resource)
                {
                    var lab = (VirLib.Model.Resource)item.SourceData;
                    AddWidget(lab.Package + "|" + lab.StartFile, WidgetType.VirLabResource);
                }
                else if (item.SourceData is WhiteboardModel.Poem)
                {
                    AddWidget(((WhiteboardModel.Poem)item.SourceData).PoemName, WidgetType.Poem);
                }
            }
        }

        /// <summary>
        /// A zip or card package opens in its panel (titled with the item's name, else the file's), any other file
        /// goes on the page.
        /// </summary>
        private void OpenFile(string file, string title = null)
        {
            if (!OpenPackagePanel(file, title ?? Path.GetFileName(file)))
            {
                AddWidget(file, FileExtInfo.GetWidgetTypeByExt(Path.GetExtension(file)));
            }
        }

        /// <summary>
        /// What the download queue finished is opened as a chosen file is, then recorded as opened and tracked.
        /// </summary>
        private void OpenDownloaded(List<WhiteboardModel.FileItemInfo> files)
        {
            foreach (var file in files)
            {
                OpenFile(file.FilePath);
            }
            resourcePanel.RecordOpenedFile(files);
            resourcePanel.FeatureTrackDownloadedResUsingData(files);
        }

        /// <summary>
        /// The music area's song card, on the server that the setting names, for the grade and book version chosen.
        /// </summary>
        private void OpenSongCard(WhiteboardModel.Song song)
        {
            dynamic card = AdvancedCardCreator.Instance.NewCard(AdvancedCardType.SongCard.ToString());
            if (card != null)
            {
                card.IhouSource = WhiteboardModel.GlobalVariables.Instance.IhouServerUrl;
                card.SetSourceUriInfoByGrade(song.Grade, song.BookVer);
                new Window { Owner = this, Content = card }.Show();
            }
        }

        /// <summary>
        /// The engine manager says whether the licence dongle is present; no manager, no dongle.
        /// </summary>
        private static void CheckDongle()
        {
            var engine = EngineSvcClient.Instance.GetEngine();
            GlobalVariables.IsDongleSuccess = engine != null && engine.CheckDongleExist();
        }

        private void BtnOpenResourcePanel_Click(object sender, RoutedEventArgs e)
        {
            resourcePanel.Open();
        }

        /// <summary>
        /// An installed book chosen in the chooser opens at its first page.
        /// </summary>
        private void BookChooser_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OpenBook(ResourceAccess.GetEBookInfo(((Book)BookChooser.SelectedItem).IndexInfo.Code));
        }

        private void OpenBook(Book value)
        {
            if (value == null)
            {
                return;
            }
            book = value;
            BookMenu.BookCode = book.IndexInfo.Code;
            resourcePanel.BookTitle = book.IndexInfo.Title;
            OpenPage(0);
            resourcePanel.EbookCourseCatalogSynchTrigger.SetCourseCatalog(book, null);
        }

        private void OpenPage(int pageIndex)
        {
            if (book == null)
            {
                return;
            }
            LeavePage();
            BtnEdit.IsChecked = false;
            if (pageInfo != null && pageInfo.Book != book)
            {
                // Another book: its pages' images are not the cached ones.
                pageBitmaps.Clear();
            }
            pageInfo = BookPageInfo.Open(book, pageIndex);

            var page = new BookPageControl(pageInfo, ReadLanguage.Single) { Width = PageHost.ActualWidth, Height = PageHost.ActualHeight };
            page.AddHandler(Hotspot.HotspotClickedEvent, new HotspotClickedHandler((s, e) => PlayHotspot((Hotspot)e.OriginalSource, HotspotState.Normal)));
            page.AddHandler(Hotspot.HotspotPlayBtnClickedEvent, new HotspotPlayBtnClickedHandler((s, e) => PlayHotspot((Hotspot)e.OriginalSource, e.State)));
            // The page image: at once when cached, otherwise CacheBitmap sets it once loaded.
            pageBitmaps.SetCurrentIndex(pageIndex);
            BitmapImage bitmap = pageBitmaps.LoadBitmap(page, book, pageInfo, false);
            if (bitmap != null)
            {
                page.Background = new ImageBrush(bitmap);
            }
            PageHost.Children.Clear();
            if (pageInfo.ControlInfo != null)
            {
                var hotspots = new HotspotControl(page);
                hotspots.Children.Add(page);
                PageHost.Children.Add(hotspots);
            }
            else
            {
                PageHost.Children.Add(page);
            }

            generator = new BookPageGenerator(page);
            generator.SetPage(pageInfo);
            generator.LoadPage();
            BookMenu.CurrentBookPageIndex = pageIndex;
        }

        /// <summary>
        /// A hotspot plays the sound its page gave it (HotspotAudioPath); one without a sound only shows its state.
        /// The toolbar's play button passes the hotspot's state: a playing hotspot pauses, a paused one goes on.
        /// </summary>
        private void PlayHotspot(Hotspot hotspot, HotspotState state)
        {
            if (state == HotspotState.Playing)
            {
                hotSpotPlayer.Pause();
            }
            else if (state == HotspotState.Pause && hotSpotPlayer.Hotspot == hotspot)
            {
                hotSpotPlayer.Play();
            }
            else if (!string.IsNullOrEmpty(hotspot.HotspotAudioPath))
            {
                hotSpotPlayer.Play(hotspot, hotspot.HotspotAudioPath);
            }
        }

        /// <summary>
        /// Leaving the open page (for another, or on exit): its widgets and the hotspot sound stop
        /// on ChangePageMessage, and what they changed in the page's model is saved.
        /// </summary>
        private void LeavePage()
        {
            if (generator == null)
            {
                return;
            }
            generator.GetSubject().Message = new ChangePageMessage(this);
            generator.NotifyObserver();
            pageInfo.Save();
            generator.UnloadPage();
        }

        /// <summary>
        /// A widget file (or a poem, or a card, .scard) goes on the open page through WidgetFactory.
        /// </summary>
        private void AddWidget(string file, WidgetType widgetType)
        {
            if (pageInfo == null || generator == null)
            {
                return;
            }
            GroupUIInfo group = new WidgetFactory(pageInfo).Create(file, widgetType, new Point(PageHost.ActualWidth / 3, PageHost.ActualHeight / 3));
            if (group != null)
            {
                generator.NewWidget(group);
                ShowEditing();
                pageInfo.Save();
            }
        }

        /// <summary>
        /// The page's edit mode, on and off: hotspots ignore clicks while it is on, and no widget stays selected.
        /// </summary>
        private void BtnEdit_Changed(object sender, RoutedEventArgs e)
        {
            BookPageControl.IsEditingMode = BtnEdit.IsChecked == true;
            SelectionService.Instance.ClearSelection();
            ShowEditing();
        }

        /// <summary>
        /// Each widget of the open page shows the edit mode: its move thumb and name, and once selected its resize chrome.
        /// </summary>
        private void ShowEditing()
        {
            if (generator != null)
            {
                generator.Ctrls.ForEach(ctrl => ctrl.IsEditing = BookPageControl.IsEditingMode);
            }
        }

        /// <summary>
        /// A widget pressed in the edit mode is the one selected, and takes the keyboard focus so that the Delete key
        /// reaches its command binding.
        /// </summary>
        private void Widget_Clicked(object sender, RoutedEventArgs e)
        {
            var widget = (BaseControl)e.OriginalSource;
            SelectionService.Instance.SelectOne(widget);
            widget.Focus();
        }

        /// <summary>
        /// The Delete key on a widget in the edit mode takes it off the page and out of the page's model, and saves the page.
        /// </summary>
        private void Widget_Deleting(object sender, RoutedEventArgs e)
        {
            var widget = e.OriginalSource as IBaseControl;
            if (widget != null && widget.IsEditing)
            {
                generator.RemoveWidget(widget);
                pageInfo.Save();
            }
        }

        /// <summary>
        /// A zip opens in 029's ZipPanel, a card package (.card) in its CardPackagePanel, whatever brought it; false for
        /// anything else.
        /// </summary>
        private bool OpenPackagePanel(string file, string title)
        {
            string ext = string.IsNullOrEmpty(file) ? string.Empty : Path.GetExtension(file).ToLower();
            if (ext == ".zip")
            {
                ShowPanel(new ZipPanel(file), title);
            }
            else if (ext == ".card")
            {
                ShowPanel(new CardPackagePanel(file), title);
            }
            return ext == ".zip" || ext == ".card";
        }

        /// <summary>
        /// The browser's "more resources" opens 029's search panel, empty: its keywords come from handwriting.
        /// </summary>
        private void OpenMoreResources()
        {
            ShowPanel(new ResourceSearchPanelForWhiteboard(), string.Empty);
        }

        /// <summary>
        /// A browser panel in a window of its own; what it raises is opened on the page as the browser's choices are.
        /// </summary>
        private void ShowPanel(ResourcePanelBase panel, string title)
        {
            var window = new Window { Title = title, Content = panel, Owner = this, Width = 480, Height = 640, ShowInTaskbar = false };
            panel.ResourceItemsSelected += ResourcePanel_ResourceItemsSelected;
            panel.Closed += (s, e) => window.Close();
            window.Show();
        }

        /// <summary>
        /// The spotlight tool (040) over the page; its clip button captures a card (Surface_ReadCardCliped).
        /// </summary>
        private void BtnSpotlight_Click(object sender, RoutedEventArgs e)
        {
            if (surface == null)
            {
                surface = new SurfaceControl();
                surface.ReadCardCliped += Surface_ReadCardCliped;
                surface.ScreenShotStart += Surface_ScreenShotStart;
                AddHandler(Hotspot.HotspotClipStartEvent, new HotspotClipStartHandler((s, args) =>
                    UserTracking.Instance.FeatureTrack(EnumApplicationId.EBook, TrackMoodule.EBookApp, TrackAction.UseReadCard, string.Empty)));
                AddHandler(Hotspot.HotspotClipCompletedEvent, new HotspotClipCompletedHandler(Page_HotspotClipCompleted));
            }
            surface.BeginShow(LayoutRoot, PageHost);
        }

        /// <summary>
        /// The spotlight tool's clip (in PageHost's coordinates): the page's hotspots inside it, with the sounds the
        /// page gave them, and the clip's image go out in the hotspot clip events; the card package written for them
        /// (IsoPath) opens in its panel.
        /// </summary>
        private void Surface_ReadCardCliped(object sender, FocusClipStartEventArgs e)
        {
            Rect clip = Rect.Intersect(e.ClipRect, new Rect(PageHost.RenderSize));
            surface.IsEnableScreenShot = true;
            if (pageInfo == null || clip.Width < 1 || clip.Height < 1)
            {
                return;
            }
            Shape area = e.ClipShape == FocusAreaShape.Ellipse ? (Shape)new Ellipse() : new Rectangle();
            area.Width = clip.Width;
            area.Height = clip.Height;
            PageHost.RaiseEvent(new HotspotClipStartEventArgs(area, Hotspot.HotspotClipStartEvent, PageHost));

            var hotSpots = new List<HotSpot>();
            foreach (Hotspot hotspot in Hotspot.AllHotspots.Where(h => h.AreaShape != null && h.AreaShape.IsDescendantOf(PageHost) && File.Exists(h.HotspotAudioPath)))
            {
                Matrix toClip = ((Transform)hotspot.AreaShape.TransformToVisual(PageHost)).Value;
                toClip.Translate(-clip.X, -clip.Y);
                Geometry geometry = hotspot.AreaShape.RenderedGeometry.Clone();
                geometry.Transform = new MatrixTransform(toClip);
                if (new Rect(clip.Size).Contains(geometry.Bounds))
                {
                    hotSpots.Add(new HotSpot(geometry, hotspot.HotspotAudioPath, Panel.GetZIndex(hotspot.AreaShape)));
                }
            }
            var completed = new HotspotClipCompletedEventArgs(RenderPage(clip), hotSpots, Hotspot.HotspotClipCompletedEvent, PageHost);
            PageHost.RaiseEvent(completed);
            if (!string.IsNullOrEmpty(completed.IsoPath))
            {
                OpenFile(completed.IsoPath);
            }
        }

        /// <summary>
        /// The spotlight tool's screenshot (✂): the focus area's picture goes on the page as an image widget, then the
        /// tool, masked while it was taken, is shown and enabled again.
        /// </summary>
        private void Surface_ScreenShotStart(object sender, ScreenShotStartEventArgs e)
        {
            string image = Path.Combine(DirectoryStructure.EBookTempPath, "ScreenShot", Guid.NewGuid() + ".png");
            Directory.CreateDirectory(Path.GetDirectoryName(image));
            File.WriteAllBytes(image, e.ImageBytes);
            OpenFile(image);
            surface.HideMask();
            surface.IsEnableScreenShot = true;
        }

        /// <summary>
        /// The page as shown, cut to the clip.
        /// </summary>
        private System.Drawing.Bitmap RenderPage(Rect clip)
        {
            var page = new RenderTargetBitmap((int)PageHost.ActualWidth, (int)PageHost.ActualHeight, 96, 96, PixelFormats.Pbgra32);
            page.Render(PageHost);
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(new CroppedBitmap(page, new Int32Rect((int)clip.X, (int)clip.Y, (int)clip.Width, (int)clip.Height))));
            var stream = new MemoryStream();
            encoder.Save(stream);
            return new System.Drawing.Bitmap(stream);
        }

        /// <summary>
        /// A clipped card is written by 014's exporter: the clip's image and copies of the hotspots' sounds in a folder
        /// of their own (the exporter converts and deletes the sounds it is given), the package beside that folder.
        /// </summary>
        private void Page_HotspotClipCompleted(object sender, HotspotClipCompletedEventArgs e)
        {
            string folder = Path.Combine(DirectoryStructure.EBookTempPath, "ReadCard", Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            string image = Path.Combine(folder, "page.png");
            e.CardImage.Save(image, System.Drawing.Imaging.ImageFormat.Png);
            for (int i = 0; i < e.HotSpots.Count; i++)
            {
                string copy = Path.Combine(folder, i + Path.GetExtension(e.HotSpots[i].Audio));
                File.Copy(e.HotSpots[i].Audio, copy, true);
                e.HotSpots[i].Audio = copy;
            }
            string title = string.Format("{0} {1}", book.IndexInfo.Title, pageInfo.PageIndex + 1);
            bool mp3ToWav = e.HotSpots.All(spot => Path.GetExtension(spot.Audio).ToLower() == ".mp3");
            bool saved = FocusHotspotExport.SaveFocusResource(e.HotSpots, image, new Size(e.CardImage.Width, e.CardImage.Height),
                folder, folder + ".card", title, ResourceType.EBookSlice, mp3ToWav);
            UserTracking.Instance.FeatureTrack(EnumApplicationId.EBook, TrackMoodule.EBookApp, TrackAction.ReadCardCount, saved ? TrackResult.Success : TrackResult.Failed);
            if (saved)
            {
                e.IsoPath = folder + ".card";
            }
        }
    }
}
