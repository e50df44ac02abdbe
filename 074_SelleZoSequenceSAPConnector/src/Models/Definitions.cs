/*
 * Keeps the table, function, query, BW cube and IDoc definitions of one set as five lists, and
 * persists the whole set as a single XML document that holds every kind. The same XML is used for
 * both XML serialization and binary serialization, which stores it as a byte array under
 * "internalXml" and reads it back through ReadXml. Two lazily built caches count upper-cased ABAP
 * structure names and object names across all definitions. The name-count helpers drive
 * CreateFunctionDefinition, which reads a function's interface from SAP over a fresh connection
 * and suffixes clashing names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using ERPConnect;
using SelleZo.Sequence.SAPConnector.Utility;
using Helper = SelleZo.Sequence.SAPConnector.Utility.Helper;

namespace SelleZo.Sequence.SAPConnector.Models
{
    /// <summary>
    /// Binary serialization goes through ISerializable: GetObjectData writes the XML form and the
    /// private constructor rebuilds the lists from it, so no field is serialized directly.
    /// </summary>
    [System.Serializable]
    internal sealed class Definitions:IXmlSerializable, ISerializable
    {
        /// <summary>
        /// Cache of upper-cased structure name to the number of times it is used. Null means not
        /// built yet; once it is non-null it is never rebuilt from the lists.
        /// </summary>
        private Dictionary<string, int> _ABAPStructureNames;
        /// <summary>
        /// Cache of upper-cased object names, with each name appearing once per definition that
        /// uses it. Null means not built yet.
        /// </summary>
        private List<string> _objectNames;

        /// <summary>
        /// Definition lists, filled by ReadXml or by callers, and written back by WriteXml in this
        /// order of kinds.
        /// </summary>
        internal List<TableDefinition> Tables = new List<TableDefinition>();
        internal List<FunctionDefinition> Functions = new List<FunctionDefinition>();
        internal List<QueryDefinition> Queries = new List<QueryDefinition>();
        internal List<BWCubeDefinition> BWCubes = new List<BWCubeDefinition>();
        internal List<IDocDefinition> IDocs = new List<IDocDefinition>();

        internal Definitions()
        {

        }

        /// <summary>
        /// Counterpart of GetObjectData: the stored byte array is parsed as XML and appended to the
        /// freshly initialised lists.
        /// </summary>
        private Definitions(SerializationInfo info, StreamingContext context)
        {
            using (var ms = new MemoryStream((byte[])info.GetValue("internalXml", typeof(byte[]))))
            using (var reader = XmlReader.Create(ms))
            {
                this.ReadXml(reader);
            }
        }

        /// <summary>
        /// Builds the cache on first call by feeding each definition's names through
        /// UpdateABAPStructureNames. If the dictionary already exists, including when an earlier
        /// UpdateABAPStructureNames call created it, it is returned as is and the lists are not
        /// scanned.
        /// </summary>
        internal Dictionary<string, int> GetUsedABAPStructureNames()
        {
            if (_ABAPStructureNames == null)
            {
                _ABAPStructureNames = new Dictionary<string, int>();

                Tables.ForEach(e =>
                    UpdateABAPStructureNames(e.GetUsedABAPStructureNames()));
                Functions.ForEach(e =>
                    UpdateABAPStructureNames(e.GetUsedABAPStructureNames()));
                Queries.ForEach(e =>
                    UpdateABAPStructureNames(e.GetUsedABAPStructureNames()));
                BWCubes.ForEach(e =>
                    UpdateABAPStructureNames(e.GetUsedABAPStructureNames()));
                IDocs.ForEach(e =>
                    UpdateABAPStructureNames(e.GetUsedABAPStructureNames()));
            }

            return _ABAPStructureNames;
        }

        /// <summary>
        /// Returns the upper-cased object names used across all definitions, each name once for
        /// every definition that uses it.
        /// </summary>
        internal List<string> GetUsedObjectNames()
        {
            if (_objectNames == null)
            {
                _objectNames = new List<string>();

                Tables.ForEach(e =>
                    UpdateObjectNames(e.GetUsedObjectNames()));
                Functions.ForEach(e =>
                    UpdateObjectNames(e.GetUsedObjectNames()));
                Queries.ForEach(e =>
                    UpdateObjectNames(e.GetUsedObjectNames()));
                BWCubes.ForEach(e =>
                    UpdateObjectNames(e.GetUsedObjectNames()));
                IDocs.ForEach(e =>
                    UpdateObjectNames(e.GetUsedObjectNames()));
            }

            return _objectNames;
        }

        /// <summary>
        /// Appends one definition's names to the cache. Distinct after upper-casing means "Mara"
        /// and "MARA" from the same definition count once.
        /// </summary>
        internal void UpdateObjectNames(List<string> objectNames)
        {
            if (_objectNames == null)
            {
                _objectNames = new List<string>();
            }
            // Names are stored upper-cased, and each one is kept once per definition, so a name
            // that two definitions use is listed twice.
            foreach (string name in objectNames.Select(n => n.ToUpper()).Distinct())
            {
                _objectNames.Add(name);
            }
        }

        /// <summary>
        /// Adds one to the count of each upper-cased name. Unlike UpdateObjectNames there is no
        /// de-duplication, so a definition that lists "ZS" twice adds 2.
        /// </summary>
        internal void UpdateABAPStructureNames(List<string> structureNames)
        {
            if (_ABAPStructureNames == null)
            {
                _ABAPStructureNames = new Dictionary<string, int>();
            }
            foreach (string structureName in structureNames)
            {
                string name = structureName.ToUpper();
                if (_ABAPStructureNames.ContainsKey(name))
                {
                    _ABAPStructureNames[name]++;
                }
                else {
                    _ABAPStructureNames.Add(name, 1);
                }
            }
        }

        /// <summary>
        /// Case-insensitive lookup in the structure cache. Returns 0 for null, empty or unknown
        /// names, so callers can treat any positive value as a clash.
        /// </summary>
        internal int GetNumberOfStructuresWithIdenticalName(string structureName)
        {
            if (string.IsNullOrEmpty(structureName))
            {
                return 0;
            }
            string name = structureName.ToUpper();
            Dictionary<string, int> usedName = GetUsedABAPStructureNames();
            if (usedName.ContainsKey(name))
            {
                return usedName[name];
            }
            return 0;
        }

        /// <summary>
        /// Exact, case-sensitive match on Name across Tables. Null or empty input gives 0, not the
        /// number of unnamed tables.
        /// </summary>
        internal int GetNumberOfWithIdenticalTableName(string tableName)
        {
            int nOfTables = 0;
            if (!string.IsNullOrEmpty(tableName))
            {
                Tables.ForEach(t => nOfTables += t.Name == tableName ? 1 : 0);
            }
            return nOfTables;
        }

        internal int GetNumberOfWithIdenticalFunctionName(string functionName)
        {
            int nOfFunctions = 0;
            if (!string.IsNullOrEmpty(functionName))
            {
                Functions.ForEach(f => nOfFunctions += f.Name == functionName ? 1 : 0);
            }
            return nOfFunctions;
        }

        internal int GetNumberOfWithIdenticalQueryName(string queryName)
        {
            int nOfQueries = 0;
            if (!string.IsNullOrEmpty(queryName))
            {
                // A query's key is its Workspace string, user group and name joined with no
                // separator. With workspace string "W", group "G" and name "Q", the caller must
                // pass "WGQ" to get a match.
                Queries.ForEach(q => nOfQueries += String.Concat(q.Workspace.ToString(), q.UserGroup, q.Name) == queryName ? 1 : 0);
            }
            return nOfQueries;
        }

        /// <summary>
        /// Matches on Cube, case-sensitive; the sibling IDoc method matches on IDocType.
        /// </summary>
        internal int GetNumberOfWithIdenticalBWCubeName(string cubeName)
        {
            int nOfCubes = 0;
            if (!string.IsNullOrEmpty(cubeName))
            {
                BWCubes.ForEach(e => nOfCubes += e.Cube == cubeName ? 1 : 0);
            }
            return nOfCubes;
        }

        internal int GetNumberOfWithIdenticalIDocName(string iDocName)
        {
            int nOfIDocs = 0;
            if (!string.IsNullOrEmpty(iDocName))
            {
                IDocs.ForEach(e => nOfIDocs += e.IDocType == iDocName ? 1 : 0);
            }
            return nOfIDocs;
        }

        /// <summary>
        /// Upper-cases the argument to match the cached names. Because each definition adds its own
        /// name at most once, a count of 1 is the object itself, and only more than 1 means a
        /// second definition uses the same name.
        /// </summary>
        internal bool ExistsObjectWithIdenticalName(string objectName)
        {
            if (string.IsNullOrEmpty(objectName))
            {
                return false;
            }
            return GetUsedObjectNames().Count(n => n == objectName.ToUpper()) > 1;
        }

        /// <summary>
        /// Builds a FunctionDefinition from live SAP metadata and returns it without adding it to
        /// Functions. Any failure is rethrown as a new Exception with the original as its inner
        /// exception.
        /// </summary>
        internal FunctionDefinition CreateFunctionDefinition(
            IServiceProvider provider,
            string connectionName,
            string functionName,
            string description)
        {
            // Suffixing counts the functions already in the list with the same exact name. With
            // two existing "Z_GET" entries, nOfFunctions is 2 and the method name comes from
            // "Z_GET_3". With none, the name is used unchanged. Name itself keeps the raw SAP
            // name.
            int nOfFunctions = GetNumberOfWithIdenticalFunctionName(functionName);
            string validFunctionName = functionName + (nOfFunctions > 0 ? "_" + (nOfFunctions + 1).ToString() : string.Empty);
            string validMethodName = Helper.ConvertNameToValidIdentifier(validFunctionName);

            FunctionDefinition function = new FunctionDefinition();
            function.Name = functionName;
            function.MethodName = validMethodName;
            function.AccessModifier = "Public";
            function.Description = description;
            R3Connection connection = null;
            try
            {
                // The connection is opened only when Ping reports it is not usable. It is closed
                // when the method leaves, whether or not reading succeeded.
                connection = GetConnection(provider, connectionName);
                // Ping decides whether Open is needed. The finally block closes the connection
                // either way.
                if (!connection.Ping())
                {
                    connection.Open();
                }
                // CreateFunction reads the function's interface from SAP, which is why the
                // connection must be open at this point.
                RFCFunction sapFunction = connection.CreateFunction(functionName);
                ImportDefinition param;
                string validVarName;
                foreach (RFCParameter rfcParameter in sapFunction.Imports)
                {
                    string paramName = rfcParameter.Name;
                    string paramType = Helper.GetTypeNameFromRFCTYPE(rfcParameter.Type);
                    // Boolean-like settings are stored as the strings "False"/"True" from
                    // bool.ToString, and the empty strings are unset values.
                    param = new ImportDefinition(paramName, paramType, false.ToString(), false.ToString(), string.Empty, string.Empty, string.Empty);
                    
                    function.Imports.Add(param);
                    validVarName = param.Name;
                    // Names that are not valid identifiers get a converted Variable and a matching
                    // StructureName. Valid names leave both as the constructor set them.
                    if (!Helper.IsValidIdentifier(validVarName))
                    {
                        validVarName = Helper.ConvertNameToValidIdentifier(validVarName);
                        param.Variable = validVarName;
                        param.StructureName = validVarName + "Structure";
                    }

                    if (rfcParameter.IsStructure())
                    {
                        // Counts clashes on the raw SAP name across all definitions,
                        // case-insensitive, but builds the suffix on the converted name. If "ADDR"
                        // is already used twice, Variable becomes "ADDR3" and StructureName
                        // "ADDRStructure3". A reserved name with no clash gets suffix 1.
                        int nOfStructures = GetNumberOfStructuresWithIdenticalName(param.Name);
                        if (nOfStructures > 0 || Helper.IsReservedName(param.Name))
                        {
                            nOfStructures++;
                            param.Variable = validVarName + nOfStructures;
                            param.StructureName = validVarName + "Structure" + nOfStructures;
                        }
                        // Each column becomes a field with Variable "False", an empty source, the
                        // mapped type name, the RFC type name, and length, decimals and offset as
                        // strings. CheckFieldNaming runs after the field is added, on that field.
                        foreach (RFCTableColumn column in rfcParameter.ToStructure().Columns)
                        {
                            string fieldName = column.Name;
                            string fieldVariable = false.ToString();
                            string fieldSource = string.Empty;
                            string fieldType = Helper.GetTypeNameFromRFCTYPE(column.Type);
                            RFCTYPE sapFieldType = column.Type;
                            StructureFieldDefinition field = new StructureFieldDefinition(
                                fieldName,
                                fieldVariable,
                                fieldSource,
                                fieldType,
                                sapFieldType.ToString(),
                                column.Length.ToString(),
                                column.Decimals.ToString(),
                                column.Offset.ToString());
                            param.StructureFields.Add(field);
                            Helper.CheckFieldNaming(field);
                        }
                    }
                    else if (rfcParameter.IsTable())
                    {
                        int nOfStructures = GetNumberOfStructuresWithIdenticalName(param.Name);
                        if (nOfStructures > 0 || Helper.IsReservedName(param.Name))
                        {
                            nOfStructures++;
                            param.Variable = validVarName + nOfStructures;
                            param.StructureName = validVarName + "Structure" + nOfStructures;
                        }
                        // Table parameters also record the column collection's FixedLength, which
                        // structure parameters do not.
                        RFCTableColumnCollection rfcColumns = rfcParameter.ToTable().Columns;
                        param.FixedLength = rfcColumns.FixedLength.ToString();
                        foreach (RFCTableColumn column in rfcColumns)
                        {
                            string fieldName = column.Name;
                            string fieldVariable = false.ToString();
                            string fieldSource = string.Empty;
                            string fieldType = Helper.GetTypeNameFromRFCTYPE(column.Type);
                            RFCTYPE sapFieldType = column.Type;
                            StructureFieldDefinition field = new StructureFieldDefinition(
                                fieldName,
                                fieldVariable,
                                fieldSource,
                                fieldType,
                                sapFieldType.ToString(),
                                column.Length.ToString(),
                                column.Decimals.ToString(),
                                column.Offset.ToString());
                            param.StructureFields.Add(field);
                            Helper.CheckFieldNaming(field);
                        }
                    }
                    else if (Helper.IsReservedName(param.Name))
                    {
                        param.Variable = validVarName + "1";
                    }
                }
                // Exports follow the import rules: identifier conversion, clash suffix n+1, one
                // field per column.
                foreach (RFCParameter rfcParameter in sapFunction.Exports)
                {
                    string exportName = rfcParameter.Name;
                    string exportType = Helper.GetTypeNameFromRFCTYPE(rfcParameter.Type);
                    ExportDefinition export = new ExportDefinition(exportName, exportType, false.ToString(), string.Empty, string.Empty, string.Empty, string.Empty);
                    
                    function.Exports.Add(export);
                    validVarName = export.Name;
                    if (!Helper.IsValidIdentifier(validVarName))
                    {
                        validVarName = Helper.ConvertNameToValidIdentifier(validVarName);
                        export.Variable = validVarName;
                        export.StructureName = validVarName + "Structure";
                    }

                    if (rfcParameter.IsStructure())
                    {
                        int nOfStructures = GetNumberOfStructuresWithIdenticalName(export.Name);
                        if (nOfStructures > 0 || Helper.IsReservedName(export.Name))
                        {
                            nOfStructures++;
                            export.Variable = validVarName + nOfStructures;
                            export.StructureName = validVarName + "Structure" + nOfStructures;
                        }
                        RFCStructure rfcStructure = rfcParameter.ToStructure();
                        foreach (RFCTableColumn column in rfcStructure.Columns)
                        {
                            string fieldName = column.Name;
                            string fieldVariable = false.ToString();
                            string fieldSource = string.Empty;
                            string fieldType = Helper.GetTypeNameFromRFCTYPE(column.Type);
                            RFCTYPE sapFieldType = column.Type;
                            StructureFieldDefinition field = new StructureFieldDefinition(
                                fieldName,
                                fieldVariable,
                                fieldSource,
                                fieldType,
                                sapFieldType.ToString(),
                                column.Length.ToString(),
                                column.Decimals.ToString(),
                                column.Offset.ToString());
                            export.StructureFields.Add(field);
                            Helper.CheckFieldNaming(field);
                        }
                    }
                    // This table check is a separate if rather than an else-if after the structure
                    // block. Its else branch therefore runs for every export that is not a table.
                    if (rfcParameter.IsTable())
                    {
                        int nOfStructures = GetNumberOfStructuresWithIdenticalName(export.Name);
                        if (nOfStructures > 0 || Helper.IsReservedName(export.Name))
                        {
                            nOfStructures++;
                            export.Variable = validVarName + nOfStructures;
                            export.StructureName = validVarName + "Structure" + nOfStructures;
                        }
                        RFCTableColumnCollection rfcTableColumnCollection = rfcParameter.ToTable().Columns;
                        export.FixedLength = rfcTableColumnCollection.FixedLength.ToString();
                        foreach (RFCTableColumn column in rfcTableColumnCollection)
                        {
                            string fieldName = column.Name;
                            string fieldVariable = false.ToString();
                            string fieldSource = string.Empty;
                            string fieldType = Helper.GetTypeNameFromRFCTYPE(column.Type);
                            RFCTYPE sapFieldType = column.Type;
                            StructureFieldDefinition field = new StructureFieldDefinition(
                                fieldName,
                                fieldVariable,
                                fieldSource,
                                fieldType,
                                sapFieldType.ToString(),
                                column.Length.ToString(),
                                column.Decimals.ToString(),
                                column.Offset.ToString());
                            export.StructureFields.Add(field);
                            Helper.CheckFieldNaming(field);
                        }
                    }
                    else if (Helper.IsReservedName(export.Name))
                    {
                        export.Variable = validVarName + "1";
                    }
                }
                // Changing parameters skip the identifier check, so the suffixes are built on the
                // raw SAP name. Only structures are expanded; table-typed changings get no fields
                // here.
                foreach (RFCParameter rfcParameter in sapFunction.Changings)
                {
                    string changingName = rfcParameter.Name;
                    string changingType = Helper.GetTypeNameFromRFCTYPE(rfcParameter.Type);
                    ChangingDefinition changing = new ChangingDefinition(changingName, changingType, false.ToString(), string.Empty, string.Empty);
                    
                    function.Changings.Add(changing);

                    if (rfcParameter.IsStructure())
                    {
                        int nOfStructures = GetNumberOfStructuresWithIdenticalName(changing.Name);
                        if (nOfStructures > 0 || Helper.IsReservedName(changing.Name))
                        {
                            nOfStructures++;
                            changing.Variable = changing.Name + nOfStructures;
                            changing.StructureName = changing.Name + "Structure" + nOfStructures;
                        }
                        RFCStructure rfcStructure = rfcParameter.ToStructure();
                        foreach (RFCTableColumn column in rfcStructure.Columns)
                        {
                            string fieldName = column.Name;
                            string fieldVariable = false.ToString();
                            string fieldSource = string.Empty;
                            string fieldType = Helper.GetTypeNameFromRFCTYPE(column.Type);
                            RFCTYPE sapFieldType = column.Type;
                            StructureFieldDefinition field = new StructureFieldDefinition(
                                fieldName,
                                fieldVariable,
                                fieldSource,
                                fieldType,
                                sapFieldType.ToString(),
                                column.Length.ToString(),
                                column.Decimals.ToString(),
                                column.Offset.ToString());
                            changing.StructureFields.Add(field);
                            Helper.CheckFieldNaming(field);
                        }
                    }
                    else if (Helper.IsReservedName(changing.Name))
                    {
                        changing.Variable = changing.Name + "1";
                    }
                }

                // Table parameters take their suffix from the structure-name count too. With one
                // existing use of "ITEMS", Variable, TableName and StructureName become "ITEMS2",
                // "ITEMSTable2" and "ITEMSStructure2".
                foreach (RFCTable rfcTable in sapFunction.Tables)
                {
                    string tableName = rfcTable.Name;
                    FTableDefinition table = new FTableDefinition(tableName, false.ToString(), false.ToString(), string.Empty, string.Empty, string.Empty, string.Empty);
                    
                    function.Tables.Add(table);
                    int nOfTables = GetNumberOfStructuresWithIdenticalName(table.Name);
                    if (nOfTables > 0 || Helper.IsReservedName(table.Name))
                    {
                        nOfTables++;
                        table.Variable = table.Name + nOfTables;
                        table.TableName = table.Name + "Table" + nOfTables;
                        table.StructureName = table.Name + "Structure" + nOfTables;
                    }
                    RFCTableColumnCollection rfcColumns = rfcTable.Columns;
                    table.FixedLength = rfcColumns.FixedLength.ToString();
                    foreach (RFCTableColumn column in rfcColumns)
                    {
                        string fieldName = column.Name;
                        string fieldVariable = false.ToString();
                        string fieldSource = string.Empty;
                        string fieldType = Helper.GetTypeNameFromRFCTYPE(column.Type);
                        RFCTYPE sapFieldType = column.Type;
                        StructureFieldDefinition field = new StructureFieldDefinition(
                            fieldName,
                            fieldVariable,
                            fieldSource,
                            fieldType,
                            sapFieldType.ToString(),
                            column.Length.ToString(),
                            column.Decimals.ToString(),
                            column.Offset.ToString());
                        table.StructureFields.Add(field);
                        Helper.CheckFieldNaming(field);
                    }
                }
                return function;
            }
            catch (System.Exception ex)
            {
                // Every failure is wrapped in a new Exception with the original as its inner
                // exception, so callers must look at InnerException for the SAP error.
                throw new System.Exception("The application could not read structure of the table.", ex);
            }
            finally
            {
                // Null when GetConnection itself threw, since nothing was opened then.
                if (connection != null)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Looks up the stored connection definition by name and creates a new, unopened
        /// R3Connection that uses the NWRFC protocol. Each call gives a separate connection that
        /// the caller must close.
        /// </summary>
        private R3Connection GetConnection(IServiceProvider provider, string connectionName)
        {
            var conDef = SAPConnectionDefinition.GetConnection(provider, connectionName);
            return new R3Connection(conDef.ToERPContextConntectionString()) { Protocol = ClientProtocol.NWRFC };
        }

        /// <summary>
        /// Returning null is the usual IXmlSerializable answer when no schema is provided.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Loads the whole subtree into an XmlDocument and dispatches each direct child of the root
        /// element by local name. Unknown element names are skipped. Items are appended, so reading
        /// into a non-empty instance keeps the existing entries.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(reader);
            foreach (XmlNode childNode in xmlDocument.DocumentElement.ChildNodes)
            {
                switch (childNode.LocalName)
                {
                    case "table":
                        this.Tables.Add(TableDefinition.Create(childNode));
                        break;
                    case "function":
                        this.Functions.Add(FunctionDefinition.Create(childNode));
                        break;
                    case "query":
                        this.Queries.Add(QueryDefinition.Create(childNode));
                        break;
                    case "bwcube":
                        this.BWCubes.Add(BWCubeDefinition.Create(childNode));
                        break;
                    case "idoc":
                        this.IDocs.Add(IDocDefinition.Create(childNode));
                        break;
                }
            }
        }

        /// <summary>
        /// Writes a "definitions" element with children grouped by kind in a fixed order. ReadXml
        /// relies on this wrapper being the document element.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("definitions");
            foreach (var item in Tables)
            {
                item.ToXml(writer);
            }
            foreach (var item in Functions)
            {
                item.ToXml(writer);
            }
            foreach (var item in Queries)
            {
                item.ToXml(writer);
            }
            foreach (var item in BWCubes)
            {
                item.ToXml(writer);
            }
            foreach (var item in IDocs)
            {
                item.ToXml(writer);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// The XmlWriter must be disposed before the stream is read so that all buffered output
        /// reaches it. ToArray then returns the whole written content, which the private
        /// constructor parses back.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            using (var ms = new MemoryStream(4096))
            {
                using (var writer = XmlWriter.Create(ms))
                {
                    this.WriteXml(writer);
                }
                ms.Flush();
                ms.Seek(0, SeekOrigin.Begin);
                info.AddValue("internalXml", ms.ToArray());
            }
        }
    }
}
