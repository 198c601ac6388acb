CREATE TABLE IF NOT EXISTS SubjectTool (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    Name NVARCHAR(128),
    Title NVARCHAR(256),
    Subject NVARCHAR(32),
    SType NVARCHAR(32),
    Classify NVARCHAR(64),
    KeyWord NVARCHAR(256),
    ResourcePath NVARCHAR(512),
    Thumbnail NVARCHAR(512),
    Reserve1 NVARCHAR(256)
);
