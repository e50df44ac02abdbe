-- The tables of SqlDataStreamPackageDataProvider (SelleZo.Sequence.DataStreams): one row per data
-- stream package and one per part of it. The data stream's own part (fldKind 0) has the data
-- stream's id; fldKind holds the DataStreamPackagePartKind value.
CREATE TABLE tblDataStreamPackages (
    fldGuid uniqueidentifier NOT NULL PRIMARY KEY,
    fldName nvarchar(255) NOT NULL,
    fldContainer nvarchar(255) NULL,
    fldDescription nvarchar(max) NULL,
    fldAlias nvarchar(255) NULL,
    fldCreatedById int NOT NULL,
    fldCreatedAt datetime2 NOT NULL,
    fldUpdatedById int NOT NULL,
    fldUpdatedAt datetime2 NOT NULL
);

CREATE TABLE tblDataStreamPackageParts (
    fldPackageGuid uniqueidentifier NOT NULL REFERENCES tblDataStreamPackages (fldGuid),
    fldGuid uniqueidentifier NOT NULL,
    fldName nvarchar(255) NULL,
    fldKind int NOT NULL,
    fldContentType nvarchar(100) NULL,
    fldData nvarchar(max) NOT NULL,
    PRIMARY KEY (fldPackageGuid, fldGuid)
);
