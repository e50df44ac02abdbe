-- The designer options store of SelleZo.Sequence.Design.Services.Providers.Sql.SqlDesignerOptionDataProvider
-- (listed in the engine's persistence/providers), in the system database.

-- The options service type a designer page starts from while its user has saved no options.
CREATE TABLE tblDesignerTypes (
    fldPageName nvarchar(100) NOT NULL PRIMARY KEY,
    fldDesignerType nvarchar(500) NOT NULL
);

-- Each user's options for a designer page, as the options service writes itself out. The xml type
-- keeps no XML declaration, so the stored options read back from the root element.
CREATE TABLE tblDesignerOptions (
    fldUserId int NOT NULL,
    fldPageName nvarchar(100) NOT NULL,
    fldOptions xml NOT NULL,
    PRIMARY KEY (fldUserId, fldPageName)
);

INSERT INTO tblDesignerTypes (fldPageName, fldDesignerType) VALUES
    (N'AppStudio', N'SelleZo.Sequence.AppStudio.DesignerOption.WorkflowDesignerOptionService, SelleZo.Sequence.AppStudio'),
    (N'UXStudio', N'SelleZo.Sequence.UXStudio.DesignerOption.FormDesignerOptionService, SelleZo.Sequence.UXStudio'),
    (N'DataModelDesigner', N'SelleZo.Sequence.Extensions.Design.DataModel.DesignerOption.DataModelDesignerOptionService, SelleZo.Sequence.Extensions.Design'),
    (N'AnalyticsPublishDesigner', N'SelleZo.Sequence.Analytics.Design.Publishing.PublishOptions.PublishDesignerOptionService, SelleZo.Sequence.Analytics.Design');
