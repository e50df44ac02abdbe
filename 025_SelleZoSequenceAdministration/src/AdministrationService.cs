using System;
using System.Data;
using System.IO;
using System.Xml.Serialization;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using System.Data.Common;
using System.Transactions;

using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Administration.ActiveDirectory;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Administration
{
    /// <summary>
    /// This service allows to carry out administration tasks that are used by the Administration pages
    /// </summary>
    public class AdministrationService : WorkflowEngineService, IAdministrationService, IAdministrationServiceEx, IActiveDirectoryAdministrationService
    {
        /// <summary>
        /// Returns the employee titles by language coded
        /// </summary>
        /// <returns></returns>
        IDataReader IAdministrationService.GetEmployeeTitles()
        {
            return this.Engine.GetDataProvider<IAdministrationDataProvider>().GetEmployeeTitles();
        }

        /// <summary>
        /// Returns the calendar list
        /// </summary>
        /// <returns></returns>
        IDataReader IAdministrationService.GetCalendars()
        {
            return this.Engine.GetDataProvider<IAdministrationDataProvider>().GetCalendars();
        }

        /// <summary>
        /// Returns the page information collection of the specified language
        /// </summary>
        /// <param name="prmGroupId">The group identifier, contains the names of pages</param>
        /// <param name="prmEmpLng">The desired language</param>
        /// <returns></returns>
        IDataReader IAdministrationService.GetLabels(int prmGroupId, string prmEmpLng)
        {
            return this.Engine.GetDataProvider<IAdministrationDataProvider>().GetLabels(prmGroupId, prmEmpLng);
        }

        /// <summary>
        /// Checks if a user is global administrator
        /// </summary>
        /// <param name="userId">User identifier</param>
        /// <returns></returns>
        string IAdministrationService.IsGlobalAdmin(int userId)
        {
            return this.Engine.GetDataProvider<IAdministrationDataProvider>().IsGlobalAdmin(userId);
        }

        /// <summary>
        /// Returns the employee data
        /// </summary>
        /// <param name="userId">User identifier</param>
        /// <returns></returns>
        IDataReader IAdministrationService.GetEmployeeData(int userId)
        {
            return this.Engine.GetDataProvider<IAdministrationDataProvider>().GetEmployeeData(userId);
        }

        /// <summary>
        /// Returns the starting page of a specified language 
        /// </summary>
        /// <param name="culture">Alphabetic code of the language</param>
        /// <returns></returns>
        IDataReader IAdministrationService.GetStartPage(string culture)
        {
            return this.Engine.GetDataProvider<IAdministrationDataProvider>().GetStartPage(culture);
        }

        /// <summary>
        /// Returns the date format
        /// </summary>
        /// <returns></returns>
        IDataReader IAdministrationService.GetFormatDate()
        {
            return this.Engine.GetDataProvider<IAdministrationDataProvider>().GetFormatDate();
        }

        /// <summary>
        /// Returns the name of the language
        /// </summary>
        /// <param name="language">Alphabetic code of the language</param>
        /// <returns></returns>
        string IAdministrationService.GetLanguageName(string language)
        {
            return this.Engine.GetDataProvider<IAdministrationDataProvider>().GetLanguageName(language);
        }

        /// <summary>
        /// Executes a complex search in a table
        /// </summary>
        /// <param name="tableName">Name of the table where the search will be executed</param>
        /// <param name="textFieldName">Name of the display field </param>
        /// <param name="valueFieldName">Name of the search field</param>
        /// <param name="searchValue">Search text</param>
        /// <param name="numberOfResults">Number of results the search should return </param>
        /// <returns></returns>
        IDataReader IAdministrationService.GetAdvancedComboData(string tableName, string textFieldName, string valueFieldName, string searchValue, int numberOfResults)
        {
            return this.Engine.GetDataProvider<IAdministrationDataProvider>().GetAdvancedComboData(tableName, textFieldName, valueFieldName, searchValue, numberOfResults);
        }

        /// <summary>
        /// Gets the table definition
        /// </summary>
        /// <param name="tableName">Name of the table</param>
        /// <returns></returns>
        IDataReader IAdministrationService.GetTableDefinition(string tableName)
        {
            return this.Engine.GetDataProvider<IAdministrationDataProvider>().GetTableDefinition(tableName);
        }

        /// <summary>
        /// Returns the user tables
        /// </summary>
        /// <param name="culture">Alphabetic code of the language</param>
        /// <returns></returns>
        IDataReader IAdministrationService.GetUserTables(string culture)
        {
            return this.Engine.GetDataProvider<IAdministrationDataProvider>().GetUserTables(culture);
        }

        /// <summary>
        /// Returns the general tables
        /// </summary>
        /// <param name="culture">Alphabetic code of the language</param>
        /// <returns></returns>
        IDataReader IAdministrationService.GetGeneralTables(string culture)
        {
            return this.Engine.GetDataProvider<IAdministrationDataProvider>().GetGeneralTables(culture);
        }

        /// <summary>
        /// Returns the external tables
        /// </summary>
        /// <returns></returns>
        IDataReader IAdministrationService.GetExternalTables()
        {
            return this.Engine.GetDataProvider<IAdministrationDataProvider>().GetExternalTables();
        }

        /// <summary>
        /// Returns the columns of a selected table
        /// </summary>
        /// <param name="tableName">Name of the selected table</param>
        /// <returns></returns>
        IDataReader IAdministrationService.GetTableSyscolumns(string tableName)
        {
            return this.Engine.GetDataProvider<IAdministrationDataProvider>().GetTableSyscolumns(tableName);
        }

        /// <summary>
        /// Returns the fields of the selected table
        /// </summary>
        /// <param name="tableName">Name of the selected table</param>
        /// <returns></returns>
        IDataReader IAdministrationService.GetTableFields(string tableName)
        {
            return this.Engine.GetDataProvider<IAdministrationDataProvider>().GetTableFields(tableName);
        }

        /// <summary>
        /// Returns the fields of the selected table
        /// </summary>
        /// <param name="tableName">Name of the selected table</param>
        /// <param name="culture">Alphabetic code of the selected language</param>
        /// <returns></returns>
        IDataReader IAdministrationService.GetTableFields(string tableName, string culture)
        {
            return this.Engine.GetDataProvider<IAdministrationDataProvider>().GetTableFields(tableName, culture);
        }

        /// <summary>
        /// Returns the fields of the selected table
        /// </summary>
        /// <param name="tableId">Identtifier of the selected table</param>
        /// <param name="culture">Alphabetic code of the selected language</param>
        /// <returns></returns>
        IDataReader IAdministrationService.GetTableFields(Guid tableId, string culture)
        {
            return this.Engine.GetDataProviderWithCheck<IAdministrationDataProvider>().GetTableFields(tableId, culture);
        }

        /// <summary>
        /// Gets the table searchable columns 
        /// </summary>
        /// <param name="tableName">Name of the selected table</param>
        /// <returns></returns>
        IDataReader IAdministrationService.GetTableSearchableFields(string tableName)
        {
            return this.Engine.GetDataProviderWithCheck<IAdministrationDataProvider>().GetTableSearchableFields(tableName);
        }
        
        /// <summary>
        /// Gets the table searchable columns 
        /// </summary>
        /// <param name="tableName">Name of the selected table</param>
        /// <returns></returns>
        IDataReader IAdministrationService.GetTableSearchableFields(string tableName, string culture)
        {
            return this.Engine.GetDataProviderWithCheck<IAdministrationDataProvider>().GetTableSearchableFields(tableName, culture);
        }

        /// <summary>
        /// Gets the table searchable columns 
        /// </summary>
        /// <param name="tableId">Identifier of the selected table</param>
        /// <returns></returns>
        IDataReader IAdministrationService.GetTableSearchableFields(Guid tableId, string culture)
        {
            return this.Engine.GetDataProviderWithCheck<IAdministrationDataProvider>().GetTableSearchableFields(tableId, culture);
        }

        /// <summary>
        /// Updates the information of the fields of a table
        /// </summary>
        /// <param name="tableName">Name of the selected table</param>
        /// <param name="tableAlias">Alias name of the selected table</param>
        /// <param name="fieldsList">List of fields to be modified</param>
        /// <param name="culture">Alphabetic code of the language</param>
        /// <param name="tableId">Identifier of the selected table</param>
        /// <returns></returns>
        string IAdministrationService.UpdateTableFields(string tableName, string tableAlias, string fieldsList, Guid tableId, string culture)
        {
            string updateTableFieldsResult = this.Engine.GetDataProvider<IAdministrationDataProvider>().UpdateTableFields(tableName, tableAlias, fieldsList, tableId, culture);
            // The notification is sent only after the provider update has returned. If the update
            // throws, no workspace change is announced.
            INotificationService service = this.Engine.GetService<INotificationService>();
            if (service != null)
            {
                // The entity namespace is built as "user:" followed by the table name; for a table
                // named Orders it is "user:Orders". The change action is the default value of the
                // enum.
                EntityModelWorkspaceNotificationMessage notification = new EntityModelWorkspaceNotificationMessage((EntityNamespace)$"user:{tableName}", default(EntityModelWorkspaceChangeAction));
                service.Notify(notification);
            }
            return updateTableFieldsResult;
        }

        /// <summary>
        /// Removes from the table a column 
        /// </summary>
        /// <param name="tableName">Name of the selected table</param>
        /// <param name="fieldName">Name of the selected column</param>
        /// <returns></returns>
        string IAdministrationService.RemoveTableFields(string tableName, string fieldName)
        {
            return this.Engine.GetDataProvider<IAdministrationDataProvider>().RemoveTableFields(tableName, fieldName);
        }

        /// <summary>
        /// Returns the name of the selected table
        /// </summary>
        /// <param name="tableId">Identifier of the table to return its name</param>
        /// <param name="culture">Alphabetic code of the language</param>
        /// <returns></returns>
        string[] IAdministrationService.GetTableName(Guid tableId, string culture)
        {
            return this.Engine.GetDataProviderWithCheck<IAdministrationDataProvider>().GetTableName(tableId, culture);
        }

        /// <summary>
        /// Returns the name of the selected table
        /// </summary>
        /// <param name="tableName">Name of the table to return its name</param>
        /// <param name="culture">Alphabetic code of the language</param>
        /// <param name="tableId">Identifier of the table</param>
        /// <returns></returns>
        string[] IAdministrationService.GetTableName(string tableName, string culture, ref Guid tableId)
        {
            return this.Engine.GetDataProviderWithCheck<IAdministrationDataProvider>().GetTableName(tableName, culture, ref tableId);
        }

        /// <summary>
        /// Returns the rows of a table
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="culture"></param>
        /// <param name="searchCriteria"></param>
        /// <param name="dateFormat"></param>
        /// <param name="keyField"></param>
        /// <returns></returns>
        DataSet IAdministrationService.GetTableRows(string tableName, string culture, string searchCriteria, string dateFormat, string keyField)
        {
            return this.Engine.GetDataProviderWithCheck<IAdministrationDataProvider>().GetTableRows(tableName, culture, searchCriteria, dateFormat, keyField);
        }
        
        /// <summary>
        /// Returns the rows of a table
        /// </summary>
        /// <param name="tableId"></param>
        /// <param name="tableName"></param>
        /// <param name="culture"></param>
        /// <param name="searchCriteria"></param>
        /// <param name="dateFormat"></param>
        /// <param name="keyField"></param>
        /// <returns></returns>
        DataSet IAdministrationService.GetTableRows(Guid tableId, string tableName, string culture, string searchCriteria, string dateFormat, string keyField)
        {
            return this.Engine.GetDataProviderWithCheck<IAdministrationDataProvider>().GetTableRows(tableId, tableName, culture, searchCriteria, dateFormat, keyField);
        }

        /// <summary>
        /// Returns the column type
        /// </summary>
        /// <param name="tableName">Name of the selected table</param>
        /// <param name="columnName">Name of the selected column</param>
        /// <returns></returns>
        byte IAdministrationService.GetColumnType(string tableName, string columnName)
        {
            return this.Engine.GetDataProviderWithCheck<IAdministrationDataProvider>().GetColumnType(tableName, columnName);
        }

        /// <summary>
        /// Gets the employee info
        /// </summary>
        /// <param name="searchCriteria">The desired search criteria</param>
        /// <returns></returns>
        DataSet IAdministrationService.GetEmployees(string searchCriteria)
        {
            return this.Engine.GetDataProviderWithCheck<IAdministrationDataProvider>().GetEmployees(searchCriteria);
        }

        /// <summary>
        /// Gets the pages information
        /// </summary>
        /// <param name="pageNumber">Page identifier</param>
        IDataReader IAdministrationService.GetMenu(int pageNumber, string culture)
        {
            return this.Engine.GetDataProviderWithCheck<IAdministrationDataProvider>().GetMenu(pageNumber, culture);
        }

        /// <summary>
        /// Gets the texts of the default Administration pages and adds them into the collection
        /// received from the Sequence Workflow Document
        /// </summary>
        /// <param name="texts">The collection of texts received from the Sequence Workflow Document</param>
        /// <param name="buttons">The collection of buttons received from the Sequence Workflow Document</param>
        /// <param name="messages">The collection of messages received from the Sequence Workflow Document</param>
        /// <param name="culture">The preferred language of the user</param>
        /// <param name="pageName">The page name</param>
        public void GetGlobalPageTexts(string[] texts, string[] buttons, string[] messages, string culture, string pageName)
        {
            IAdministrationDataProvider dataProvider = this.Engine.GetDataProviderWithCheck<IAdministrationDataProvider>();

            if (dataProvider != null)
            {
                dataProvider.GetGlobalPageTexts(texts, buttons, messages, culture, pageName);
            }
        }

        /// <summary>
        /// Gets the texts of the default system texts and adds them into the collection
        /// received from Sequence Workflow Document
        /// </summary>
        /// <param name="texts">The collection of texts received from the Sequence Workflow Document</param>
        /// <param name="culture">The alphabetic code of the language</param>
        /// <param name="pageName">The name of the page</param>
        string[] IAdministrationService.GetGlobalSystemText(string[] texts, string culture, string pageName)
        {
            // Each text id is written as an <id> element under a root element named systemText.
            // For example, the ids A and B become <systemText><id>A</id><id>B</id></systemText>.
            string idsXml = BuildXmlString("systemText", texts);

            IAdministrationDataProvider dataProvider = Engine.GetDataProviderWithCheck<IAdministrationDataProvider>();
            if (dataProvider != null)
            {
                // When no provider is available, the incoming texts array is returned unchanged.
                texts = dataProvider.GetGlobalSystemText(texts, culture, pageName, idsXml);
            }

            return texts;
        }

        /// <summary>
        /// The values are placed into the XML as they are, with no escaping. A value that contains
        /// &lt; or &amp; therefore produces XML that is not well-formed.
        /// </summary>
        private static string BuildXmlString(string xmlRootName, string[] values)
        {
            var sb = new System.Text.StringBuilder();
            sb.AppendFormat("<{0}>", xmlRootName);
            // An empty values array still yields the root element alone. A null array throws a
            // NullReferenceException.
            for (int i = 0; i < values.Length; i++)
            {
                sb.AppendFormat("<id>{0}</id>", values[i]);
            }
            sb.AppendFormat("</{0}>", xmlRootName);
            return sb.ToString();
        }

        /// <summary>
        /// Gets the filtered information for a combo
        /// </summary>
        /// <param name="filterValue">The applied filter value</param>
        /// <param name="filterColumn">The column to filter</param>
        /// <param name="colOrder">The order</param>
        /// <param name="tableName">The table name</param>
        /// <param name="pageSize">The page size</param>
        /// <param name="pageNum">The number of pages to be shown</param>
        /// <param name="searchValue">The searched value</param>
        /// <returns>A datareader with the filtered information</returns>
        public IDataReader GetDataForFilteredCombo(string filterValue, string filterColumn, int colOrder, string tableName, int pageSize, int pageNum, string searchValue)
        {
            // The result stays null when no provider is available, so callers must check for null
            // before reading.
            IDataReader dr = null;
            IAdministrationDataProvider dataProvider = this.Engine.GetDataProviderWithCheck<IAdministrationDataProvider>();

            if (dataProvider != null)
            {
                dr = dataProvider.GetDataForFilteredCombo(filterValue, filterColumn, colOrder, tableName, pageSize, pageNum, searchValue);
            }
            return dr;
        }

        /// <summary>
        /// Gets the information for a paginated combo
        /// </summary>
        /// <param name="pageSize">The page size</param>
        /// <param name="pageNum">The number of pages to be shown</param>
        /// <param name="tableName">The table name</param>
        /// <param name="columnName"></param>
        /// <param name="columnValue"></param>
        /// <param name="searchValue">The searched value</param>
        /// <param name="empId"></param>
        /// <param name="IactId"></param>
        /// <returns>A datareader with the information for the paginated combo</returns>
        public IDataReader GetDataForCombo(int pageSize, int pageNum, string tableName, string columnName, string columnValue, string searchValue, int empId, int IactId)
        {
            IDataReader dr = null;
            IAdministrationDataProvider dataProvider = this.Engine.GetDataProviderWithCheck<IAdministrationDataProvider>();

            if (dataProvider != null)
            {
                dr = dataProvider.GetDataForCombo(pageSize, pageNum, tableName, columnName, columnValue, searchValue, empId, IactId);
            }

            return dr;
        }

        /// <summary>
        /// Gets the stored procedures
        /// </summary>
        /// <returns>The system stored procedures and their description</returns>
        public IDataReader GetStoredProcedures()
        {
            IDataReader dr = null;
            IAdministrationDataProvider dataProvider = this.Engine.GetDataProviderWithCheck<IAdministrationDataProvider>();

            if (dataProvider != null)
            {
                dr = dataProvider.GetStoredProcedures();
            }

            return dr;
        }

        /// <summary>
        /// Gets the system functions list
        /// </summary>
        /// <returns>
        /// Function id dataReader
        /// </returns>
        public IDataReader GetFunctions()
        {
            IDataReader dr = null;
            IAdministrationDataProvider dataProvider = this.Engine.GetDataProviderWithCheck<IAdministrationDataProvider>();

            if (dataProvider != null)
            {
                dr = dataProvider.GetFunctions();
            }

            return dr;
        }

        /// <summary>
        /// Gets the organizational roles
        /// </summary>
        /// <returns>The organizational roles</returns>
        public IDataReader GetOrganizationRoles()
        {
            IDataReader dr = null;
            IAdministrationDataProvider dataProvider = this.Engine.GetDataProviderWithCheck<IAdministrationDataProvider>();

            if (dataProvider != null)
            {
                dr = dataProvider.GetOrganizationRoles();
            }

            return dr;
        }

        /// <summary>
        /// Gets the parameters of a stored procedure
        /// </summary>
        /// <returns>The parameters of the stored procedure</returns>
        public DbParameterCollection GetSpParameters(string spName, out string xmlParameters)
        {
            DbParameterCollection dr = null;
            // xmlParameters is set to an empty string first so that the out value is defined even
            // when no provider is available.
            xmlParameters = string.Empty;
            IAdministrationDataProvider dataProvider = this.Engine.GetDataProviderWithCheck<IAdministrationDataProvider>();

            if (dataProvider != null)
            {
                dr = dataProvider.GetSpParameters(spName, out xmlParameters);
            }

            return dr;
        }

        /// <summary>
        /// Gets the values and text to show into a combo which belongs to a filter relationship
        /// </summary>
        /// <param name="tableName">The table name</param>
        /// <param name="fieldName">The field name</param>
        /// <param name="sourceCombo">The source combo table name</param>
        /// <param name="sourceFldName">The source combo key field name</param>
        /// <param name="fldValue">The combo value</param>
        /// <param name="dataTextField">Datatext field</param>
        /// <param name="dataValueField">Data value field</param>
        /// <returns>The datatext and datavalue</returns>
        public IDataReader GetComboFilter(string tableName, string fieldName, string sourceCombo, string sourceFldName, string fldValue, string dataTextField, string dataValueField)
        {
            IDataReader dr = null;
            IAdministrationDataProvider dataProvider = this.Engine.GetDataProviderWithCheck<IAdministrationDataProvider>();

            if (dataProvider != null)
            {
                dr = dataProvider.GetComboFilter(tableName, fieldName, sourceCombo, sourceFldName, fldValue, dataTextField, dataValueField);
            }

            return dr;
        }

        /// <summary>
        /// Gets the tables that belong to a workflow
        /// </summary>
        /// <param name="workflowSpaceId">The workflow guid id</param>
        /// <param name="tableNames">The table names to be filter</param>
        /// <param name="userId">The user id</param>
        /// <param name="culture"></param>
        /// <param name="isGlobalAdmin">Indicates if the user has all roles</param>
        /// <returns>The table guid id and its alias</returns>
        public IDataReader GetWorkflowTables(Guid workflowSpaceId, IEnumerable<string> tableNames, int userId, string culture, bool isGlobalAdmin)
        {
            IDataReader dr = null;
            IAdministrationDataProvider dataProvider = this.Engine.GetDataProviderWithCheck<IAdministrationDataProvider>();

            if (dataProvider != null)
            {
                dr = dataProvider.GetWorkflowTables(workflowSpaceId, tableNames, userId, culture, isGlobalAdmin);
            }
            return dr;
        }

        /// <summary>
        /// Serializes the property value.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private string SerializeProperty(DataBindingAttribute attribute, object value)
        {
            // The property is serialized with an XmlSerializer built for the type named in the
            // attribute, not for the runtime type of the value. The value must be assignable to
            // that type.
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            StringWriter stringWriter = new StringWriter(stringBuilder);
            try
            {
                XmlSerializer serializer = new XmlSerializer(attribute.Type);
                serializer.Serialize(stringWriter, value);
            }
            finally
            {
                // Closing the StringWriter does not discard the StringBuilder, so its contents can
                // still be read after the finally block.
                stringWriter.Close();
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Adds a system definition object.
        /// </summary>
        /// <param name="systemDefinition">The system definition object.</param>
        /// <param name="tableId"></param>
        public void AddSystemDefinition(ISystemDefinitionObject systemDefinition, Guid tableId)
        {
            var workflowDefinitionService = this.Engine.GetServiceWithCheck<IWorkflowDefinitionService>();
            // The data source for tableId must have an executor that implements
            // IDbTableDataSourceExecutor. Otherwise this cast throws before any field is read.
            var dependencyDataProviderExecutor = (IDbTableDataSourceExecutor)workflowDefinitionService.DataManager.GetDataSourceDefinition(tableId).GetExecutor();            
            Type type = systemDefinition.GetType();
            Dictionary<string, object> insertFieldValues = new Dictionary<string, object>();
            // Static and non-public properties are also scanned, so any DataBindingAttribute on
            // such a property becomes a column too.
            foreach (PropertyInfo systemPropertyInfo in type.GetProperties(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(p => Attribute.IsDefined(p, typeof(DataBindingAttribute))))
            {
                DataBindingAttribute dataBindingAttribute = (DataBindingAttribute)Attribute.GetCustomAttribute(systemPropertyInfo, typeof(DataBindingAttribute));
                object value = systemPropertyInfo.GetValue(systemDefinition, null);
                // A property with no serialization type is stored directly, or encrypted as text
                // when Encrypt is set. A property with a type is stored as its XML text.
                if (dataBindingAttribute.Type == null)
                {
                    if (dataBindingAttribute.Encrypt == true)
                    {
                        // Encryption calls ToString on the value, so a null property value marked
                        // for encryption throws.
                        insertFieldValues[dataBindingAttribute.ColumnName] = Cryptography.Encrypt(value.ToString());
                    }
                    else
                    {
                        // If two properties map to the same column name, the last one enumerated
                        // wins. The indexer overwrites the earlier entry without complaint.
                        insertFieldValues[dataBindingAttribute.ColumnName] = value;
                    }
                }
                else
                {
                    insertFieldValues[dataBindingAttribute.ColumnName] = SerializeProperty(dataBindingAttribute, value);
                }
            }
            // If no bound properties are found, nothing is inserted and the data manager is not
            // refreshed.
            if (insertFieldValues.Keys.Count > 0)
            {
                dependencyDataProviderExecutor.ExecuteInsert(insertFieldValues);
                // The data manager cache for the table is refreshed only after the insert
                // succeeds, so readers see the new row.
                workflowDefinitionService.DataManager.Refresh(tableId);
            }
        }

        /// <summary>
        /// Updates the system definition object.
        /// </summary>
        /// <param name="systemDefinition">The system definition object.</param>
        /// <param name="tableId"></param>
        public void UpdateSystemDefinition(ISystemDefinitionObject systemDefinition, Guid tableId)
        {
            var workflowDefinitionService = this.Engine.GetServiceWithCheck<IWorkflowDefinitionService>();
            var dependencyDataProviderExecutor = (IDbTableDataSourceExecutor)workflowDefinitionService.DataManager.GetDataSourceDefinition(tableId).GetExecutor();
            Type type = systemDefinition.GetType();
            Dictionary<string, object> updateFieldValues = new Dictionary<string, object>();
            Dictionary<string, object> updateWhereClause = new Dictionary<string, object>();
            foreach (PropertyInfo systemPropertyInfo in type.GetProperties(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(p => Attribute.IsDefined(p, typeof(DataBindingAttribute))))
            {
                DataBindingAttribute dataBindingAttribute = (DataBindingAttribute)Attribute.GetCustomAttribute(systemPropertyInfo, typeof(DataBindingAttribute));
                object value = systemPropertyInfo.GetValue(systemDefinition, null);
                if (dataBindingAttribute.Type == null)
                {
                    if (dataBindingAttribute.Encrypt == true)
                    {
                        updateFieldValues[dataBindingAttribute.ColumnName] = Cryptography.Encrypt(value.ToString());
                    }
                    else
                    {
                        updateFieldValues[dataBindingAttribute.ColumnName] = value;
                    }
                }
                else
                {
                    updateFieldValues[dataBindingAttribute.ColumnName] = SerializeProperty(dataBindingAttribute, value);
                }
                // Only the property literally named "Id" goes into the where clause, matched
                // case-sensitively. The Id column also stays in the set of updated values.
                if (systemPropertyInfo.Name == "Id")
                {
                    updateWhereClause[dataBindingAttribute.ColumnName] = value;
                }
            }
            if (updateFieldValues.Keys.Count > 0)
            {
                // If the type has no "Id" property, the where clause passed to the executor is
                // empty.
                dependencyDataProviderExecutor.ExecuteUpdate(updateFieldValues, updateWhereClause);
                workflowDefinitionService.DataManager.Refresh(tableId);
            }
        }

        /// <summary>
        /// Deletes the system definition object.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="tableId"></param>
        public void DeleteSystemDefinition(Guid id, Guid tableId)
        {
            var workflowDefinitionService = this.Engine.GetServiceWithCheck<IWorkflowDefinitionService>();
            var dataSourceDefinition = workflowDefinitionService.DataManager.GetDataSourceDefinition(tableId);
            var dependencyDataProviderExecutor = (IDbTableDataSourceExecutor)dataSourceDefinition.GetExecutor();
            var whereClause = new Dictionary<string, object>();
            // The delete is keyed on the first key field of the data source only. A data source
            // with no key fields throws here.
            whereClause.Add(dataSourceDefinition.KeyFields[0], id);
            dependencyDataProviderExecutor.ExecuteDelete(whereClause);
            // The cache is refreshed after the delete so that the removed definition is no longer
            // returned.
            workflowDefinitionService.DataManager.Refresh(tableId);
        }

        /// <summary>
        /// Returns the children of the selected category in order to manage the nodes of the Tree View control
        /// </summary>
        /// <param name="userId">User identifier</param>
        /// <param name="parentId">Category identifier</param>
        /// <param name="readOnly">If true indicates that the current user doesn't have any kind of permission to modify the returned list</param>
        /// <returns></returns>
        public IDataReader GetCategorySubTree(int userId, Guid parentId, bool readOnly)
        {
            IDataReader dr = null;
            IAdministrationDataProvider dataProvider = this.Engine.GetDataProviderWithCheck<IAdministrationDataProvider>();
            // Permissions are resolved before the provider is checked, so a failing user lookup
            // throws even when no provider is present.
            GetUserGlobalPermissions(userId, out bool isAdmin, out bool isDeveloper);
            if (dataProvider != null)
            {
                dr = dataProvider.GetCategorySubTree(userId, parentId, isAdmin, isDeveloper, readOnly);
            }

            return dr;
        }

        /// <summary>
        /// Gets the category sub tree.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="parentId">The parent id.</param>
        /// <param name="startIndex">The start index.</param>
        /// <param name="count">The count.</param>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        public IDataReader GetCategorySubTree(int userId, Guid parentId, int startIndex, int count, string filter)
        {
            IDataReader dr = null;
            IAdministrationDataProvider dataProvider = this.Engine.GetDataProviderWithCheck<IAdministrationDataProvider>();
            GetUserGlobalPermissions(userId, out bool isAdmin, out bool isDeveloper);
            if (dataProvider != null)
            {
                dr = dataProvider.GetCategorySubTree(userId, parentId, isAdmin, isDeveloper, startIndex, count, filter);
            }

            return dr;
        }

        /// <summary>
        /// Gets all workflows.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <returns></returns>
        public IDataReader GetAllWorkflows(int userId)
        {
            IDataReader dr = null;
            IAdministrationDataProvider dataProvider = this.Engine.GetDataProviderWithCheck<IAdministrationDataProvider>();
            GetUserGlobalPermissions(userId, out bool isAdmin, out bool isDeveloper);
            if (dataProvider != null)
            {
                dr = dataProvider.GetAllWorkflows(userId, isAdmin, isDeveloper);
            }

            return dr;
        }

        /// <summary>
        /// Gets all workflows with pagination and search .
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <returns></returns>
        public IDataReader GetAllWorkflowsDashboard(int userId, int startIndex, int count, string filter)
        {
            IDataReader dr = null;
            IAdministrationDataProvider dataProvider = this.Engine.GetDataProviderWithCheck<IAdministrationDataProvider>();
            GetUserGlobalPermissions(userId, out bool isAdmin, out bool isDeveloper);
            if (dataProvider != null)
            {
                dr = dataProvider.GetAllWorkflowsDashboard(userId, isAdmin, isDeveloper, startIndex, count, filter);
            }

            return dr;
        }

        /// <summary>
        /// Checks the access to the selected category
        /// </summary>
        /// <param name="userId">User identifier</param>
        /// <param name="parentId">Category identifier</param>
        /// <param name="readOnly">If true indicates that the current user doesn't have any kind of permission to modify the returned list</param>
        /// <returns></returns>
        public IDataReader CheckAccessCategoriesAndWorkflows(int userId, Guid parentId, bool readOnly)
        {
            IDataReader dr = null;
            IAdministrationDataProvider dataProvider = this.Engine.GetDataProviderWithCheck<IAdministrationDataProvider>();
            GetUserGlobalPermissions(userId, out bool isAdmin, out bool isDeveloper);
            if (dataProvider != null)
            {
                dr = dataProvider.CheckAccessCategoriesAndWorkflows(userId, parentId, isAdmin, isDeveloper, readOnly);
            }

            return dr;
        }

        /// <summary>
        /// Gets the category
        /// </summary>
        /// <param name="id">The category identifier</param>
        /// <returns>Name and description of the selected category</returns>
        public IDataReader GetCategory(Guid id)
        {
            IDataReader dr = null;
            IAdministrationDataProvider dataProvider = this.Engine.GetDataProviderWithCheck<IAdministrationDataProvider>();

            if (dataProvider != null)
            {
                dr = dataProvider.GetCategory(id);
            }

            return dr;
        }

        /// <summary>
        /// Adds the category
        /// </summary>
        /// <param name="id">Category identifier</param>
        /// <param name="name">Name of the category</param>
        /// <param name="description">Description of the category</param>
        /// <param name="parentId">Identifies the parent of the new workflow</param>
        /// <param name="levelId">Level of the workflow</param>
        public void AddCategory(Guid id, string name, string description, Guid parentId, byte levelId)
        {
            IAdministrationDataProvider dataProvider = this.Engine.GetDataProviderWithCheck<IAdministrationDataProvider>();

            if (dataProvider != null)
            {
                dataProvider.AddCategory(id, name, description, parentId, levelId);
            }
        }

        /// <summary>
        /// Updates the category
        /// </summary>
        /// <param name="id">Category identifier</param>
        /// <param name="name">Name of the category</param>        
        /// <returns></returns>
        public Guid UpdateCategory(Guid id, string name)
        {
            // When no provider is available, Guid.Empty is returned to mean that nothing was
            // updated.
            Guid updateCategoryResult = Guid.Empty;
            IAdministrationDataProvider dataProvider = this.Engine.GetDataProviderWithCheck<IAdministrationDataProvider>();

            if (dataProvider != null)
            {
                updateCategoryResult = dataProvider.UpdateCategory(id, name);
            }

            return updateCategoryResult;
        }

        /// <summary>
        /// Deletes the category
        /// </summary>
        /// <param name="id">Category's identifier</param>
        public void DeleteCategory(Guid id)
        {
            IAdministrationDataProvider dataProvider = this.Engine.GetDataProviderWithCheck<IAdministrationDataProvider>();

            if (dataProvider != null)
            {
                dataProvider.DeleteCategory(id);
            }
        }

        /// <summary>
        /// Moves a category to another place in the hierarchy
        /// </summary>
        /// <param name="categoryId">The category's identifier</param>
        /// <param name="newParentId">The new category's parent identifier</param>
        public MoveResult MoveCategory(Guid categoryId, Guid newParentId)
        {
            IAdministrationDataProvider dataProvider = this.Engine.GetDataProviderWithCheck<IAdministrationDataProvider>();

            if (dataProvider != null)
                return dataProvider.MoveCategory(categoryId, newParentId);

            // A missing provider is reported as Failure rather than by throwing.
            return MoveResult.Failure;
        }

        /// <summary>
        /// Moves a workflow space to another category.
        /// </summary>
        /// <param name="workflowSpaceId">The workflow space id.</param>
        /// <param name="oldCategoryId">The old category id.</param>
        /// <param name="newCategoryId">The new category id.</param>
        /// <returns></returns>
        public MoveResult MoveWorkflowSpaceToCategory(Guid workflowSpaceId, Guid oldCategoryId, Guid newCategoryId)
        {
            IAdministrationDataProvider dataProvider = this.Engine.GetDataProviderWithCheck<IAdministrationDataProvider>();

            if (dataProvider != null)
                return dataProvider.MoveWorkflowSpaceToCategory(workflowSpaceId, oldCategoryId, newCategoryId);

            // A missing provider is reported as Failure, the same way MoveCategory reports it.
            return MoveResult.Failure;
        }

        /// <summary>
        /// Adds a workflow space to a category.
        /// </summary>
        /// <param name="workflowSpaceId">The workflow space id.</param>
        /// <param name="categoryId">The category id.</param>
        public void AddWorkflowSpaceToCategory(Guid workflowSpaceId, Guid categoryId)
        {
            IAdministrationDataProvider dataProvider = this.Engine.GetDataProviderWithCheck<IAdministrationDataProvider>();

            if (dataProvider != null)
                dataProvider.AddWorkflowSpaceToCategory(workflowSpaceId, categoryId);
        }

        /// <summary>
        /// Deletes the workflow space from the category.
        /// </summary>
        /// <param name="workflowSpaceId">The workflow space id.</param>
        /// <param name="categoryId">The category id.</param>
        public void DeleteWorkflowSpaceFromCategory(Guid workflowSpaceId, Guid categoryId)
        {
            IAdministrationDataProvider dataProvider = this.Engine.GetDataProviderWithCheck<IAdministrationDataProvider>();

            if (dataProvider != null)
            {
                dataProvider.DeleteWorkflowSpaceFromCategory(workflowSpaceId, categoryId);
            }
        }

        /// <summary>
        /// Gets the solutions.
        /// </summary>
        /// <param name="startIndex">The start index.</param>
        /// <param name="count">The count.</param>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        public IDataReader GetSolutions(int startIndex, int count, string filter)
        {
            IDataReader dr = null;
            IAdministrationDataProvider dataProvider = this.Engine.GetDataProviderWithCheck<IAdministrationDataProvider>();
            if (dataProvider != null)
            {
                dr = dataProvider.GetSolutions(startIndex, count, filter);
            }

            return dr;
        }

        /// <summary>
        /// Gets the statistic aggregate functions.
        /// </summary>
        /// <returns></returns>
        public IDataReader GetAggregateFunctions()
        {
            return this.Engine.GetDataProviderWithCheck<IAdministrationDataProvider>().GetAggregateFunctions();
        }

        /// <summary>
        /// Validates the statistic expression setted on the administration site.
        /// </summary>
        /// <param name="workflowId">The workflow id.</param>
        /// <param name="expression">The expression value.</param>
        public void ValidateStatisticExpression(Guid workflowId, string expression)
        {
            this.Engine.GetDataProviderWithCheck<IAdministrationDataProvider>().ValidateStatisticExpression(workflowId, expression);
        }

        /// <summary>
        /// Builds the command using de connection string by default in configurations.
        /// </summary>
        /// <param name="commandText">The command text.</param>
        /// <param name="commandType">Type of the command.</param>
        /// <returns></returns>
        public DbCommand BuildCommand(string commandText, CommandType commandType)
        {
            return this.BuildCommand(DbConnectionDefinition.DefaultConnectionName, commandText, commandType);
        }

        /// <summary>
        /// Builds the command using any connection.
        /// </summary>
        /// <param name="connectionName">Name of the connection.</param>
        /// <param name="commandText">The command text.</param>
        /// <param name="commandType">Type of the command.</param>
        /// <returns></returns>        
        public DbCommand BuildCommand(string connectionName, string commandText, CommandType commandType)
        {
            string connectionString = null;

            // A blank name or the default name, compared without regard to case, uses the
            // configured database. Any other name is looked up among the stored connection
            // definitions.
            if (string.IsNullOrWhiteSpace(connectionName) ||
                DbConnectionDefinition.DefaultConnectionName.Equals(connectionName, StringComparison.OrdinalIgnoreCase))
            {
                connectionString = ConfigUtil.GetDatabase().ConnectionString;
            }
            else
            {
                // A new SystemDataManager is created on every call to resolve a named connection.
                SystemDataManager dataManager = new SystemDataManager(this.Engine);

                connectionString = DbConnectionDefinition.GetConnection(dataManager, connectionName).ConnectionString;
            }

            return this.Engine.GetDataProviderWithCheck<IAdministrationDataProviderEx>().BuildCommand(connectionString, commandText, commandType);
        }

        /// <summary>
        /// Gets the user stored procedures.
        /// </summary>
        /// <returns>
        /// An IDataReader with the user stored procedures
        /// </returns>
        public IDataReader GetUserStoredProcedures()
        {
            return this.Engine.GetDataProviderWithCheck<IAdministrationDataProviderEx>().GetUserStoredProcedures();
        }

        /// <summary>
        /// Gets the user stored procedures from database with the specified connection string.
        /// <param name="connectionName">Name of the connection.</param>
        /// </summary>
        /// <returns>
        /// The names of the user stored procedures
        /// </returns>
        public IEnumerable<string> GetUserStoredProcedures(string connectionName)
        {
            SystemDataManager manager = new SystemDataManager(this.Engine);
            DbConnectionDefinition connection = null;

            // Gets the connection definition
            if (string.IsNullOrEmpty(connectionName) || DbConnectionDefinition.DefaultConnectionName.Equals(connectionName, StringComparison.OrdinalIgnoreCase))
                connection = DbConnectionDefinition.GetDefaultConnection();
            else                
                connection = DbConnectionDefinition.GetConnection(manager, connectionName);

            return this.GetUserStoredProcedures(connection);
        }

        /// <summary>
        /// Gets the user stored procedures from database.
        /// </summary>
        /// <param name="connection">The connection definition</param>
        /// <returns>
        /// The names of the user stored procedures
        /// </returns>
        public IEnumerable<string> GetUserStoredProcedures(DbConnectionDefinition connection)
        {
            return this.Engine.GetDataProviderWithCheck<IAdministrationDataProviderEx>().GetUserStoredProcedures(connection);
        }

        /// <summary>
        /// Gets the query schema.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <param name="commandType">Type of the command.</param>
        /// <returns></returns>
        public DataTable GetQuerySchema(string query, CommandType commandType)
        {
            return this.GetQuerySchema(DbConnectionDefinition.DefaultConnectionName, query, commandType);
        }

        /// <summary>
        /// Gets the query schema.
        /// </summary>
        /// <param name="connectionName">Name of the connection.</param>
        /// <param name="query">The query.</param>
        /// <param name="commandType">Type of the command.</param>
        /// <returns></returns>
        public DataTable GetQuerySchema(string connectionName, string query, CommandType commandType)
        {
            string connectionString = null;

            // This applies the same connection rule as BuildCommand: a blank name or the default
            // name uses the configured database string.
            if (string.IsNullOrWhiteSpace(connectionName) ||
                DbConnectionDefinition.DefaultConnectionName.Equals(connectionName, StringComparison.OrdinalIgnoreCase))
            {
                connectionString = ConfigUtil.GetDatabase().ConnectionString;
            }
            else
            {
                SystemDataManager dataManager = new SystemDataManager(this.Engine);

                connectionString = DbConnectionDefinition.GetConnection(dataManager, connectionName).ConnectionString;
            }

            return this.Engine.GetDataProviderWithCheck<IAdministrationDataProviderEx>().GetQuerySchema(connectionString, query, commandType);
        }

        /// <summary>
        /// Determines whether the user has permissions on tables.
        /// </summary>
        /// <param name="userId">The user id.</param>
        public bool UserHasPermissionsOnTables(int userId)
        {
            return this.Engine.GetDataProviderWithCheck<IAdministrationDataProviderEx>().UserHasPermissionsOnTables(userId);
        }

        /// <summary>
        /// Gets the tables administration tree.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="parentTableId">The parent table id.</param>
        public IDataReader GetTablesAdministartionTree(int userId, Guid parentTableId)
        {
            return this.Engine.GetDataProviderWithCheck<IAdministrationDataProviderEx>().GetTablesAdministartionTree(userId, parentTableId);
        }

        /// <summary>
        /// Gets the workspaces with tables.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <returns>Information data reader with the workspace with tables</returns>
        public IDataReader GetWorkspacesWithTables(int userId)
        {
            return this.Engine.GetDataProviderWithCheck<IAdministrationDataProviderEx>().GetWorkspacesWithTables(userId);
        }

        /// <summary>
        /// Gets the tables by workspace.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="workspaceId">The workspace id.</param>
        /// <returns>Information data reader with the tables</returns>
        public IDataReader GetTablesByWorkspace(int userId, Guid workspaceId)
        {
            return this.Engine.GetDataProviderWithCheck<IAdministrationDataProviderEx>().GetTablesByWorkspace(userId, workspaceId);
        }

        /// <summary>
        /// Gets the Sequence product information: product name, version and editions.
        /// </summary>
        /// <returns>
        /// A data reader with the Sequence product name, version and editions
        /// </returns>
        public IDataReader GetProductInformation()
        {
            return this.Engine.GetDataProviderWithCheck<IAdministrationDataProviderEx>().GetProductInformation();
        }

        /// <summary>
        /// Gets the open instances count.
        /// </summary>
        /// <returns>All the open instances, grouped by workflow version</returns>
        public IDictionary<string, int> GetOpenInstancesCount(Guid workspaceId)
        {
            return this.Engine.GetDataProviderWithCheck<IAdministrationDataProviderEx>().GetOpenInstancesCount(workspaceId);
        }

        /// <summary>
        /// Gets the workflow version details.
        /// </summary>
        /// <param name="workflowId">The workflow id.</param>
        /// <returns></returns>
        public IDataReader GetWorkflowVersionDetails(Guid workflowId)
        {
            return this.Engine.GetDataProviderWithCheck<IAdministrationDataProviderEx>().GetWorkflowVersionDetails(workflowId);
        }

        /// <summary>
        /// Gets the current active directory properties.
        /// </summary>
        /// <returns></returns>
        public IList<ActiveDirectoryPropertyInfo> GetCurrentActiveDirectoryProperties(PropertyType propertyType)
        {
            IActiveDirectoryAdministrationDataProvider dataProvider = this.Engine.GetDataProviderWithCheck<IActiveDirectoryAdministrationDataProvider>();
            // GetDataProviderWithCheck is used here with no null check. These active directory
            // calls rely on it to fail when the provider is missing.
            return dataProvider.GetCurrentActiveDirectoryProperties(propertyType);
        }

        /// <summary>
        /// Updates the active directory properties.
        /// </summary>
        /// <param name="activeDirectoryUserProperties">The active directory user properties.</param>
        /// <param name="activeDirectoryOrganizationProperties">The active directory organization properties.</param>
        public void UpdateActiveDirectoryProperties(IList<ActiveDirectoryPropertyInfo> activeDirectoryUserProperties, IList<ActiveDirectoryPropertyInfo> activeDirectoryOrganizationProperties)
        {
            // Both property lists are written inside one ambient transaction, so either both
            // mappings are saved or neither is. If either provider call throws, Complete is never
            // reached and disposing the scope rolls the work back.
            IActiveDirectoryAdministrationDataProvider dataProvider = this.Engine.GetDataProviderWithCheck<IActiveDirectoryAdministrationDataProvider>();

            // Get the commandTimeout from config
            var commandTimeout = new TimeSpan(0, ConfigUtil.GetDatabase().CommandTimeout, 0);

            // Define the transaction to have a READ COMMITED isolation level
            TransactionOptions option = new TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted, Timeout = commandTimeout };

            // Begin a transaction
            using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, option))
            {
                dataProvider.UpdateActiveDirectoryProperties(PropertyType.User, activeDirectoryUserProperties);

                dataProvider.UpdateActiveDirectoryProperties(PropertyType.Organization, activeDirectoryOrganizationProperties);

                // Flush all users...
                this.NotifyChanged(Obs.ObsChangeAction.UserFlush);

                // Flush all organizations...
                this.NotifyChanged(Obs.ObsChangeAction.OrganizationFlush);

                // Complete must stay the last statement in the scope. Anything that throws after
                // it still prevents the commit when the scope is disposed.
                scope.Complete();
            }
        }

        /// <summary>
        /// Gets the status of the Active Directory import.
        /// </summary>
        /// <value>The active directory service status.</value>
        public ActiveDirectoryServiceStatus GetState()
        {
            IActiveDirectoryAdministrationDataProvider dataProvider = this.Engine.GetDataProviderWithCheck<IActiveDirectoryAdministrationDataProvider>();

            return dataProvider.GetState();
        }

        /// <summary>
        /// Check if user has global permissions.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="isAdmin">When returns, indicates that the user is an <see cref="Obs.User.IsAdministrator">administrator</see>.</param>
        /// <param name="isDeveloper">When returns, indicates that the user is an <see cref="Obs.User.IsDeveloper">developer</see>.</param>
        private void GetUserGlobalPermissions(int userId, out bool isAdmin, out bool isDeveloper)
        {
            isAdmin = false;
            isDeveloper = false;

            // When userId is the current user, the flags come straight from the engine's current
            // user, with no directory lookup. For any other id the user is fetched through the
            // directory service.
            if (this.Engine.GetCurrentUser().UserId != userId)
            {
                var user = this.Engine.GetServiceWithCheck<IObsService>().GetUserByUserId(userId);

                // If no user exists for the id, both flags stay false. The caller then gets
                // results filtered as for an ordinary user rather than an error.
                if (user != null)
                {
                    isAdmin = user.IsAdministrator;
                    isDeveloper = user.IsDeveloper;
                    return;
                }
            }
            else
            {
                isAdmin = this.Engine.GetCurrentUser().IsAdministrator;
                isDeveloper = this.Engine.GetCurrentUser().IsDeveloper;
            }
        }

        /// <summary>
        /// Notify current changed.
        /// </summary>
        /// <param name="action">The action.</param>
        private void NotifyChanged(Obs.ObsChangeAction action)
        {
            // The notification service is optional here. If it is not registered, the change is
            // saved without any notification being sent.
            var notificationService = this.Engine.GetService<INotificationService>();
            if (notificationService != null)
            {
                // The second argument is 0 because these are flush-all actions. They apply to
                // every user or organization rather than to one id.
                Obs.ObsChangeNotificationMessage notification = new Obs.ObsChangeNotificationMessage(action, 0);
                notificationService.Notify(notification);
            }
        }
    }
}
