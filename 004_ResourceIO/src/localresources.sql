CREATE TABLE IF NOT EXISTS Resources (
    ID NCHAR(64) NOT NULL,
    Code NCHAR(64),
    PackageCode NCHAR(64),
    Version NCHAR(32),
    CreateTime DATETIME,
    LastModified DATETIME,
    ResourceType NCHAR(8),
    Category NCHAR(8) NOT NULL,
    Usage NCHAR(8),
    Title NVARCHAR(256),
    Keywords NVARCHAR(512),
    Author NVARCHAR(64),
    Grade NCHAR(32),
    Subject NCHAR(32),
    Volumn NCHAR(32),
    Publisher NCHAR(32),
    Book NCHAR(64),
    Unit NCHAR(64),
    Course NCHAR(64),
    Size INT,
    Description NTEXT,
    ResourceFile NCHAR(256),
    Checksum NCHAR(64),
    PRIMARY KEY (ID, Category)
);
CREATE TABLE IF NOT EXISTS ResourceKeywords (
    ID NCHAR(64) NOT NULL,
    Keyword NVARCHAR(256),
    Category NCHAR(8) NOT NULL
);
CREATE TABLE IF NOT EXISTS ResourceTree (
    Name NVARCHAR(256) PRIMARY KEY,
    Data NTEXT
);
CREATE TABLE IF NOT EXISTS ResourceUploadRecord (
    ResourceId NCHAR(64) NOT NULL,
    UploadTime DATETIME
);
