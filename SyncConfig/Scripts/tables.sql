-- Schema [exch] of the ProjectMate Exchange synchronization: the sync settings and data of the
-- users, and the court meetings and meeting requests that the service puts into Exchange.
IF SCHEMA_ID('exch') IS NULL
    EXEC('CREATE SCHEMA exch')
GO
IF OBJECT_ID('exch.Parameters') IS NULL
    CREATE TABLE exch.Parameters (
        MeetingRequestsSyncMode int NOT NULL DEFAULT 2,
        CourtMeetingsSyncMode int NOT NULL DEFAULT 2,
        KadArbitrSyncEnabled bit NOT NULL DEFAULT 0)
GO
IF OBJECT_ID('exch.UserSettings') IS NULL
    CREATE TABLE exch.UserSettings (
        UserID int NOT NULL PRIMARY KEY,
        EmployeeID int NOT NULL,
        FileAs nvarchar(255) NOT NULL,
        NTLogin nvarchar(255) NULL,
        ContactsSyncMode int NOT NULL DEFAULT 0,
        TimeEntriesSyncMode int NOT NULL DEFAULT 0,
        MeetingRequestsSyncMode int NOT NULL DEFAULT 2,
        CourtMeetingsSyncMode int NOT NULL DEFAULT 2,
        CalendarSyncPeriod int NOT NULL DEFAULT 3,
        MeetingRequestSyncPeriod int NOT NULL DEFAULT 3,
        SyncReminders int NOT NULL DEFAULT 1,
        LoggingMode int NOT NULL DEFAULT 0)
GO
IF OBJECT_ID('exch.UserEmail') IS NULL
    CREATE TABLE exch.UserEmail (
        UserID int NOT NULL REFERENCES exch.UserSettings (UserID),
        Email nvarchar(255) NOT NULL,
        SortOrder int NOT NULL DEFAULT 0,
        PRIMARY KEY (UserID, Email))
GO
IF OBJECT_ID('exch.CourtMeeting') IS NULL
    CREATE TABLE exch.CourtMeeting (
        CourtMeetingID int NOT NULL PRIMARY KEY,
        UserID int NOT NULL,
        RowVersion rowversion,
        Start datetime NOT NULL,
        [End] datetime NOT NULL,
        FileAs nvarchar(255) NULL,
        Comments nvarchar(max) NULL,
        ProjectNumber nvarchar(50) NULL,
        LegalCaseNumber nvarchar(50) NULL,
        InstanceType nvarchar(255) NULL,
        CourtInstitution nvarchar(255) NULL,
        CourtInstitutionCode nvarchar(50) NULL,
        CourtInstitutionShortName nvarchar(255) NULL,
        VideoconferencingCourtInstitution nvarchar(255) NULL,
        Room nvarchar(50) NULL,
        Judge nvarchar(255) NULL,
        Secretary nvarchar(255) NULL,
        SecretaryPhone nvarchar(50) NULL,
        Result nvarchar(255) NULL,
        CourtMeetingResultID int NOT NULL DEFAULT 0,
        NextCourtMeetingDate datetime NULL,
        TermOfAppeal datetime NULL,
        LegalCaseWebPageLink nvarchar(1024) NULL,
        LegalCaseSide nvarchar(255) NULL,
        SynchronizedWithKadArbitr bit NOT NULL DEFAULT 0)
GO
IF OBJECT_ID('exch.MeetingRequest') IS NULL
    CREATE TABLE exch.MeetingRequest (
        MeetingRequestID int NOT NULL PRIMARY KEY,
        UserID int NOT NULL,
        RowVersion rowversion,
        FileAs nvarchar(255) NULL,
        Comments nvarchar(max) NULL,
        Start datetime NOT NULL,
        [End] datetime NOT NULL,
        Location nvarchar(255) NULL,
        Importance int NOT NULL DEFAULT 1,
        Reminder datetime NULL,
        ReminderMinutesBeforeStart int NOT NULL DEFAULT 15)
GO
IF OBJECT_ID('exch.MeetingRequestAttendee') IS NULL
    CREATE TABLE exch.MeetingRequestAttendee (
        MeetingRequestID int NOT NULL REFERENCES exch.MeetingRequest (MeetingRequestID),
        FileAs nvarchar(255) NULL,
        Email nvarchar(255) NOT NULL)
GO
IF OBJECT_ID('exch.ExchangeLink') IS NULL
    CREATE TABLE exch.ExchangeLink (
        UserID int NOT NULL,
        ItemID int NOT NULL,
        ClassName nvarchar(50) NOT NULL,
        ExchangeID nvarchar(512) NOT NULL,
        Data nvarchar(max) NOT NULL,
        SyncTime datetime NOT NULL,
        PRIMARY KEY (UserID, ItemID, ClassName))
GO
IF OBJECT_ID('exch.SyncState') IS NULL
    CREATE TABLE exch.SyncState (
        UserID int NOT NULL,
        ObjectType int NOT NULL,
        PjmSyncState bigint NOT NULL,
        MseSyncState nvarchar(max) NULL,
        PRIMARY KEY (UserID, ObjectType))
GO
