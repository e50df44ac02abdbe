-- The tables of SqlSourceControlDataProvider: who has each workflow element checked out, and the versions checked in.
CREATE TABLE tblSourceControlCheckOuts (
	fldWorkflowId uniqueidentifier NOT NULL,
	fldElementId uniqueidentifier NOT NULL,
	fldUserId int NOT NULL,
	CONSTRAINT PK_tblSourceControlCheckOuts PRIMARY KEY (fldWorkflowId, fldElementId)
)
GO
CREATE TABLE tblSourceControlVersions (
	fldWorkflowId uniqueidentifier NOT NULL,
	fldElementId uniqueidentifier NOT NULL,
	fldVersionId int NOT NULL,
	fldLabelName nvarchar(256) NULL,
	fldDescription nvarchar(max) NULL,
	fldCheckInDate datetime NOT NULL,
	fldUserDisplayName nvarchar(256) NULL,
	fldDefinition nvarchar(max) NOT NULL,
	CONSTRAINT PK_tblSourceControlVersions PRIMARY KEY (fldWorkflowId, fldElementId, fldVersionId)
)
GO
