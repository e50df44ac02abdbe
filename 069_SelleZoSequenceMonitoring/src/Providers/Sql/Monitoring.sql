-- The monitoring store of SelleZo.Sequence.Monitoring.Providers.Sql.SqlMonitoringDataProvider (listed in the
-- engine's persistence/providers), in the system database. Each table is created only where it is missing; the
-- procedure is replaced. Batches are separated by GO.

-- The dashboard charts, a row each with the columns of the chart list's XML (ChartList.CreateXmlString): texts,
-- parameters and display parameters as the XML the chart writes of them.
IF OBJECT_ID(N'dbo.tblCharts', N'U') IS NULL
CREATE TABLE dbo.tblCharts (
    fldGuid uniqueidentifier NOT NULL PRIMARY KEY,
    fldTexts nvarchar(max) NULL,
    fldType int NOT NULL,
    fldSpName nvarchar(255) NULL,
    fldParameters nvarchar(max) NULL,
    fldDisplayParameters nvarchar(max) NULL,
    fldXmlStructure nvarchar(max) NULL,
    fldShowDesc bit NOT NULL DEFAULT 0,
    fldInvestigateLink nvarchar(1000) NULL,
    fldTrendLink nvarchar(1000) NULL,
    fldDrillDownLink nvarchar(1000) NULL,
    fldPaletteId uniqueidentifier NULL,
    fldWorkflowId uniqueidentifier NULL,
    fldStatisticId uniqueidentifier NULL,
    fldIndicatorId uniqueidentifier NULL,
    fldUpdatedAt datetime NOT NULL
);

-- The chart types (ChartType) a chart may take for each source (1: stored procedure, 2: workflow statistic) and
-- the file the chart control draws each with.
IF OBJECT_ID(N'dbo.tblChartTypes', N'U') IS NULL
BEGIN
    CREATE TABLE dbo.tblChartTypes (
        fldType int NOT NULL,
        fldSourceType int NOT NULL,
        fldFlashName nvarchar(100) NOT NULL,
        PRIMARY KEY (fldType, fldSourceType)
    );
    INSERT INTO dbo.tblChartTypes (fldType, fldSourceType, fldFlashName) VALUES
        (1, 1, N'MSColumn2D.swf'), (2, 1, N'MSLine.swf'), (3, 1, N'Pie2D.swf'), (4, 1, N'Doughnut2D.swf'),
        (5, 1, N'AngularGauge.swf'), (6, 1, N'AngularGauge.swf'), (7, 1, N'HLinearGauge.swf'), (8, 1, N'StackedColumn2D.swf'),
        (5, 2, N'AngularGauge.swf'), (6, 2, N'AngularGauge.swf'), (7, 2, N'HLinearGauge.swf');
END

-- The dashboards' tabs: their titles as the tab's title list writes them (Titles), and their order.
IF OBJECT_ID(N'dbo.tblTabs', N'U') IS NULL
CREATE TABLE dbo.tblTabs (
    fldId int NOT NULL PRIMARY KEY,
    fldTitles nvarchar(max) NULL,
    fldOrder int NOT NULL
);

-- The indicators a statistic chart is read against, and the levels (value ranges and their colours) of each.
IF OBJECT_ID(N'dbo.tblIndicators', N'U') IS NULL
CREATE TABLE dbo.tblIndicators (
    fldGuid uniqueidentifier NOT NULL PRIMARY KEY,
    fldName nvarchar(255) NOT NULL,
    fldDescription nvarchar(max) NULL
);

IF OBJECT_ID(N'dbo.tblIndicatorLevels', N'U') IS NULL
CREATE TABLE dbo.tblIndicatorLevels (
    fldGuid uniqueidentifier NOT NULL PRIMARY KEY DEFAULT NEWID(),
    fldIndicatorId uniqueidentifier NOT NULL,
    fldDescription nvarchar(255) NULL,
    fldMinValue float NOT NULL,
    fldMaxValue float NOT NULL,
    fldColor nvarchar(10) NULL
);

-- The palettes: their colours as comma-separated hexadecimal RGB values.
IF OBJECT_ID(N'dbo.tblPalettes', N'U') IS NULL
CREATE TABLE dbo.tblPalettes (
    fldGuid uniqueidentifier NOT NULL PRIMARY KEY,
    fldName nvarchar(255) NOT NULL,
    fldDescription nvarchar(max) NULL,
    fldColorList nvarchar(max) NULL
);

-- The dashboard filters: the form each shows and the mappings of its fields (Mappings/Mapping, with source,
-- target and enabled attributes).
IF OBJECT_ID(N'dbo.tblDashboardFilters', N'U') IS NULL
CREATE TABLE dbo.tblDashboardFilters (
    fldGuid uniqueidentifier NOT NULL PRIMARY KEY,
    fldName nvarchar(255) NOT NULL,
    fldDescription nvarchar(max) NULL,
    fldFormId uniqueidentifier NULL,
    fldMappings nvarchar(max) NULL
);
GO

IF OBJECT_ID(N'dbo.spMonitoring_UpdateCharts', N'P') IS NOT NULL
DROP PROCEDURE dbo.spMonitoring_UpdateCharts;
GO

-- Writes the charts of the chart list's XML (Charts/Chart, the elements of ChartList.CreateXmlString) as each
-- one's Status says: Added ones are inserted, Updated ones replaced, Deleted ones removed.
CREATE PROCEDURE dbo.spMonitoring_UpdateCharts
    @charts xml,
    @updatedAt datetime
AS
BEGIN
    SET NOCOUNT ON;

    DECLARE @rows TABLE (
        fldGuid uniqueidentifier NOT NULL, fldTexts nvarchar(max), fldType int, fldSpName nvarchar(255),
        fldParameters nvarchar(max), fldDisplayParameters nvarchar(max), fldXmlStructure nvarchar(max), fldShowDesc bit,
        fldInvestigateLink nvarchar(1000), fldTrendLink nvarchar(1000), fldDrillDownLink nvarchar(1000),
        fldPaletteId uniqueidentifier, fldWorkflowId uniqueidentifier, fldStatisticId uniqueidentifier,
        fldIndicatorId uniqueidentifier, fldStatus nvarchar(20)
    );

    INSERT INTO @rows
    SELECT c.value(N'(Id)[1]', N'uniqueidentifier'), c.value(N'(Texts)[1]', N'nvarchar(max)'), c.value(N'(Type)[1]', N'int'),
        c.value(N'(SpName)[1]', N'nvarchar(255)'), c.value(N'(Parameters)[1]', N'nvarchar(max)'),
        c.value(N'(DisplayParameters)[1]', N'nvarchar(max)'), c.value(N'(XmlStructure)[1]', N'nvarchar(max)'),
        CASE c.value(N'(ShowDesc)[1]', N'nvarchar(5)') WHEN N'True' THEN 1 ELSE 0 END,
        c.value(N'(InvestigateLink)[1]', N'nvarchar(1000)'), c.value(N'(TrendLink)[1]', N'nvarchar(1000)'),
        c.value(N'(DrillDownLink)[1]', N'nvarchar(1000)'), c.value(N'(PaletteId)[1]', N'uniqueidentifier'),
        c.value(N'(WorkflowId)[1]', N'uniqueidentifier'), c.value(N'(StatisticId)[1]', N'uniqueidentifier'),
        c.value(N'(IndicatorId)[1]', N'uniqueidentifier'), c.value(N'(Status)[1]', N'nvarchar(20)')
    FROM @charts.nodes(N'/Charts/Chart') AS t(c);

    DELETE FROM dbo.tblCharts WHERE fldGuid IN (SELECT fldGuid FROM @rows WHERE fldStatus = N'Deleted');

    UPDATE c SET fldTexts = r.fldTexts, fldType = r.fldType, fldSpName = r.fldSpName, fldParameters = r.fldParameters,
        fldDisplayParameters = r.fldDisplayParameters, fldXmlStructure = r.fldXmlStructure, fldShowDesc = r.fldShowDesc,
        fldInvestigateLink = r.fldInvestigateLink, fldTrendLink = r.fldTrendLink, fldDrillDownLink = r.fldDrillDownLink,
        fldPaletteId = r.fldPaletteId, fldWorkflowId = r.fldWorkflowId, fldStatisticId = r.fldStatisticId,
        fldIndicatorId = r.fldIndicatorId, fldUpdatedAt = @updatedAt
    FROM dbo.tblCharts c INNER JOIN @rows r ON r.fldGuid = c.fldGuid
    WHERE r.fldStatus = N'Updated';

    INSERT INTO dbo.tblCharts (fldGuid, fldTexts, fldType, fldSpName, fldParameters, fldDisplayParameters, fldXmlStructure,
        fldShowDesc, fldInvestigateLink, fldTrendLink, fldDrillDownLink, fldPaletteId, fldWorkflowId, fldStatisticId,
        fldIndicatorId, fldUpdatedAt)
    SELECT fldGuid, fldTexts, fldType, fldSpName, fldParameters, fldDisplayParameters, fldXmlStructure, fldShowDesc,
        fldInvestigateLink, fldTrendLink, fldDrillDownLink, fldPaletteId, fldWorkflowId, fldStatisticId, fldIndicatorId,
        @updatedAt
    FROM @rows WHERE fldStatus = N'Added';
END
GO
