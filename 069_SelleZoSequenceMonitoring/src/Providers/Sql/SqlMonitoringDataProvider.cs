/*
 * Reads and writes the monitoring dashboard's data through a DataProvider that Initialize must
 * create before any other call. Chart data is built with LINQ to XML and returned as XmlDocument
 * through ToXmlDocument. Stored procedure calls share CreateProcedureCommand, which turns each
 * parameter's text into a value of its declared type. Palettes, indicators, tabs and dashboard
 * filters are read row by row into their model objects, with NULL text columns mapped to empty
 * strings. Each reader is disposed before its method returns, except in ReturnDataTable, which
 * hands the open reader to the caller.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Monitoring.Providers.Sql
{
    /// <summary>
    /// SQL Server store of the monitoring service (the tables and procedure of Monitoring.sql
    /// beside this file): the dashboard charts, tabs, chart types, indicators with their levels,
    /// palettes and dashboard filters. A chart's data comes from the stored procedure it names, run
    /// with its parameters. Listed under the engine's persistence providers; the connection is the
    /// persistence database's.
    /// </summary>
    internal sealed class SqlMonitoringDataProvider : IMonitoringDataProvider
    {
        /// <summary>
        /// Each chart joins the chart type row with source type 2 when it names no stored procedure
        /// (NULL or empty fldSpName), and 1 when it does. The LEFT JOIN keeps charts with no such
        /// type, leaving FlashName NULL.
        /// </summary>
        private const string SelectCharts =
            "SELECT c.fldGuid AS Id, c.fldTexts AS Texts, c.fldType AS Type, c.fldSpName AS SpName, c.fldParameters AS Parameters, " +
            "c.fldDisplayParameters AS DisplayParameters, c.fldXmlStructure AS XmlStructure, c.fldShowDesc AS ShowDesc, " +
            "c.fldInvestigateLink AS InvestigateLink, c.fldTrendLink AS TrendLink, c.fldDrillDownLink AS DrillDownLink, " +
            "c.fldPaletteId AS PaletteId, c.fldWorkflowId AS WorkflowId, c.fldStatisticId AS StatisticId, c.fldIndicatorId AS IndicatorId, " +
            "t.fldFlashName AS FlashName FROM tblCharts c LEFT JOIN tblChartTypes t ON t.fldType = c.fldType " +
            "AND t.fldSourceType = CASE WHEN ISNULL(c.fldSpName, N'') = N'' THEN 2 ELSE 1 END";

        /// <summary>
        /// Callers append WHERE or ORDER BY, and ReadPalettes reads the columns by position in this
        /// order.
        /// </summary>
        private const string SelectPalettes = "SELECT fldGuid, fldName, fldDescription, fldColorList FROM tblPalettes";

        /// <summary>
        /// ReadDashboardFilters reads these columns by position, so their order matters.
        /// </summary>
        private const string SelectDashboardFilters = "SELECT fldGuid, fldName, fldDescription, fldFormId, fldMappings FROM tblDashboardFilters";

        // The table's own schema and name, quoted, so that the name reaches the query as a value.
        private const string SelectTable =
            "DECLARE @id int = OBJECT_ID(@tableName); DECLARE @query nvarchar(max) = " +
            "N'SELECT * FROM ' + QUOTENAME(OBJECT_SCHEMA_NAME(@id)) + N'.' + QUOTENAME(OBJECT_NAME(@id)); " +
            "EXEC sp_executesql @query;";

        /// <summary>
        /// Null until Initialize runs; every other member goes through it.
        /// </summary>
        private DataProvider provider;

        internal SqlMonitoringDataProvider()
        {
        }

        public void Initialize(NameValueCollection config)
        {
            this.provider = DataProviderFactory.Create(config);
        }

        #region Chart data

        /// <summary>
        /// The statistic's value with the levels of the indicator: a row each (Value, MinValue,
        /// MaxValue, Color), or the value alone when the indicator has none.
        /// </summary>
        public XmlDocument CalculateDataByStatistic(double value, Guid indicatorId)
        {
            // Written with the invariant culture, so 12.5 stays "12.5" on any server culture;
            // every row repeats it.
            string text = value.ToString(CultureInfo.InvariantCulture);
            var rows = new List<XElement>();
            // Levels come lowest minimum first. For example, levels 0 to 50 and 50 to 100 with
            // value 12.5 give two Rows, each with Value 12.5 and its own MinValue, MaxValue and
            // Color.
            using (IDataReader reader = this.provider.ExecuteReader(CommandType.Text,
                "SELECT fldMinValue, fldMaxValue, fldColor FROM tblIndicatorLevels WHERE fldIndicatorId = @indicatorId ORDER BY fldMinValue",
                this.provider.CreateInParameter("@indicatorId", DbType.Guid, indicatorId)))
            {
                while (reader.Read())
                {
                    rows.Add(new XElement("Row", new XElement("Value", text),
                        new XElement("MinValue", Convert.ToString(reader["fldMinValue"], CultureInfo.InvariantCulture)),
                        new XElement("MaxValue", Convert.ToString(reader["fldMaxValue"], CultureInfo.InvariantCulture)),
                        new XElement("Color", Convert.ToString(reader["fldColor"], CultureInfo.InvariantCulture))));
                }
            }
            // Without levels the result is one Row carrying only the value, never an empty Data
            // element.
            if (rows.Count == 0)
                rows.Add(new XElement("Row", new XElement("Value", text)));
            return ToXmlDocument(new XElement("Data", rows));
        }

        /// <summary>
        /// The rows the stored procedure gives: a Row element each, with an element a column
        /// holding its value; dates are written in the date format.
        /// </summary>
        public XmlDocument CalculateDataBySP(string spName, ParameterList parameterList, string dateFormat)
        {
            // The command and the reader are both disposed when the method returns, after every
            // row has been copied into XML; only the first result set is read.
            using (DbCommand command = CreateProcedureCommand(spName, parameterList, dateFormat))
            using (IDataReader reader = this.provider.ExecuteReader(command))
            {
                var rows = new XElement("Data");
                while (reader.Read())
                {
                    var row = new XElement("Row");
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        object field = reader.GetValue(i);
                        // Column names become element names through XmlConvert.EncodeLocalName, so
                        // a column named Total Sales becomes Total_x0020_Sales. A NULL field
                        // becomes an empty element, because Convert.ToString gives an empty string
                        // for DBNull, and numbers use invariant formatting.
                        row.Add(new XElement(XmlConvert.EncodeLocalName(reader.GetName(i)),
                            field is DateTime ? ((DateTime)field).ToString(dateFormat, CultureInfo.InvariantCulture) : Convert.ToString(field, CultureInfo.InvariantCulture)));
                    }
                    rows.Add(row);
                }
                return ToXmlDocument(rows);
            }
        }

        /// <summary>
        /// The columns the stored procedure gives, by name and SQL type, read without running it.
        /// </summary>
        public XmlDocument GetDataStructureBySP(string spName, ParameterList parameterList, string dateFormat)
        {
            // The parameters are bound the same way as for a real run, although
            // CommandBehavior.SchemaOnly returns only the column metadata.
            using (DbCommand command = CreateProcedureCommand(spName, parameterList, dateFormat))
            using (IDataReader reader = this.provider.ExecuteReader(command, CommandBehavior.SchemaOnly))
            {
                var columns = new XElement("Structure");
                for (int i = 0; i < reader.FieldCount; i++)
                    columns.Add(new XElement("Column", new XAttribute("name", reader.GetName(i)), new XAttribute("type", reader.GetDataTypeName(i))));
                return ToXmlDocument(columns);
            }
        }

        /// <summary>
        /// The stored procedure's command with the parameters' values: of the type each names, an
        /// empty value as NULL, dates read in the date format.
        /// </summary>
        private DbCommand CreateProcedureCommand(string spName, ParameterList parameterList, string dateFormat)
        {
            DbCommand command = this.provider.CreateStoredProcCommand(spName);
            // A null list adds no parameters, and parameters are added in list order.
            foreach (Parameter parameter in parameterList ?? new ParameterList())
            {
                DbType type = Util.GetDbType(parameter.Type);
                // The parameter's DefaultValue supplies its value as invariant text. Empty or null
                // text sends NULL whatever the type.
                string text = Convert.ToString(parameter.DefaultValue, CultureInfo.InvariantCulture);
                object value = DBNull.Value;
                if (!string.IsNullOrEmpty(text))
                {
                    switch (type)
                    {
                        // Int32, Decimal and Double parse with the invariant culture and throw
                        // FormatException on text that is not a number.
                        case DbType.Int32: value = int.Parse(text, CultureInfo.InvariantCulture); break;
                        // Byte works as a flag: "1", or "true" in any case, gives 1. Any other
                        // text, such as "0" or "yes", gives 0.
                        case DbType.Byte: value = text == "1" || string.Equals(text, bool.TrueString, StringComparison.OrdinalIgnoreCase) ? (byte)1 : (byte)0; break;
                        // Text that is not a GUID makes the Guid constructor throw.
                        case DbType.Guid: value = new Guid(text); break;
                        case DbType.Decimal: value = decimal.Parse(text, CultureInfo.InvariantCulture); break;
                        case DbType.Double: value = double.Parse(text, CultureInfo.InvariantCulture); break;
                        case DbType.DateTime:
                            DateTime date;
                            // The exact date format is tried first, then the general invariant
                            // parse, which throws when neither can read the text.
                            value = DateTime.TryParseExact(text, dateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                                ? date : DateTime.Parse(text, CultureInfo.InvariantCulture);
                            break;
                        // Every other type is passed on as the raw text.
                        default: value = text; break;
                    }
                }
                command.AddInParameter(parameter.Name, type, value);
            }
            return command;
        }

        /// <summary>
        /// The caller owns the returned reader and must dispose it. The name is resolved by
        /// OBJECT_ID, so a tableName of dbo.tblTabs runs SELECT * FROM [dbo].[tblTabs].
        /// </summary>
        public IDataReader ReturnDataTable(string tableName)
        {
            return this.provider.ExecuteReader(CommandType.Text, SelectTable, this.provider.CreateInParameter("@tableName", DbType.String, tableName));
        }

        /// <summary>
        /// Source type 1 gives the types for charts with a stored procedure and 2 the types for
        /// charts without one, matching SelectCharts' join.
        /// </summary>
        public IEnumerable<int> GetChartTypes(int sourceType)
        {
            var types = new List<int>();
            using (IDataReader reader = this.provider.ExecuteReader(CommandType.Text,
                "SELECT fldType FROM tblChartTypes WHERE fldSourceType = @sourceType ORDER BY fldType",
                this.provider.CreateInParameter("@sourceType", DbType.Int32, sourceType)))
            {
                while (reader.Read())
                    types.Add(reader.GetInt32(0));
            }
            return types;
        }

        public IndicatorCollection GetIndicators()
        {
            var indicators = new IndicatorCollection();
            using (IDataReader reader = this.provider.ExecuteReader(CommandType.Text, "SELECT fldGuid, fldName, fldDescription FROM tblIndicators ORDER BY fldName"))
            {
                while (reader.Read())
                    indicators.Add(new Indicator(reader.GetGuid(0), reader.GetString(1), reader.IsDBNull(2) ? string.Empty : reader.GetString(2)));
            }
            return indicators;
        }

        #endregion

        #region Charts and tabs

        /// <summary>
        /// The procedure spMonitoring_UpdateCharts adds, updates and deletes the charts of the list
        /// as their status says.
        /// </summary>
        public void UpdateCharts(string chartList, DateTime updateDate)
        {
            // chartList must be well-formed XML, because it is sent as an Xml-typed parameter.
            this.provider.ExecuteNonQuery("spMonitoring_UpdateCharts",
                this.provider.CreateInParameter("@charts", DbType.Xml, chartList),
                this.provider.CreateInParameter("@updatedAt", DbType.DateTime, updateDate));
        }

        public void GetCharts(ChartList chartList)
        {
            using (IDataReader reader = this.provider.ExecuteReader(CommandType.Text, SelectCharts))
            {
                // The chart list reads the rows while the reader is open; the reader is closed
                // afterwards, so the list must not keep it.
                chartList.LoadCharts(reader);
            }
        }

        public void GetTabs(TabList tabsList)
        {
            using (IDataReader reader = this.provider.ExecuteReader(CommandType.Text, "SELECT fldId, fldTitles, fldOrder FROM tblTabs ORDER BY fldOrder"))
            {
                while (reader.Read())
                    tabsList.Load(new Tab(reader.GetInt32(0), new TitleList(reader.IsDBNull(1) ? "<Titles></Titles>" : reader.GetString(1)), reader.GetInt32(2)));
            }
        }

        #endregion

        #region Palettes

        public IEnumerable<Palette> GetPalettes()
        {
            return ReadPalettes(SelectPalettes + " ORDER BY fldName");
        }

        /// <summary>
        /// Null when no palette has the id.
        /// </summary>
        public Palette GetPalette(Guid paletteId)
        {
            // Reuses the shared reader with a WHERE clause; if more than one row matched, the
            // first would be returned.
            return ReadPalettes(SelectPalettes + " WHERE fldGuid = @paletteId", this.provider.CreateInParameter("@paletteId", DbType.Guid, paletteId)).FirstOrDefault();
        }

        public void AddPalette(Palette palette)
        {
            // Insert and update share WritePalette's four parameters, so a palette stored with a
            // null description or color list reads back with empty strings.
            WritePalette("INSERT INTO tblPalettes (fldGuid, fldName, fldDescription, fldColorList) VALUES (@paletteId, @name, @description, @colorList)", palette);
        }

        public void UpdatePalette(Palette palette)
        {
            WritePalette("UPDATE tblPalettes SET fldName = @name, fldDescription = @description, fldColorList = @colorList WHERE fldGuid = @paletteId", palette);
        }

        public void DeletePalette(Palette palette)
        {
            // Only the palette's Id is used.
            this.provider.ExecuteNonQuery(CommandType.Text, "DELETE FROM tblPalettes WHERE fldGuid = @paletteId",
                this.provider.CreateInParameter("@paletteId", DbType.Guid, palette.Id));
        }

        private void WritePalette(string commandText, Palette palette)
        {
            this.provider.ExecuteNonQuery(CommandType.Text, commandText,
                this.provider.CreateInParameter("@paletteId", DbType.Guid, palette.Id),
                this.provider.CreateInParameter("@name", DbType.String, palette.Name),
                this.provider.CreateInParameter("@description", DbType.String, palette.Description ?? string.Empty),
                this.provider.CreateInParameter("@colorList", DbType.String, palette.ColorList ?? string.Empty));
        }

        private List<Palette> ReadPalettes(string commandText, params DbParameter[] parameters)
        {
            var palettes = new List<Palette>();
            using (IDataReader reader = this.provider.ExecuteReader(CommandType.Text, commandText, parameters))
            {
                while (reader.Read())
                {
                    // fldName must not be NULL, since GetString is called on it directly; the
                    // description and color list may be NULL.
                    palettes.Add(new Palette(reader.GetGuid(0), reader.GetString(1),
                        reader.IsDBNull(2) ? string.Empty : reader.GetString(2), reader.IsDBNull(3) ? string.Empty : reader.GetString(3)));
                }
            }
            return palettes;
        }

        #endregion

        #region Dashboard filters

        public IEnumerable<DashboardFilter> GetDashboardFilters()
        {
            return ReadDashboardFilters(SelectDashboardFilters + " ORDER BY fldName");
        }

        /// <summary>
        /// Null when no filter has the id.
        /// </summary>
        public DashboardFilter GetDashboardFilter(Guid filterId)
        {
            return ReadDashboardFilters(SelectDashboardFilters + " WHERE fldGuid = @filterId", this.provider.CreateInParameter("@filterId", DbType.Guid, filterId)).FirstOrDefault();
        }

        /// <summary>
        /// Stores the filter, adding it when it is new; its mappings are kept as XML
        /// (Mappings/Mapping with source, target and enabled).
        /// </summary>
        public void UpdateDashboardFilter(DashboardFilter filter)
        {
            // Enabled is written as true or false, and a null target as an empty string, so such a
            // target reads back empty rather than null. SourceDataField must not be null, because
            // an XAttribute cannot hold a null value.
            var mappings = new XElement("Mappings", filter.Mappings.Select(m => new XElement("Mapping",
                new XAttribute("source", m.SourceDataField), new XAttribute("target", m.TargetDataField ?? string.Empty), new XAttribute("enabled", m.Enabled))));
            // One batch updates by id, then inserts only when @@ROWCOUNT shows the UPDATE touched
            // no row. The mappings are stored unindented on one line.
            this.provider.ExecuteNonQuery(CommandType.Text,
                "UPDATE tblDashboardFilters SET fldName = @name, fldDescription = @description, fldFormId = @formId, fldMappings = @mappings WHERE fldGuid = @filterId; " +
                "IF @@ROWCOUNT = 0 INSERT INTO tblDashboardFilters (fldGuid, fldName, fldDescription, fldFormId, fldMappings) VALUES (@filterId, @name, @description, @formId, @mappings);",
                this.provider.CreateInParameter("@filterId", DbType.Guid, filter.Id),
                this.provider.CreateInParameter("@name", DbType.String, filter.Name),
                this.provider.CreateInParameter("@description", DbType.String, filter.Description ?? string.Empty),
                this.provider.CreateInParameter("@formId", DbType.Guid, filter.FormId),
                this.provider.CreateInParameter("@mappings", DbType.String, mappings.ToString(SaveOptions.DisableFormatting)));
        }

        public void DeleteDashboardFilter(Guid filterId)
        {
            this.provider.ExecuteNonQuery(CommandType.Text, "DELETE FROM tblDashboardFilters WHERE fldGuid = @filterId",
                this.provider.CreateInParameter("@filterId", DbType.Guid, filterId));
        }

        private List<DashboardFilter> ReadDashboardFilters(string commandText, params DbParameter[] parameters)
        {
            var filters = new List<DashboardFilter>();
            using (IDataReader reader = this.provider.ExecuteReader(CommandType.Text, commandText, parameters))
            {
                while (reader.Read())
                {
                    var filter = new DashboardFilter(reader.GetGuid(0))
                    {
                        Name = reader.GetString(1),
                        Description = reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
                        FormId = reader.IsDBNull(3) ? Guid.Empty : reader.GetGuid(3),
                    };
                    if (!reader.IsDBNull(4))
                    {
                        // Only Mapping children of the stored root are read. The (bool) cast
                        // throws when an enabled attribute is missing, and the XML
                        // UpdateDashboardFilter writes always has one.
                        foreach (XElement mapping in XElement.Parse(reader.GetString(4)).Elements("Mapping"))
                            filter.Mappings.Add(new DashboardFilterFormDataMapping((string)mapping.Attribute("source"), (string)mapping.Attribute("target"), (bool)mapping.Attribute("enabled")));
                    }
                    filters.Add(filter);
                }
            }
            return filters;
        }

        #endregion

        private static XmlDocument ToXmlDocument(XElement root)
        {
            var document = new XmlDocument();
            // Copies the LINQ to XML tree into an XmlDocument, the type these methods return, by
            // serializing it unformatted and loading it again.
            document.LoadXml(root.ToString(SaveOptions.DisableFormatting));
            return document;
        }
    }
}
