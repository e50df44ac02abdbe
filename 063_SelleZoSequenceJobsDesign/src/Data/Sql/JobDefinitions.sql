-- The jobs table of SqlJobDefinitionDataProvider (SelleZo.Sequence.Jobs.Design) and the job hosts
-- table of the sys.internal:Jobs data model (src/DataModels/Jobs.sqdml). The job hosts read both
-- through SelleZo.Sequence.Jobs.Data's procedures: spJobs_GetJobs/spJobs_GetJob return the tblJobs
-- columns below (fldUpdatedAt and the fldLastRun* columns that spJobs_UpdateJobStarted/Completed
-- write), spJobs_GetJobHostDetails returns a tblJobHosts row's fldName, fldManagementServiceUri and
-- fldSecretKey by its id. fldHostGroupName (the designer's job host group) and fldServerName (the
-- machine a host runs on) are the designer's. Each part is created only where it is missing.
IF OBJECT_ID(N'dbo.tblJobs', N'U') IS NULL
CREATE TABLE dbo.tblJobs (
    fldGuid uniqueidentifier NOT NULL PRIMARY KEY,
    fldName nvarchar(255) NOT NULL,
    fldHostName nvarchar(255) NULL,
    fldDescription nvarchar(max) NULL,
    fldSettingsXml xml NULL,
    fldCommandXml xml NULL,
    fldTriggerXml xml NULL,
    fldUpdatedAt datetime NOT NULL,
    fldLastRunTime datetime NULL,
    fldLastRunResult nvarchar(50) NULL,
    fldLastRunDuration time NULL,
    fldLastRunError nvarchar(max) NULL
);

IF COL_LENGTH(N'dbo.tblJobs', N'fldHostGroupName') IS NULL
ALTER TABLE dbo.tblJobs ADD fldHostGroupName nvarchar(255) NULL;

IF OBJECT_ID(N'dbo.tblJobHosts', N'U') IS NULL
CREATE TABLE dbo.tblJobHosts (
    fldGuid uniqueidentifier NOT NULL PRIMARY KEY,
    fldName nvarchar(255) NOT NULL,
    fldManagementServiceUri nvarchar(1000) NULL,
    fldSecretKey nvarchar(255) NULL
);

IF COL_LENGTH(N'dbo.tblJobHosts', N'fldServerName') IS NULL
ALTER TABLE dbo.tblJobHosts ADD fldServerName nvarchar(255) NULL;

-- The jobs' run history that the JobRunHistory query of sys.internal:Jobs reads: spJobs_UpdateJobStarted adds a row
-- (@jobId, @runTime) and returns its fldId as @historyId; spJobs_UpdateJobCompleted completes the row of @historyId.
IF OBJECT_ID(N'dbo.tblJobHistory', N'U') IS NULL
CREATE TABLE dbo.tblJobHistory (
    fldId int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    fldJobGuid uniqueidentifier NOT NULL,
    fldStartTime datetime NOT NULL,
    fldDuration time NULL,
    fldResult nvarchar(50) NULL,
    fldError nvarchar(max) NULL
);
