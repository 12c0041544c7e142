-- Log table of the database logging (<DatabaseLogging>): one row for each
-- backed-up folder and file, the columns as InsertStringBuilder lists them.
-- Runs in SQL Server and in the SQL Server stand-in (stubs/sqlserver).
-- The table name is the one given in <Table Name="..."/>.
CREATE TABLE [BackupLog] (
	[BackupType] CHAR(1) NOT NULL,
	[SecondaryTarget] BIT NOT NULL,
	[TargetFolder] NVARCHAR(100) NOT NULL,
	[TargetVolumeName] NVARCHAR(50) NULL,
	[DatePrefix] CHAR(6) NOT NULL,
	[Date] DATETIME NOT NULL,
	[SourceFolder] NVARCHAR(200) NOT NULL,
	[SourceName] NVARCHAR(50) NOT NULL,
	[SourcePath] NVARCHAR(260) NOT NULL,
	[Name] NVARCHAR(240) NOT NULL,
	[Archive] BIT NOT NULL,
	[Compressed] BIT NOT NULL,
	[Directory] BIT NOT NULL,
	[Encrypted] BIT NOT NULL,
	[Hidden] BIT NOT NULL,
	[ReadOnly] BIT NOT NULL,
	[System] BIT NOT NULL,
	[CreationTime] DATETIME NOT NULL,
	[LastAccessTime] DATETIME NOT NULL,
	[LastWriteTime] DATETIME NOT NULL,
	[Length] BIGINT NOT NULL,
	[Warning] NVARCHAR(20) NULL,
	[LastName] NVARCHAR(260) NULL
);
