/*
 * Declares the enumerations for resource item kinds, filtering, sorting, selection modes, search
 * progress, directory and view categories, resource positions, search steps, and download and USB
 * states. Values are numbered from zero in declaration order.
 */
namespace NewResourceThumbnail
{
    public enum ResourceItemType { File, Directory }

    public enum BaseResourceType { Poem, Matts, EnWord }

    public enum ResourceItemFilter { All, Courseware, CardPackage, Material, Dictionary, Poem, VirExpriment }

    public enum ResourceItemSortMode { Default, ByName, BySize, ByCreationTime, ByModifyTime, ByExtension }

    public enum SortDirection { ASC, DESC }

    public enum ResourceSelectionMode { Single, Multi, MultiOpen, MultiDownload, MultiDelete, Auto, All, AllByCurTab, AllByCurAndOtherTab }

    public enum SearchState { None, Prepare, Queueing, Searching, PartComplete, Complete, Error, Aborted }

    public enum DirType { RootDir, BookDir, UnitDir, LocalDir, DownloadedDir, CardPackage, ImportResourcesDir }

    public enum ViewCategory { MyNetworkDisk, SchoolResource, RegionResource, ProvinceResource, PresetResources, Cloud, Poem, VirtualExperiment, Demo, DownLoaded, UDisk }

    public enum ViewContentType { AllResouces, LocalResouces }

    /// <summary>
    /// Search bounds; the step chains parse "Unit", "Book", "Subject" and "Other" into these.
    /// </summary>
    public enum ResourceBound { Undefined, Unit, Book, Subject, Other }

    /// <summary>
    /// Each of NetDrive, School, Regional, Province and Remote has a matching Downloaded value.
    /// </summary>
    public enum ResourcePosition { Demo, Milefen, NetDrive, School, Regional, Province, Remote, DownloadedNetDrive, DownloadedSchool, DownloadedRegional, DownloadedProvince, DownloadedRemote }

    /// <summary>
    /// A step's name is the class name of its search view (looked up by ToString()).
    /// </summary>
    public enum Steps
    {
        /// <summary>
        /// The steps run from SearchStartView to SearchEndView, and the Unit, Book, Subject and
        /// Other views come after the source views.
        /// </summary>
        SearchStartView, SearchBaseView, SearchUDiskView, SearchDemoView, SearchDownloadedNetDriveView, SearchNetDriveView,
        SearchMilefenView, SearchDownloadedSchoolView, SearchDownloadedRegionalView, SearchDownloadedProvinceView,
        SearchDownloadedRemoteView, SearchSchoolView, SearchRegionalView, SearchProvinceView, SearchRemoteView,
        SearchUnitView, SearchBookView, SearchSubjectView, SearchOtherView, SearchEndView
    }

    /// <summary>
    /// DownloadItem starts in WaitingForDownload, and its methods set Downloading,
    /// DownloadCompleted and Error; DownloadingPanel's button cancels in WaitingForDownload or
    /// Downloading and deletes in any other state.
    /// </summary>
    public enum DownloadState { WaitingForDownload, Start, Downloading, DownloadCompleted, Error, Cancel }

    public enum USBState { Arrival, Removed }

    enum VirtualDirectoryType { }

    enum VirtualFolderType { }
}
