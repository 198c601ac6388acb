-- Tables of UserTrackData.dat, as the SQL of UserTrackingDB reads and writes them.
-- Applied by the tracking host where the database file is new.
CREATE TABLE IF NOT EXISTS [ProductInfo] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [ClientSN] TEXT, [SessionID] TEXT, [RegisterTime] TEXT, [FirstUseTime] TEXT,
    [ProductID] TEXT, [ProductVersion] TEXT, [ProductBranch] TEXT, [ServerAddress] TEXT,
    [Village] TEXT, [Province] TEXT, [City] TEXT, [School] TEXT, [Class] TEXT, [Grade] TEXT,
    [Status] INTEGER NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS [ClientHardwareInfo] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [ClientSN] TEXT, [DongleSN] TEXT, [SoftwareSN] TEXT, [ComputerInfo] TEXT,
    [CPUSN] TEXT, [HarddiskSN] TEXT, [MACAddr] TEXT,
    [Status] INTEGER NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS [ClientSoftwareInfo] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [ClientSN] TEXT, [Software] TEXT, [InstallPath] TEXT, [Version] TEXT,
    [Status] INTEGER NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS [UserSession] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [ClientSN] TEXT, [SessionID] TEXT, [Operation] INTEGER, [StartTime] TEXT, [EndTime] TEXT,
    [ApplicationID] TEXT, [UserName] TEXT, [Grade] TEXT, [Subject] TEXT, [BookCode] TEXT, [Data] TEXT);
CREATE TABLE IF NOT EXISTS [FeatureTrack] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [ClientSN] TEXT, [SessionID] TEXT, [TimeStamp] TEXT, [ApplicationID] TEXT,
    [UserName] TEXT, [Module] TEXT, [Action] TEXT, [Data] TEXT);
CREATE TABLE IF NOT EXISTS [FileUsage] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [ClientSN] TEXT, [SessionID] TEXT, [TimeStamp] TEXT, [ApplicationID] TEXT, [Module] TEXT,
    [FileId] TEXT, [FileCategory] INTEGER, [FileType] TEXT, [FileUsage] TEXT, [Operation] INTEGER);
CREATE TABLE IF NOT EXISTS [FileIndexInfo] (
    [Id] INTEGER PRIMARY KEY,
    [Grade] TEXT, [Subject] TEXT, [Volumn] TEXT, [Publisher] TEXT, [BookCode] TEXT,
    [RefField1] TEXT, [RefField2] TEXT);
CREATE TABLE IF NOT EXISTS [ExceptionData] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [ClientSN] TEXT, [SessionID] TEXT, [TimeStamp] TEXT, [ApplicationID] TEXT, [StackTrace] TEXT);
CREATE TABLE IF NOT EXISTS [UserTrackFile] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [ClientSN] TEXT, [SessionID] TEXT, [ApplicationID] TEXT, [UserName] TEXT,
    [FileLocation] TEXT, [FileType] TEXT, [Data] TEXT, [Offset] INTEGER NOT NULL DEFAULT 0);
