/*
 * Holds the settings for one BW cube query and turns them into generated source code or XML. The
 * query settings are the cube's measures, dimensions and variables. ToCSharp and ToVisualBasic
 * each build one string holding a method followed by three classes: a table wrapper, a row object
 * and a row collection. The method opens the connection, creates the cube, applies the variable
 * values, flags the selected measures, dimensions and properties with SelectForFlatMDX, executes
 * the query and wraps the rows. GetFields supplies the selected fields that become the row
 * object's typed properties in both languages. Create reads back the same element and attribute
 * names that ToXml writes, filling the three lists in document order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Generic;
using System.Xml;
using System.Xml;
using SelleZo.Sequence.SAPConnector.Utility;
using SelleZo.Sequence.SAPConnector.Utility;

namespace SelleZo.Sequence.SAPConnector.Models
{
    /// <summary>
    /// Id comes from DefinitionBase through the base constructor. The three name properties
    /// normalize their values on assignment, while Cube and AccessModifier are stored as given.
    /// </summary>
    internal class BWCubeDefinition : DefinitionBase
    {
        /// <summary>
        /// The cube name is passed verbatim into the generated CreateBWCube call and written as the
        /// cube attribute. Name reads and writes this same field.
        /// </summary>
        public string Cube;
        /// <summary>
        /// Backing field for MethodName. Once the setter has run, it holds either the empty string
        /// or a value already passed through Helper.ConvertNameToValidIdentifier.
        /// </summary>
        private string _methodName;
        private string _objectName;
        private string _collectionName;
        /// <summary>
        /// Lower-cased when code is generated, so it must be non-null before ToCSharp or
        /// ToVisualBasic run. Create supplies "public" when the attribute is absent.
        /// </summary>
        public string AccessModifier;

        /// <summary>
        /// Name is an alias for Cube, so renaming through the base type changes the cube used in
        /// the generated CreateBWCube call.
        /// </summary>
        public override string Name
        {
            get { return this.Cube; }
            set { this.Cube = value; }
        }

        public override string Description { get; set; }

        /// <summary>
        /// Fixed to DefinitionType.BWCube with no setter, so the kind reported never varies between
        /// instances.
        /// </summary>
        public override DefinitionType Type
        {
            get { return DefinitionType.BWCube; }
        }

        public string MethodName
        {
            get { return this._methodName; }
            // Null and empty both become the empty string, so later IsNullOrEmpty checks see one
            // form. Other values are converted on every assignment, including those made by the
            // constructor and by Create.
            set { this._methodName = string.IsNullOrEmpty(value) ? string.Empty : Helper.ConvertNameToValidIdentifier(value); }
        }

        public string ObjectName
        {
            get { return this._objectName; }
            // Same normalization as MethodName. When the value is empty, the generators fall back
            // to MethodName plus "Object" for the row object class.
            set { this._objectName = string.IsNullOrEmpty(value) ? string.Empty : Helper.ConvertNameToValidIdentifier(value); }
        }

        public string CollectionName
        {
            get { return this._collectionName; }
            // When the value is empty, the generators fall back to MethodName plus "Collection"
            // for the table wrapper class name.
            set { this._collectionName = string.IsNullOrEmpty(value) ? string.Empty : Helper.ConvertNameToValidIdentifier(value); }
        }

        /// <summary>
        /// Measure definitions in document order. Only those whose Selected flag converts to true
        /// reach the generated code, but ToXml writes all of them.
        /// </summary>
        public List<BWCubeMeasureDefinition> Measures = new List<BWCubeMeasureDefinition>();

        /// <summary>
        /// Dimension definitions, each carrying its own property list. ToXml writes every dimension
        /// whether selected or not.
        /// </summary>
        public List<BWCubeDimensionDefinition> Dimensions = new List<BWCubeDimensionDefinition>();

        /// <summary>
        /// Query variables. Each is applied as fixed values when Selected, exposed as a method
        /// parameter when only Passed, and skipped otherwise.
        /// </summary>
        public List<BWCubeVariableDefinition> Variables = new List<BWCubeVariableDefinition>();

        /// <summary>
        /// Leaves the three normalized names null, because no setter runs until they are assigned.
        /// </summary>
        public BWCubeDefinition()
        {
        }

        /// <summary>
        /// Assigns through the property setters rather than the fields, so method, object and
        /// collection names are normalized exactly as on later assignment. The id is handed to
        /// DefinitionBase.
        /// </summary>
        public BWCubeDefinition(string id, string cube, string methodName, string objectName, string collectionName, string accessModifier, string description)
            : base(id)
        {
            Cube = cube;
            MethodName = methodName;
            ObjectName = objectName;
            CollectionName = collectionName;
            AccessModifier = accessModifier;
            Description = description;
        }

        /// <summary>
        /// Returns a new empty list on every call, so a caller collecting names across definitions
        /// gets none from a cube definition.
        /// </summary>
        public List<string> GetUsedABAPStructureNames()
        {
            return new List<string>();
        }

        /// <summary>
        /// Uses the stored names, not the fallbacks the generators derive. For example, with
        /// ObjectName "Sale" the list holds MethodName, "Sale", "SaleCollection" and
        /// CollectionName. With ObjectName empty, it holds the empty string and "Collection" for
        /// those two entries.
        /// </summary>
        public List<string> GetUsedObjectNames()
        {
            return new List<string> { MethodName, ObjectName, ObjectName + "Collection", CollectionName };
        }

        /// <summary>
        /// Builds the C# text in one StringBuilder: the query method first, then the table wrapper,
        /// the row object and the row collection. The reuseClasses, definitions and
        /// generatedObjectMap parameters are not read here. Indentation starts at two tabs and
        /// every line ends with CRLF.
        /// </summary>
        internal string ToCSharp(bool reuseClasses, Definitions definitions, Dictionary<string, string> generatedObjectMap)
        {
            // Example: MethodName "GetSales" with ObjectName and CollectionName empty gives
            // "GetSalesObject" and "GetSalesCollection", and the returned collection type becomes
            // "GetSalesObjectCollection". Each name passes through the identifier conversion.
            var objectName = Helper.ConvertNameToValidIdentifier(string.IsNullOrEmpty(ObjectName) ? (MethodName + "Object") : ObjectName);
            var collectionName = Helper.ConvertNameToValidIdentifier(string.IsNullOrEmpty(CollectionName) ? (MethodName + "Collection") : CollectionName);
            var resultCollectionName = Helper.ConvertNameToValidIdentifier(objectName + "Collection");

            // methodParameters become the generated method's parameter list, and objectParameters
            // assign those parameters to cube variables. methodCalls assign the fixed values
            // stored in the definition.
            var methodParameters = new List<string>();
            var objectParameters = new List<string>();
            var methodCalls = new List<string>();

            foreach (BWCubeVariableDefinition variable in Variables)
            {
                // Selected is checked before Passed, so a variable with both flags set is emitted
                // only as fixed values and adds no parameter. Any SelectionType other than the
                // four names tested below produces nothing.
                if (Convert.ToBoolean(variable.Selected))
                {
                    if (variable.SelectionType == "Complex" || variable.SelectionType == "MultipleSingle")
                    {
                        // Emits one ComplexRanges.Add call per stored range, in list order, with
                        // the sign and option written as enum member names. An empty Ranges list
                        // emits no call.
                        foreach (BWCubeVariableRangeDefinition range in variable.Ranges)
                        {
                            methodCalls.Add(string.Format("bwcube.Variables[\"{0}\"].ComplexRanges.Add(Sign.{1}, RangeOption.{2}, \"{3}\", \"{4}\");", variable.Name, range.Sign, Helper.ToRangeOptionValueCSharp(range.Option), range.LowValue, range.HighValue));
                        }
                    }
                    else if (variable.SelectionType == "Single")
                    {
                        methodCalls.Add(string.Format("bwcube.Variables[\"{0}\"].SingleRange.LowValue = \"{1}\";", variable.Name, variable.SingleRange.LowValue));
                    }
                    else if (variable.SelectionType == "Interval")
                    {
                        // Interval sets both ends of SingleRange, whereas Single sets only
                        // LowValue.
                        methodCalls.Add(string.Format("bwcube.Variables[\"{0}\"].SingleRange.LowValue = \"{1}\";", variable.Name, variable.SingleRange.LowValue));
                        methodCalls.Add(string.Format("bwcube.Variables[\"{0}\"].SingleRange.HighValue = \"{1}\";", variable.Name, variable.SingleRange.HighValue));
                    }
                }
                else if (Convert.ToBoolean(variable.Passed))
                {
                    if (variable.SelectionType == "Complex" || variable.SelectionType == "MultipleSingle")
                    {
                        // The parameter is named after the variable's Variable property, while the
                        // cube variable is indexed by its Name, so the two can differ.
                        methodParameters.Add("RangeCollection " + variable.Variable);
                        objectParameters.Add(string.Format("bwcube.Variables[\"{0}\"].ComplexRanges = {1};", variable.Name, variable.Variable));
                    }
                    else if (variable.SelectionType == "Single")
                    {
                        methodParameters.Add("string " + variable.Variable);
                        objectParameters.Add(string.Format("bwcube.Variables[\"{0}\"].SingleRange.LowValue = {1};", variable.Name, variable.Variable));
                    }
                    else if (variable.SelectionType == "Interval")
                    {
                        // Example: Variable "Year" gives the parameter text "string YearFrom,
                        // string YearTo". The matching assignments put YearFrom into LowValue and
                        // YearTo into HighValue.
                        methodParameters.Add(string.Format("string {0}From, string {0}To", variable.Variable));
                        objectParameters.Add(string.Format("bwcube.Variables[\"{0}\"].SingleRange.LowValue = {1}From;", variable.Name, variable.Variable));
                        objectParameters.Add(string.Format("bwcube.Variables[\"{0}\"].SingleRange.HighValue = {1}To;", variable.Name, variable.Variable));
                    }
                }
            }

            var sb = new System.Text.StringBuilder();

            // The XML doc comment is written before the signature so it attaches to the generated
            // method.
            Helper.WriteXmlCommentForCSharp(sb, Description, "\t\t");
            // The generated method returns the row collection type, not the table wrapper named
            // collectionName. Its body opens the connection only when Ping returns false.
            sb.AppendFormat("\t\t{0} {1} {2}({3})\r\n", AccessModifier.ToLower(), resultCollectionName, MethodName, string.Join(", ", methodParameters.ToArray()))
              .Append("\t\t{\r\n")
              .Append("\t\t\tif(!Connection.Ping()) Connection.Open();\r\n\r\n")
              .AppendFormat("\t\t\tBWCube bwcube = Connection.CreateBWCube(\"{0}\");\r\n\r\n", Cube);

            // Passed-in values are assigned before fixed values. Each list is joined onto separate
            // lines at three tabs and followed by a blank line, and an empty list adds nothing.
            if (objectParameters.Count > 0)
            {
                sb.Append("\t\t\t").Append(string.Join("\r\n\t\t\t", objectParameters.ToArray())).Append("\r\n\r\n");
            }

            if (methodCalls.Count > 0)
            {
                sb.Append("\t\t\t").Append(string.Join("\r\n\t\t\t", methodCalls.ToArray())).Append("\r\n\r\n");
            }

            // The trailing blank line is added whenever the list is non-empty, even when no
            // measure is selected.
            if (Measures.Count > 0)
            {
                foreach (BWCubeMeasureDefinition measure in this.Measures)
                {
                    if (Convert.ToBoolean(measure.Selected))
                    {
                        sb.AppendFormat("\t\t\tbwcube.Measures[\"{0}\"].SelectForFlatMDX = true;\r\n", measure.UniqueName);
                    }
                }

                sb.Append("\r\n");
            }

            if (Dimensions.Count > 0)
            {
                foreach (BWCubeDimensionDefinition dimension in this.Dimensions)
                {
                    if (Convert.ToBoolean(dimension.Selected))
                    {
                        // UniqueName indexes the cube's collections here, while the row object
                        // below reads columns built from Name.
                        sb.AppendFormat("\t\t\tbwcube.Dimensions[\"{0}\"].SelectForFlatMDX = true;\r\n", dimension.UniqueName);

                        // Properties are emitted only under a selected dimension here. GetFields
                        // applies the same rule.
                        foreach (BWCubeDimensionPropertyDefinition property in dimension.Properties)
                        {
                            if (Convert.ToBoolean(property.Selected))
                            {
                                sb.AppendFormat("\t\t\tbwcube.Dimensions[\"{0}\"].Properties[\"{1}\"].SelectForFlatMDX = true;\r\n", dimension.UniqueName, property.Name);
                            }
                        }
                    }
                }

                sb.Append("\r\n");
            }

            // Execute returns a DataTable whose Rows are wrapped directly in the row collection.
            // The row object properties index that table by the column names built from GetFields.
            sb.Append("\t\t\tDataTable dt = bwcube.Execute();\r\n\r\n")
              .AppendFormat("\t\t\treturn new {0}(dt.Rows);", resultCollectionName)
              .Append("\r\n\t\t}\r\n");


            // Table wrapper over a DataTable. Its Rows property and its enumeration both go
            // through a row collection built from the table's rows.
            sb.AppendFormat("\r\n\t\tpublic class {0} : IEnumerable<{1}>, IListSource\r\n", collectionName, objectName);
            sb.Append("\t\t{\r\n");
            sb.Append("\t\t\tDataTable _table;\r\n\r\n");

            sb.Append("\t\t\tpublic DataTable Table\r\n");
            sb.Append("\t\t\t{\r\n");
            sb.Append("\t\t\t\tget { return _table; }\r\n");
            sb.Append("\t\t\t}\r\n\r\n");

            sb.Append("\t\t\tpublic int RowCount\r\n");
            sb.Append("\t\t\t{\r\n");
            sb.Append("\t\t\t\tget { return _table.Rows.Count; }\r\n");
            sb.Append("\t\t\t}\r\n\r\n");

            sb.AppendFormat("\t\t\tpublic {0} Rows\r\n", resultCollectionName);
            sb.Append("\t\t\t{\r\n");
            // Rows wraps the live _table.Rows, so rows added to the table later show up in the
            // next collection returned.
            sb.AppendFormat("\t\t\t\tget {{ return new {0}(_table.Rows); }}\r\n", resultCollectionName);
            sb.Append("\t\t\t}\r\n\r\n");

            sb.AppendFormat("\t\t\tpublic {0} this[int index]\r\n", objectName);
            sb.Append("\t\t\t{\r\n");
            // Each index access creates a new row object over the same DataRow, so writes through
            // any of them change the shared row.
            sb.AppendFormat("\t\t\t\tget {{ return new {0}(_table.Rows[index]); }}\r\n", objectName);
            sb.Append("\t\t\t}\r\n\r\n");

            sb.AppendFormat("\t\t\tpublic {0}(DataTable table)\r\n", collectionName);
            sb.Append("\t\t\t{\r\n");
            sb.Append("\t\t\t\t_table = table;\r\n");
            sb.Append("\t\t\t}\r\n\r\n");

            sb.Append("\t\t\tIEnumerator IEnumerable.GetEnumerator()\r\n");
            sb.Append("\t\t\t{\r\n");
            sb.Append("\t\t\t\tthrow new NotImplementedException();\r\n");
            sb.Append("\t\t\t}\r\n\r\n");

            sb.AppendFormat("\t\t\tpublic IEnumerator<{0}> GetEnumerator()\r\n", objectName);
            sb.Append("\t\t\t{\r\n");
            // Delegates to the row collection from Rows, whose GetEnumerator returns another new
            // instance, so the cast holds and enumeration begins before the first row.
            sb.AppendFormat("\t\t\t\treturn (IEnumerator<{0}>)Rows.GetEnumerator();\r\n", objectName);
            sb.Append("\t\t\t}\r\n");

            sb.AppendLine();
            sb.AppendLine("\t\t\t#region IListSource Members");
            sb.AppendLine();

            // The IListSource members let data binding obtain a list. GetList copies every row
            // object into a new List in row order.
            sb.AppendLine("\t\t\tpublic bool ContainsListCollection");
            sb.AppendLine("\t\t\t{");
            sb.AppendLine("\t\t\t\tget { return true; }");
            sb.AppendLine("\t\t\t}");

            sb.AppendLine();
            sb.AppendLine("\t\t\tpublic IList GetList()");
            sb.AppendLine("\t\t\t{");
            sb.AppendFormat("\t\t\t\tList<{0}> list = new List<{0}>();", objectName).AppendLine();
            sb.AppendLine();
            sb.AppendFormat("\t\t\t\tIEnumerator<{0}> e = (IEnumerator<{0}>)Rows.GetEnumerator();", objectName).AppendLine();
            sb.AppendLine();
            sb.AppendLine("\t\t\t\tif (e != null)");
            sb.AppendLine("\t\t\t\t{");
            sb.AppendLine("\t\t\t\t\twhile(e.MoveNext())");
            sb.AppendLine("\t\t\t\t\t\tlist.Add(e.Current);");
            sb.AppendLine("\t\t\t\t}");
            sb.AppendLine();
            sb.AppendLine("\t\t\t\treturn list;");
            sb.AppendLine("\t\t\t}");
            sb.AppendLine();
            
            sb.AppendLine("\t\t\t#endregion");
            sb.Append("\t\t}\r\n");


            // Row object wrapping one DataRow. Each generated property reads and writes one column
            // of that row.
            sb.AppendFormat("\r\n\t\tpublic class {0}\r\n", objectName);
            sb.Append("\t\t{\r\n");
            sb.Append("\t\t\tDataRow _row;\r\n\r\n");

            // Fields arrive in GetFields order: each selected dimension followed by its selected
            // properties, then the selected measures. That order fixes the property order in the
            // generated class.
            foreach (object field in GetFields())
            {
                var fieldName = String.Empty;
                var variable = String.Empty;
                var type = String.Empty;

                if (field is BWCubeMeasureDefinition)
                {
                    BWCubeMeasureDefinition measure = field as BWCubeMeasureDefinition;
                    // Column names follow fixed patterns. A measure named "Amount" reads column
                    // "Measures_Amount", and a dimension named "Region" reads "Region_LEVEL01".
                    fieldName = "Measures_" + measure.Name;
                    variable = measure.Variable;
                    type = measure.DataType;
                }
                else if (field is BWCubeDimensionDefinition)
                {
                    BWCubeDimensionDefinition dimension = field as BWCubeDimensionDefinition;
                    fieldName = dimension.Name + "_LEVEL01";
                    variable = dimension.Variable;
                    type = dimension.DataType;
                }
                else if (field is BWCubeDimensionPropertyDefinition)
                {
                    BWCubeDimensionPropertyDefinition property = field as BWCubeDimensionPropertyDefinition;
                    // Strips every leading "[" and trailing "]", so a property named "[Color]"
                    // reads column "Color". Brackets inside the name are kept.
                    fieldName = property.Name.TrimStart("[".ToCharArray()).TrimEnd("]".ToCharArray());
                    variable = property.Variable;
                    type = property.DataType;
                }

                // Skips any field that produced an empty column name, including any object of
                // another type.
                if (!String.IsNullOrEmpty(fieldName))
                {
                    var resultType = Helper.GetTypeNameCSharp(type);

                    // The property takes the Variable name when one is set and the column name
                    // otherwise. The accessor body always indexes the row by column name.
                    sb.AppendFormat("\t\t\tpublic {0} {1}\r\n", Helper.GetTypeNameCSharp(type), String.IsNullOrEmpty(variable) ? fieldName : variable);
                    sb.Append("\t\t\t{\r\n");
                    // When the mapped type name is "string", the getter appends ToString to the
                    // cast expression. For other types it casts the column value directly.
                    sb.AppendFormat("\t\t\t\tget {{ return ({0})_row[\"{1}\"]{2}; }}\r\n", resultType, fieldName, resultType == "string" ? ".ToString()" : string.Empty);
                    // The setter writes into the same DataRow, so changes appear in the DataTable
                    // returned by Execute.
                    sb.AppendFormat("\t\t\t\tset {{ _row[\"{0}\"] = value; }}\r\n", fieldName);
                    sb.Append("\t\t\t}\r\n\r\n");
                }
            }

            sb.AppendFormat("\t\t\tpublic {0}(DataRow row)\r\n", objectName);
            sb.Append("\t\t\t{\r\n");
            sb.Append("\t\t\t\t_row = row;\r\n");
            sb.Append("\t\t\t}\r\n");
            sb.Append("\t\t}\r\n");


            // The result collection is its own enumerator, and GetEnumerator hands back a new
            // instance over the same rows, so each enumeration starts before the first row.
            sb.AppendFormat("\r\n\t\tpublic class {0} : IEnumerator<{1}>, IEnumerable<{1}>, IListSource\r\n", resultCollectionName, objectName);
            sb.Append("\t\t{\r\n");
            // The rows are shared by every enumerator created from this instance, while _position
            // belongs to each instance alone.
            sb.Append("\t\t\tDataRowCollection _rows;\r\n");
            sb.Append("\t\t\tint _position;\r\n\r\n");

            // The explicit generic Current and the public object Current both build a new row
            // object for the current position through the indexer.
            sb.AppendFormat("\t\t\t{0} IEnumerator<{0}>.Current\r\n", objectName);
            sb.Append("\t\t\t{\r\n");
            // Current reads the row at the enumerator's position. Before the first MoveNext, or after
            // MoveNext has returned false, the index is out of range.
            sb.Append("\t\t\t\tget { return this[_position]; }\r\n");
            sb.Append("\t\t\t}\r\n\r\n");

            sb.Append("\t\t\tpublic object Current\r\n");
            sb.Append("\t\t\t{\r\n");
            sb.Append("\t\t\t\tget { return this[_position]; }\r\n");
            sb.Append("\t\t\t}\r\n\r\n");

            sb.AppendFormat("\t\t\tpublic {0} this[int index]\r\n", objectName);
            sb.Append("\t\t\t{\r\n");
            // Bounds come from DataRowCollection indexing, so an index outside 0 to Count minus 1
            // throws there.
            sb.AppendFormat("\t\t\t\tget {{ return new {0}(_rows[index]); }}\r\n", objectName);
            sb.Append("\t\t\t}\r\n\r\n");

            sb.AppendFormat("\t\t\tpublic {0} (DataRowCollection rows)\r\n", resultCollectionName);
            sb.Append("\t\t\t{\r\n");
            sb.Append("\t\t\t\t_rows = rows;\r\n");
            sb.Append("\t\t\t\t_position = -1;\r\n");
            sb.Append("\t\t\t}\r\n\r\n");

            sb.Append("\t\t\tIEnumerator IEnumerable.GetEnumerator()\r\n");
            sb.Append("\t\t\t{\r\n");
            // Both GetEnumerator versions return new instances, so nested or repeated loops over
            // one collection never share a position.
            sb.AppendFormat("\t\t\t\treturn new {0}(_rows);\r\n", resultCollectionName);
            sb.Append("\t\t\t}\r\n\r\n");

            sb.AppendFormat("\t\t\tpublic IEnumerator<{0}> GetEnumerator()\r\n", objectName);
            sb.Append("\t\t\t{\r\n");
            sb.AppendFormat("\t\t\t\treturn new {0}(_rows);\r\n", resultCollectionName);
            sb.Append("\t\t\t}\r\n\r\n");

            sb.Append("\t\t\tpublic bool MoveNext()\r\n");
            sb.Append("\t\t\t{\r\n");
            // Pre-increment, then compare. With 3 rows, calls return true at positions 0, 1 and 2
            // and false at 3. Later calls keep incrementing and keep returning false.
            sb.Append("\t\t\t\treturn ++_position < _rows.Count;\r\n");
            sb.Append("\t\t\t}\r\n\r\n");

            sb.Append("\t\t\tpublic void Reset()\r\n");
            sb.Append("\t\t\t{\r\n");
            // Restores the initial -1 so enumeration can restart on this same instance.
            sb.Append("\t\t\t\t_position = -1;\r\n");
            sb.Append("\t\t\t}\r\n\r\n");

            // Empty because the enumerator holds only a reference to the rows and nothing to
            // release.
            sb.Append("\t\t\tpublic void Dispose()\r\n");
            sb.Append("\t\t\t{\r\n");
            sb.Append("\t\t\t}\r\n\r\n");

            sb.AppendFormat("\t\t\tpublic {0} Add()\r\n", objectName);
            sb.Append("\t\t\t{\r\n");
            // Appends a new row to the underlying collection and returns a row object wrapping it.
            sb.AppendFormat("\t\t\t\treturn new {0}(_rows.Add());\r\n", objectName);
            sb.Append("\t\t\t}\r\n");


            sb.AppendLine();
            sb.AppendLine("\t\t\t#region IListSource Members");
            sb.AppendLine();

            sb.AppendLine("\t\t\tpublic bool ContainsListCollection");
            sb.AppendLine("\t\t\t{");
            sb.AppendLine("\t\t\t\tget { return true; }");
            sb.AppendLine("\t\t\t}");

            sb.AppendLine();
            sb.AppendLine("\t\t\tpublic IList GetList()");
            sb.AppendLine("\t\t\t{");
            sb.AppendFormat("\t\t\t\tList<{0}> list = new List<{0}>();", objectName).AppendLine();
            sb.AppendLine();
            // GetList copies through a fresh enumerator from GetEnumerator, so this instance's own
            // position is left as it was.
            sb.AppendFormat("\t\t\t\tIEnumerator<{0}> e = GetEnumerator();", objectName).AppendLine();
            sb.AppendLine();
            sb.AppendLine("\t\t\t\tif (e != null)");
            sb.AppendLine("\t\t\t\t{");
            sb.AppendLine("\t\t\t\t\twhile(e.MoveNext())");
            sb.AppendLine("\t\t\t\t\t\tlist.Add(e.Current);");
            sb.AppendLine("\t\t\t\t}");
            sb.AppendLine();
            sb.AppendLine("\t\t\t\treturn list;");
            sb.AppendLine("\t\t\t}");
            sb.AppendLine();

            sb.AppendLine("\t\t\t#endregion");
            sb.Append("\t\t}\r\n");

            return sb.ToString();
        }

        /// <summary>
        /// Mirrors ToCSharp in the same order using Visual Basic syntax. Variables and properties
        /// are indexed with parentheses, statements have no semicolons, and the access modifier is
        /// mapped through Helper.GetAccessModifierVisualBasic. reuseClasses, definitions and
        /// generatedObjectMap are not read here either.
        /// </summary>
        internal string ToVisualBasic(bool reuseClasses, Definitions definitions, Dictionary<string, string> generatedObjectMap)
        {
            var objectName = Helper.ConvertNameToValidIdentifier(string.IsNullOrEmpty(ObjectName) ? (MethodName + "Object") : ObjectName);
            var collectionName = Helper.ConvertNameToValidIdentifier(string.IsNullOrEmpty(CollectionName) ? (MethodName + "Collection") : CollectionName);
            // Names are derived exactly as in ToCSharp, so both languages produce the same class
            // names for one definition.
            var resultCollectionName = Helper.ConvertNameToValidIdentifier(objectName + "Collection");

            var methodParameters = new List<string>();
            var objectParameters = new List<string>();
            var methodCalls = new List<string>();
            foreach (BWCubeVariableDefinition variable in Variables)
            {
                // Same precedence as the C# path: Selected wins over Passed, and unknown selection
                // types emit nothing.
                if (Convert.ToBoolean(variable.Selected))
                {
                    if (variable.SelectionType == "Complex" || variable.SelectionType == "MultipleSingle")
                    {
                        foreach (BWCubeVariableRangeDefinition range in variable.Ranges)
                        {
                            methodCalls.Add(string.Format("bwcube.Variables(\"{0}\").ComplexRanges.Add(Sign.{1}, RangeOption.{2}, \"{3}\", \"{4}\")", variable.Name, range.Sign, Helper.ToRangeOptionValueVisualBasic(range.Option), range.LowValue, range.HighValue));
                        }
                    }
                    else if (variable.SelectionType == "Single")
                    {
                        methodCalls.Add(string.Format("bwcube.Variables(\"{0}\").SingleRange.LowValue = \"{1}\"", variable.Name, variable.SingleRange.LowValue));
                    }
                    else if (variable.SelectionType == "Interval")
                    {
                        methodCalls.Add(string.Format("bwcube.Variables(\"{0}\").SingleRange.LowValue = \"{1}\"", variable.Name, variable.SingleRange.LowValue));
                        methodCalls.Add(string.Format("bwcube.Variables(\"{0}\").SingleRange.HighValue = \"{1}\"", variable.Name, variable.SingleRange.HighValue));
                    }
                }
                else if (Convert.ToBoolean(variable.Passed))
                {
                    if (variable.SelectionType == "Complex" || variable.SelectionType == "MultipleSingle")
                    {
                        methodParameters.Add(string.Format("{0} As RangeCollection", variable.Variable));
                        objectParameters.Add(string.Format("bwcube.Variables(\"{0}\").ComplexRanges = {1}", variable.Name, variable.Variable));
                    }
                    else if (variable.SelectionType == "Single")
                    {
                        methodParameters.Add(string.Format("{0} As String", variable.Variable));
                        objectParameters.Add(string.Format("bwcube.Variables(\"{0}\").SingleRange.LowValue = {1}", variable.Name, variable.Variable));
                    }
                    else if (variable.SelectionType == "Interval")
                    {
                        // Interval adds two separate parameter entries here. Joining with ", "
                        // still yields "YearFrom As String, YearTo As String" for Variable "Year".
                        methodParameters.Add(string.Format("{0}From As String", variable.Variable));
                        methodParameters.Add(string.Format("{0}To As String", variable.Variable));
                        objectParameters.Add(string.Format("bwcube.Variables(\"{0}\").SingleRange.LowValue = {1}From", variable.Name, variable.Variable));
                        objectParameters.Add(string.Format("bwcube.Variables(\"{0}\").SingleRange.HighValue = {1}To", variable.Name, variable.Variable));
                    }
                }
            }

            var sb = new System.Text.StringBuilder();

            Helper.WriteXmlCommentForVisualBasic(sb, Description, "\t\t");
            // The generated Function puts the return type after the parameter list. The Ping check
            // spans an If block rather than one line.
            sb.AppendFormat("\t\t{0} Function {1}({2}) As {3}\r\n\r\n", Helper.GetAccessModifierVisualBasic(AccessModifier.ToLower()), MethodName, string.Join(", ", methodParameters.ToArray()), resultCollectionName)
              .Append("\t\t\tIf Not Connection.Ping() Then\r\n")
              .Append("\t\t\t\tConnection.Open()\r\n")
              .Append("\t\t\tEnd If\r\n\r\n")
              .AppendFormat("\t\t\tDim bwcube As BWCube = Connection.CreateBWCube(\"{0}\")\r\n\r\n", Cube);

            if (objectParameters.Count > 0)
            {
                sb.Append("\t\t\t").Append(string.Join("\r\n\t\t\t", objectParameters.ToArray())).Append("\r\n\r\n");
            }

            if (methodCalls.Count > 0)
            {
                sb.Append("\t\t\t").Append(string.Join("\r\n\t\t\t", methodCalls.ToArray())).Append("\r\n\r\n");
            }

            if (Measures.Count > 0)
            {
                foreach (BWCubeMeasureDefinition measure in this.Measures)
                {
                    if (Convert.ToBoolean(measure.Selected))
                    {
                        sb.AppendFormat("\t\t\tbwcube.Measures(\"{0}\").SelectForFlatMDX = True\r\n", measure.UniqueName);
                    }
                }

                sb.Append("\r\n");
            }

            if (Dimensions.Count > 0)
            {
                foreach (BWCubeDimensionDefinition dimension in this.Dimensions)
                {
                    if (Convert.ToBoolean(dimension.Selected))
                    {
                        sb.AppendFormat("\t\t\tbwcube.Dimensions(\"{0}\").SelectForFlatMDX = True\r\n", dimension.UniqueName);

                        foreach (BWCubeDimensionPropertyDefinition property in dimension.Properties)
                        {
                            if (Convert.ToBoolean(property.Selected))
                            {
                                sb.AppendFormat("\t\t\tbwcube.Dimensions(\"{0}\").Properties(\"{1}\").SelectForFlatMDX = True\r\n", dimension.UniqueName, property.Name);
                            }
                        }
                    }
                }

                sb.Append("\r\n");
            }


            // As in C#, the function returns the row collection built from the executed table's
            // rows.
            sb.Append("\t\t\tDim dt As DataTable = bwcube.Execute()\r\n\r\n")
              .AppendFormat("\t\t\tReturn New {0}(dt.Rows)", resultCollectionName)
              .Append("\r\n\t\tEnd Function\r\n");

            // Table wrapper with the same members as the C# one, bound to its interfaces through
            // Implements clauses.
            sb.AppendFormat("\r\n\t\tPublic Class {0}\r\n", collectionName);
            sb.AppendFormat("\t\t\tImplements IEnumerable(Of {0}), IListSource\r\n\r\n", objectName);
            sb.Append("\t\t\tDim _table As DataTable\r\n");
            // The Visual Basic collection caches the result collection in _rows, so repeated Rows
            // calls return the same collection. The C# output creates a new one each time.
            sb.AppendFormat("\t\t\tDim _rows As {0}\r\n\r\n", resultCollectionName);

            sb.Append("\t\t\tPublic ReadOnly Property Table() As DataTable\r\n");
            sb.Append("\t\t\t\tGet\r\n");
            sb.Append("\t\t\t\t\tReturn _table\r\n");
            sb.Append("\t\t\t\tEnd Get\r\n");
            sb.Append("\t\t\tEnd Property\r\n\r\n");

            sb.Append("\t\t\tPublic ReadOnly Property RowCount() As Integer\r\n");
            sb.Append("\t\t\t\tGet\r\n");
            sb.Append("\t\t\t\t\tReturn _table.Rows.Count\r\n");
            sb.Append("\t\t\t\tEnd Get\r\n");
            sb.Append("\t\t\tEnd Property\r\n\r\n");

            sb.AppendFormat("\t\t\tPublic ReadOnly Property Rows() As {0}\r\n", resultCollectionName);
            sb.Append("\t\t\t\tGet\r\n");
            sb.Append("\t\t\t\t\tIf _rows Is Nothing Then\r\n");
            sb.AppendFormat("\t\t\t\t\t\t_rows = New {0}(_table.Rows)\r\n", resultCollectionName);
            sb.Append("\t\t\t\t\tEnd If\r\n");
            sb.Append("\t\t\t\t\tReturn _rows\r\n");
            sb.Append("\t\t\t\tEnd Get\r\n");
            sb.Append("\t\t\tEnd Property\r\n\r\n");

            sb.AppendFormat("\t\t\tDefault Public ReadOnly Property Item(ByVal index As Integer) As {0}\r\n", objectName);
            sb.Append("\t\t\t\tGet\r\n");
            // Wraps the indexed DataRow in a new row object on each call, with DirectCast typing
            // the element as DataRow.
            sb.AppendFormat("\t\t\t\t\tReturn New {0}(DirectCast(_table.Rows(index), DataRow))\r\n", objectName);
            sb.Append("\t\t\t\tEnd Get\r\n");
            sb.Append("\t\t\tEnd Property\r\n\r\n");

            sb.Append("\t\t\tPublic Sub New(ByVal table As DataTable)\r\n");
            sb.Append("\t\t\t\t_table = table\r\n");
            sb.Append("\t\t\tEnd Sub\r\n\r\n");

            sb.AppendFormat("\t\t\tFunction GetEnumerator() As IEnumerator(Of {0}) Implements IEnumerable(Of {0}).GetEnumerator\r\n", objectName);
            // Enumeration goes through the cached Rows collection, whose GetEnumerator returns a
            // fresh instance, so the cached collection's own position stays untouched.
            sb.Append("\t\t\t\tReturn Rows.GetEnumerator()\r\n");
            sb.Append("\t\t\tEnd Function\r\n\r\n");

            sb.Append("\t\t\tPublic Function GetEnumerator2() As IEnumerator Implements IEnumerable.GetEnumerator\r\n");
            sb.Append("\t\t\t\tThrow New NotSupportedException()\r\n");
            sb.Append("\t\t\tEnd Function\r\n");

            sb.AppendLine();
            // The region directives start at column zero, unlike the indented member lines around
            // them.
            sb.AppendLine("#Region \"IListSource Members\"");
            sb.AppendLine();

            sb.AppendLine("\t\t\tPublic ReadOnly Property ContainsListCollection() As Boolean Implements IListSource.ContainsListCollection");
            sb.AppendLine("\t\t\t\tGet");
            sb.AppendLine("\t\t\t\t\tReturn True");
            sb.AppendLine("\t\t\t\tEnd Get");
            sb.AppendLine("\t\t\tEnd Property");

            sb.AppendLine();
            sb.AppendLine("\t\t\tPublic Function GetList() As IList Implements IListSource.GetList");

            sb.AppendLine();

            sb.AppendFormat("\t\t\t\tDim list As List(Of {0}) = New List(Of {0})()", objectName).AppendLine();
            sb.AppendFormat("\t\t\t\tDim e As IEnumerator(Of {0}) = GetEnumerator()", objectName).AppendLine();
            sb.AppendLine();
            sb.AppendLine("\t\t\t\tIf e IsNot Nothing Then");
            sb.AppendLine("\t\t\t\t\tWhile e.MoveNext()");
            sb.AppendLine("\t\t\t\t\t\tlist.Add(e.Current)");
            sb.AppendLine("\t\t\t\t\tEnd While");
            sb.AppendLine("\t\t\t\tEnd If");

            sb.AppendLine();

            sb.AppendLine("\t\t\t\tReturn list");

            sb.AppendLine();

            sb.AppendLine("\t\t\tEnd Function");

            sb.AppendLine();
            sb.AppendLine("#End Region");
            sb.AppendLine();

            sb.Append("\t\tEnd Class\r\n");

            // Row object over one DataRow, with one read-write property per field from GetFields,
            // matching the C# row object column for column.
            sb.AppendFormat("\r\n\t\tPublic Class {0}\r\n\r\n", objectName);
            sb.Append("\t\t\tDim _row As DataRow\r\n\r\n");

            foreach (object field in GetFields())
            {
                var fieldName = String.Empty;
                var variable = String.Empty;
                var type = String.Empty;

                if (field is BWCubeMeasureDefinition)
                {
                    BWCubeMeasureDefinition measure = field as BWCubeMeasureDefinition;
                    fieldName = "Measures_" + measure.Name;
                    variable = measure.Variable;
                    type = measure.DataType;
                }
                else if (field is BWCubeDimensionDefinition)
                {
                    BWCubeDimensionDefinition dimension = field as BWCubeDimensionDefinition;
                    fieldName = dimension.Name + "_LEVEL01";
                    variable = dimension.Variable;
                    type = dimension.DataType;
                }
                else if (field is BWCubeDimensionPropertyDefinition)
                {
                    BWCubeDimensionPropertyDefinition property = field as BWCubeDimensionPropertyDefinition;
                    fieldName = property.Name.TrimStart("[".ToCharArray()).TrimEnd("]".ToCharArray());
                    variable = property.Variable;
                    type = property.DataType;
                }

                if (!String.IsNullOrEmpty(fieldName))
                {
                    var resultType = Helper.GetTypeNameVisualBasic(type);

                    // The property name is chosen as in the C# path: Variable when set, otherwise
                    // the column name.
                    sb.AppendFormat("\t\t\tPublic Property {0}() As {1}\r\n", string.IsNullOrEmpty(variable) ? fieldName : variable, resultType);
                    sb.Append("\t\t\t\tGet\r\n");
                    // When the mapped type name equals "string", the ToString call is placed
                    // inside DirectCast right after the column value. Other types are cast from
                    // the column value directly.
                    sb.AppendFormat("\t\t\t\t\tReturn DirectCast(_row(\"{0}\"){1}, {2})\r\n", fieldName, resultType == "string" ? ".ToString()" : string.Empty, resultType);
                    sb.Append("\t\t\t\tEnd Get\r\n");
                    sb.Append("\t\t\t\tSet\r\n");
                    sb.AppendFormat("\t\t\t\t\t_row(\"{0}\") = value\r\n", fieldName);
                    sb.Append("\t\t\t\tEnd Set\r\n");
                    sb.Append("\t\t\tEnd Property\r\n\r\n");
                }
            }

            sb.Append("\t\t\tPublic Sub New(ByVal row As DataRow)\r\n");
            sb.Append("\t\t\t\t_row = row\r\n");
            sb.Append("\t\t\tEnd Sub\r\n\r\n");
            sb.Append("\t\tEnd Class\r\n");
            

            // Row collection and enumerator in one class, mirroring the C# version, with each
            // member naming the interface member it implements.
            sb.AppendFormat("\r\n\t\tPublic Class {0}\r\n", resultCollectionName);
            sb.AppendFormat("\t\t\tImplements IEnumerator(Of {0}), IEnumerable(Of {0}), IListSource\r\n\r\n", objectName);
            sb.Append("\t\t\tDim _rows As DataRowCollection\r\n");
            sb.Append("\t\t\tDim _position As Integer\r\n\r\n");

            // Returns a new row object for the enumerator's position, read through the default
            // Item property.
            sb.AppendFormat("\t\t\tPublic ReadOnly Property Current() As {0} Implements IEnumerator(Of {0}).Current\r\n", objectName);
            sb.Append("\t\t\t\tGet\r\n");
            sb.Append("\t\t\t\t\tReturn Me(_position)\r\n");
            sb.Append("\t\t\t\tEnd Get\r\n");
            sb.Append("\t\t\tEnd Property\r\n\r\n");

            sb.Append("\t\t\tPublic ReadOnly Property Current2() As Object Implements IEnumerator.Current\r\n");
            sb.Append("\t\t\t\tGet\r\n");
            sb.Append("\t\t\t\t\tThrow New NotSupportedException()\r\n");
            sb.Append("\t\t\t\tEnd Get\r\n");
            sb.Append("\t\t\tEnd Property\r\n\r\n");

            sb.AppendFormat("\t\t\tDefault Public ReadOnly Property Item(ByVal index As Integer) As {0}\r\n", objectName);
            sb.Append("\t\t\t\tGet\r\n");
            sb.AppendFormat("\t\t\t\t\tReturn New {0}(_rows(index))\r\n", objectName);
            sb.Append("\t\t\t\tEnd Get\r\n");
            sb.Append("\t\t\tEnd Property\r\n\r\n");

            sb.Append("\t\t\tPublic Sub New (ByVal rows As DataRowCollection)\r\n");
            sb.Append("\t\t\t\t_rows = rows\r\n");
            // Starting at -1 means the first MoveNext moves to row 0.
            sb.Append("\t\t\t\t_position = -1\r\n");
            sb.Append("\t\t\tEnd Sub\r\n\r\n");

            sb.AppendFormat("\t\t\tPublic Function GetEnumerator() As IEnumerator(Of {0}) Implements IEnumerable(Of {0}).GetEnumerator\r\n", objectName);
            sb.AppendFormat("\t\t\t\tReturn New {0}(_rows)\r\n", resultCollectionName);
            sb.Append("\t\t\tEnd Function\r\n\r\n");

            sb.Append("\t\t\tPublic Function GetEnumerator2() As IEnumerator Implements IEnumerable.GetEnumerator\r\n");
            sb.Append("\t\t\t\tThrow New NotSupportedException()\r\n");
            sb.Append("\t\t\tEnd Function\r\n\r\n");

            sb.Append("\t\t\tPublic Function MoveNext() As Boolean Implements IEnumerator.MoveNext\r\n");
            // Increment, then compare. With 2 rows, MoveNext returns True, True, then False.
            sb.Append("\t\t\t\t_position += 1\r\n");
            sb.Append("\t\t\t\tReturn _position < _rows.Count\r\n");
            sb.Append("\t\t\tEnd Function\r\n\r\n");

            sb.Append("\t\t\tPublic Sub Reset() Implements IEnumerator.Reset\r\n");
            sb.Append("\t\t\t\t_position = -1\r\n");
            sb.Append("\t\t\tEnd Sub\r\n\r\n");

            sb.Append("\t\t\tPublic Sub Dispose() Implements IDisposable.Dispose\r\n");
            sb.Append("\t\t\tEnd Sub\r\n\r\n");

            sb.AppendFormat("\t\t\tPublic Function Add() As {0}\r\n", objectName);
            // As in the C# Add, a new row is appended to the shared collection and wrapped in a
            // row object.
            sb.AppendFormat("\t\t\t\tReturn New {0}(_rows.Add())\r\n", objectName);
            sb.Append("\t\t\tEnd Function\r\n");

            sb.AppendLine();
            sb.AppendLine("#Region \"IListSource Members\"");
            sb.AppendLine();

            sb.AppendLine("\t\t\tPublic ReadOnly Property ContainsListCollection() As Boolean Implements IListSource.ContainsListCollection");
            sb.AppendLine("\t\t\t\tGet");
            sb.AppendLine("\t\t\t\t\tReturn True");
            sb.AppendLine("\t\t\t\tEnd Get");
            sb.AppendLine("\t\t\tEnd Property");

            sb.AppendLine();
            sb.AppendLine("\t\t\tPublic Function GetList() As IList Implements IListSource.GetList");

            sb.AppendLine();

            sb.AppendFormat("\t\t\t\tDim list As List(Of {0}) = New List(Of {0})()", objectName).AppendLine();
            // GetList builds its list through a new enumerator, leaving this instance's position
            // unchanged.
            sb.AppendFormat("\t\t\t\tDim e As IEnumerator(Of {0}) = GetEnumerator()", objectName).AppendLine();
            sb.AppendLine();
            sb.AppendLine("\t\t\t\tIf e IsNot Nothing Then");
            sb.AppendLine("\t\t\t\t\tWhile e.MoveNext()");
            sb.AppendLine("\t\t\t\t\t\tlist.Add(e.Current)");
            sb.AppendLine("\t\t\t\t\tEnd While");
            sb.AppendLine("\t\t\t\tEnd If");

            sb.AppendLine();

            sb.AppendLine("\t\t\t\tReturn list");

            sb.AppendLine();

            sb.AppendLine("\t\t\tEnd Function");

            sb.AppendLine();
            sb.AppendLine("#End Region");
            sb.AppendLine();

            sb.Append("\t\tEnd Class\r\n\r\n");

            return sb.ToString();
        }

        /// <summary>
        /// Writes one bwcube element with the scalar settings as attributes and three container
        /// elements in the order measures, dimensions, variables, each child definition writing
        /// itself. The writer must be positioned where an element may start. The bwcube element is
        /// closed before returning.
        /// </summary>
        public void ToXml(XmlWriter writer)
        {
            writer.WriteStartElement("bwcube");
            writer.WriteAttributeString("id", this.Id);
            writer.WriteAttributeString("cube", this.Cube);
            writer.WriteAttributeString("methodName", this.MethodName);
            writer.WriteAttributeString("objectName", this.ObjectName);
            writer.WriteAttributeString("collectionName", this.CollectionName);
            writer.WriteAttributeString("accessModifier", this.AccessModifier);
            writer.WriteAttributeString("description", this.Description);

            // Container elements are written even when a list is empty, and Create reads them back
            // as empty lists.
            writer.WriteStartElement("measures");
            foreach (BWCubeMeasureDefinition measure in this.Measures)
            {
                measure.ToXml(writer);
            }

            writer.WriteEndElement();

            writer.WriteStartElement("dimensions");
            foreach (BWCubeDimensionDefinition dimension in this.Dimensions)
            {
                dimension.ToXml(writer);
            }

            writer.WriteEndElement();

            writer.WriteStartElement("variables");
            foreach (BWCubeVariableDefinition variable in this.Variables)
            {
                variable.ToXml(writer);
            }

            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Serializes through an indented XmlTextWriter over a StringWriter. The text has no XML
        /// declaration because WriteStartDocument is never called.
        /// </summary>
        public string ToXml()
        {
            var sb = new System.IO.StringWriter();
            var nfw = new XmlTextWriter(sb);
            nfw.Formatting = System.Xml.Formatting.Indented;

            this.ToXml(nfw);

            return sb.ToString();
        }

        /// <summary>
        /// Parses the whole string and passes its root element on as the cube node, without
        /// checking the root's name. Malformed text makes LoadXml throw XmlException.
        /// </summary>
        public static BWCubeDefinition Create(string xml)
        { 
            var node = new XmlDocument();
            node.LoadXml(xml);

            return Create(node.DocumentElement);
        }

        public static BWCubeDefinition Create(XmlNode node)
        {
            // A missing id gets a new GUID in "N" form (32 hex digits, no hyphens). A missing
            // access modifier defaults to "public" and a missing description to the empty string.
            // All values go through the constructor, so the names are normalized.
            var result = new BWCubeDefinition(Helper.GetXmlAttributeValue(node, "id", Guid.NewGuid().ToString("N")),
                                              Helper.GetXmlAttributeValue(node, "cube"),
                                              Helper.GetXmlAttributeValue(node, "methodName"),
                                              Helper.GetXmlAttributeValue(node, "objectName"),
                                              Helper.GetXmlAttributeValue(node, "collectionName"),
                                              Helper.GetXmlAttributeValue(node, "accessModifier", "public"),
                                              Helper.GetXmlAttributeValue(node, "description", String.Empty));

            // The relative paths select only the containers directly under this node. Children are
            // appended in document order.
            foreach (XmlNode measureNode in node.SelectNodes("measures/measure"))
            {
                result.Measures.Add(BWCubeMeasureDefinition.Create(measureNode));
            }

            foreach (XmlNode dimensionNode in node.SelectNodes("dimensions/dimension"))
            {
                result.Dimensions.Add(BWCubeDimensionDefinition.Create(dimensionNode));
            }

            foreach (XmlNode variableNode in node.SelectNodes("variables/variable"))
            {
                result.Variables.Add(BWCubeVariableDefinition.Create(variableNode));
            }

            return result;
        }

        /// <summary>
        /// Returns a mixed ArrayList of dimension, property and measure definitions, which the
        /// generators tell apart by type checks.
        /// </summary>
        private ArrayList GetFields()
        {
            var result = new ArrayList();

            // Each selected dimension is followed directly by its own selected properties, so
            // generated properties stay grouped under their dimension.
            foreach (BWCubeDimensionDefinition dimension in this.Dimensions)
            {
                if (Convert.ToBoolean(dimension.Selected))
                {
                    result.Add(dimension);
                }
                foreach (BWCubeDimensionPropertyDefinition property in dimension.Properties)
                {
                    if (Convert.ToBoolean(dimension.Selected) && Convert.ToBoolean(property.Selected))
                    {
                        result.Add(property);
                    }
                }
            }
            // Measures come after all dimensions and properties, whatever their position in the
            // XML.
            foreach (BWCubeMeasureDefinition measure in this.Measures)
            {
                if (Convert.ToBoolean(measure.Selected))
                {
                    result.Add(measure);
                }
            }

            return result;
        }
    }
}
