/*
 * Holds one SAP query definition (workspace, user group, name, variant, naming options, result
 * fields and select options) and turns it into generated C# or Visual Basic source text, or into
 * XML. ToCSharp and ToVisualBasic follow the same path. They resolve the method, object and
 * collection names through the reuse helper, split the select options into fixed ranges and method
 * parameters, and emit a method that connects, builds, runs and wraps the query. If the helper
 * allows it for that name triple, they also emit three wrapper classes. ToXml writes a query
 * element that Create reads back into a new instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace SelleZo.Sequence.SAPConnector.Models
{
    /// <summary>
    /// Both generators read only this object's fields and lists, and the caller's
    /// generatedObjectMap is passed on to every helper call, so output for one query can depend on
    /// what earlier calls recorded there.
    /// </summary>
    internal class QueryDefinition : DefinitionBase
    {
        /// <summary>
        /// Emitted as the member name in WorkSpace.{0} of the generated CreateQuery call, so it
        /// must match a member of that enum in the generated code's context.
        /// </summary>
        public string Workspace;
        public string UserGroup;
        public override string Name { get; set; }
        /// <summary>
        /// When empty or null, no Variant assignment is generated.
        /// </summary>
        public string Variant;
        /// <summary>
        /// Never holds null once the property setter has run; the parameterless constructor leaves
        /// it null until then.
        /// </summary>
        string _methodName;
        public string ObjectName;
        public string CollectionName;
        /// <summary>
        /// ToCSharp and ToVisualBasic call ToLower on this, so it must be set before generating;
        /// Create falls back to "public" when the attribute is absent.
        /// </summary>
        public string AccessModifier;
        public override string Description { get; set; }

        public override DefinitionType Type
        {
            get { return DefinitionType.Query; }
        }

        public string MethodName
        {
            get { return _methodName; }
            // Dollar signs and hyphens cannot appear in C# or Visual Basic identifiers, so both
            // become underscores, e.g. "Z$GET-DATA" becomes "Z_GET_DATA"; null or empty becomes
            // the empty string.
            set { _methodName = string.IsNullOrEmpty(value) ? string.Empty : value.Replace("$", "_").Replace("-", "_"); }
        }
        
        /// <summary>
        /// The order matters: a field's index in this list, counting unselected fields, becomes the
        /// column index its generated property reads and writes.
        /// </summary>
        public List<QueryFieldDefinition> Fields = new List<QueryFieldDefinition>();
        /// <summary>
        /// Each option is used in one of three ways during generation: as fixed ranges when
        /// Selected, as a method parameter when only Passed, or not at all.
        /// </summary>
        public List<SelectOptionDefinition> SelectOptions = new List<SelectOptionDefinition>();
        
        /// <summary>
        /// Leaves every string null and both lists empty; AccessModifier must be filled in before
        /// code generation.
        /// </summary>
        public QueryDefinition()	: base()
		{
		}
        
        public QueryDefinition(string id, string workspace, string userGroup, string name, string variant, string methodName, string objectName, string collectionName, string accessModifier, string description) : base(id)
        {
            Workspace = workspace;
            UserGroup = userGroup;
            Name = name;
            Variant = variant;
            // Assigned through the property so the identifier clean-up applies to constructor
            // input as well.
            MethodName = methodName;
            ObjectName = objectName;
            CollectionName = collectionName;
            AccessModifier = accessModifier;
            Description = description;
        }
        
        /// <summary>
        /// Always returns a new empty list.
        /// </summary>
        public List<string> GetUsedABAPStructureNames()
        {
            List<string> names = new List<string>();
            
            return names;
        }

        /// <summary>
        /// Lists the names as stored, without the defaults the generators apply, e.g. ObjectName
        /// "Order" gives "OrderCollection"; null entries stay in the list.
        /// </summary>
        public List<string> GetUsedObjectNames()
        {
            List<string> baseNames = new List<string> { MethodName, ObjectName, ObjectName + "Collection", CollectionName };
            
            return baseNames;
        }

        /// <summary>
        /// Returns the method text followed, when allowed, by the collection, row object and
        /// wrapper collection classes, each line indented for placement inside an enclosing class.
        /// </summary>
        internal string ToCSharp(bool reuseClasses, Definitions definitions, Dictionary<string, string> generatedObjectMap)
        {
            // Key for the helper calls, formed by plain concatenation, e.g. workspace "W", group
            // "G1" and name "Q1" give "WG1Q1".
            string rootKey = Workspace + UserGroup + Name;

            // Each name goes through the helper with its own slot number (0 method, 1 object, 2
            // collection) against the same key and map.
            string methodName = Utility.Helper.GetReuseClass(MethodName, reuseClasses, rootKey, generatedObjectMap, 0);
            // The defaults build on the looked-up method name, not on MethodName, e.g. "Orders"
            // gives "OrdersObject" and "OrdersCollection".
            string objectName = string.IsNullOrEmpty(ObjectName) ? methodName + "Object" : ObjectName;
            objectName = Utility.Helper.GetReuseClass(objectName, reuseClasses, rootKey, generatedObjectMap, 1);
            string collectionName = string.IsNullOrEmpty(CollectionName) ? methodName + "Collection" : CollectionName;
            collectionName = Utility.Helper.GetReuseClass(collectionName, reuseClasses, rootKey, generatedObjectMap, 2);
            // Always the object name plus "Collection", e.g. "OrdersObjectCollection"; this is the
            // generated method's return type.
            string wrapperCollectionName = objectName + "Collection";
            
            List<string> parameters = new List<string>();
            List<string> passParameters = new List<string>();
            List<string> ranges = new List<string>();
            
            foreach(SelectOptionDefinition select in SelectOptions) {
                // Selected is checked first, so an option that is both Selected and Passed only
                // contributes its ranges.
                if(Convert.ToBoolean(select.Selected)) {
                    foreach (SelectOptionRangeDefinition range in select.Ranges)
                    {
                        // Parsing ignores case and ToString returns the enum's own member name, so
                        // the emitted RangeOption.{2} compiles whatever casing the definition
                        // used; an Option that is not an enum member throws and ends generation.
                        string rangeOption = ((ERPConnect.Queries.RangeOption)Enum.Parse(typeof(ERPConnect.Queries.RangeOption), range.Option, true)).ToString();

                        // An empty HighValue selects the single-value overload; otherwise the
                        // low-high overload is emitted.
                        if (string.IsNullOrEmpty(range.HighValue))
                        {
                            ranges.Add(string.Format("query.SelectionParameters[\"{0}\"].Ranges.Add(Sign.{1}, RangeOption.{2}, \"{3}\");",
                                select.Name, range.Sign, rangeOption, range.LowValue));
                        }
                        else
                        {
                            ranges.Add(string.Format("query.SelectionParameters[\"{0}\"].Ranges.Add(Sign.{1}, RangeOption.{2}, \"{3}\", \"{4}\");",
                                select.Name, range.Sign, rangeOption, range.LowValue, range.HighValue));
                        }
                    }
                } else if(Convert.ToBoolean(select.Passed)) {
                    // The Variable becomes both the parameter name and the value assigned under
                    // the option's Name in the method body.
                    parameters.Add(string.Format("QuerySelectionParameter {0}", select.Variable));
                    passParameters.Add(string.Format("query.SelectionParameters[\"{0}\"] = {1};", select.Name, select.Variable));
                }
            }

            StringBuilder sb = new StringBuilder();
            
            // Leading blank line so consecutive generated methods are separated.
            sb.AppendLine();
                
            // The marker joins the heading and the description into one text for the helper, which
            // writes it at two-tab indentation.
            Utility.Helper.WriteXmlCommentForCSharp(sb, UserGroup + " " + Name + ":#NEWLINE#" + Description, "\t\t");

            // The signature uses the MethodName property, or the query Name when it is empty,
            // while the local methodName from the reuse lookup only feeds the class names and the
            // generation key.
            sb.AppendFormat("\t\t{0} {1} {2}({3})\r\n", AccessModifier.ToLower(), wrapperCollectionName, string.IsNullOrEmpty(MethodName) ? Name : MethodName, string.Join(", ", parameters.ToArray()))
                .Append("\t\t{\r\n")
                .Append("\t\t\tif(!Connection.Ping()) Connection.Open();\r\n\r\n")
                .AppendFormat("\t\t\tQuery query = Connection.CreateQuery(WorkSpace.{0}, \"{1}\", \"{2}\");\r\n\r\n", Workspace.ToString(), UserGroup, Name);

            // With neither passed parameters nor ranges, the generated code lifts the row limit;
            // in every other case MaxRows is left as the query sets it.
            if(passParameters.Count == 0 && ranges.Count == 0) {
                sb.Append("\t\t\tquery.MaxRows = Int32.MaxValue;\r\n\r\n");
            }

            if(! string.IsNullOrEmpty(Variant)) {
                sb.AppendFormat("\t\t\tquery.Variant = \"{0}\";\r\n\r\n", Variant);
            }

            // The first statement gets its indentation from the leading tabs and the rest from the
            // join separator, so each lands on its own line.
            if(passParameters.Count > 0) {
                sb.Append("\t\t\t")
                    .Append(string.Join("\r\n\t\t\t", passParameters.ToArray()))
                    .Append("\r\n\r\n");
            }
            
            if(ranges.Count > 0) {
                sb.Append("\t\t\t")
                    .Append(string.Join("\r\n\t\t\t", ranges.ToArray()))
                    .Append("\r\n\r\n");
            }
            
            // All selection setup is emitted before Execute, and the result rows are returned
            // wrapped in the enumerator-style wrapper class, not in the collection class.
            sb
                .Append("\t\t\tquery.Execute();\r\n\r\n")
                .AppendFormat("\t\t\treturn new {0}(query.Result.Rows);", wrapperCollectionName)
                .Append("\r\n\t\t}\r\n");

            // The triple is joined with "|" into one key; when the helper returns false, only the
            // method text is returned and the classes it names are not written by this call.
            if (Utility.Helper.CanGenerateClass(methodName + "|" + objectName + "|" + collectionName, reuseClasses, rootKey, generatedObjectMap))
            {
                // Collection class over the whole DataTable, usable for data binding through
                // IListSource.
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

                sb.AppendFormat("\t\t\tpublic {0} Rows\r\n", wrapperCollectionName);
                sb.Append("\t\t\t{\r\n");
                // Builds a new wrapper on every read, so each access starts enumeration afresh.
                sb.AppendFormat("\t\t\t\tget {{ return new {0}(_table.Rows); }}\r\n", wrapperCollectionName);
                sb.Append("\t\t\t}\r\n\r\n");

                sb.AppendFormat("\t\t\tpublic {0} this[int index]\r\n", objectName);
                sb.Append("\t\t\t{\r\n");
                // Each index access wraps the row in a new object; nothing is cached.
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
                // The wrapper's own generic GetEnumerator returns a fresh wrapper, so this cast
                // always succeeds.
                sb.AppendFormat("\t\t\t\treturn (IEnumerator<{0}>)Rows.GetEnumerator();\r\n", objectName);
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
                // GetList copies every row wrapper into a new list, so binding sees a snapshot of
                // the rows present at that moment.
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
                
                sb.AppendFormat("\r\n\t\tpublic class {0}\r\n", objectName);
                sb.Append("\t\t{\r\n");
                sb.Append("\t\t\tDataRow _row;\r\n\r\n");
                
                // Starts one below zero so the increment at the top of the loop gives the first
                // field index 0.
                int position = -1;

                // E.g. fields A (unselected), B, C give B the accessor _row[1] and C _row[2], so
                // Fields must follow the result table's column order.
                foreach (QueryFieldDefinition field in Fields)
                {
                    position++;
                    
                    if (Convert.ToBoolean(field.Selected))
                    {
                        // The property is named after Property when set, else after the field
                        // Name, and typed from the field's RFC type via the helper.
                        sb.AppendFormat("\t\t\tpublic {0} {1}\r\n", Utility.Helper.GetTypeNameCSharp(field.RFCType), string.IsNullOrEmpty(field.Property) ? field.Name : field.Property);
                        sb.Append("\t\t\t{\r\n");
                        // The getter is a plain cast of the cell, so the cell's runtime type must
                        // match the mapped type.
                        sb.AppendFormat("\t\t\t\tget {{ return ({0})_row[{1}]; }}\r\n", Utility.Helper.GetTypeNameCSharp(field.RFCType), position);
                        sb.AppendFormat("\t\t\t\tset {{ _row[{0}] = value; }}\r\n", position);
                        sb.Append("\t\t\t}\r\n\r\n");
                    }
                }

                sb.AppendFormat("\t\t\tpublic {0}(DataRow row)\r\n", objectName);
                sb.Append("\t\t\t{\r\n");
                sb.Append("\t\t\t\t_row = row;\r\n");
                sb.Append("\t\t\t}\r\n\r\n");
                sb.Append("\t\t}\r\n");

                // This class is its own enumerator, and GetEnumerator hands back a new instance
                // over the same rows, so each enumeration starts before the first row.
                sb.AppendFormat("\r\n\t\tpublic class {0} : IEnumerator<{1}>, IEnumerable<{1}>, IListSource\r\n", wrapperCollectionName, objectName);
                sb.Append("\t\t{\r\n");
                // The rows are shared with the DataTable, so rows appended through Add appear in
                // the underlying table.
                sb.Append("\t\t\tDataRowCollection _rows;\r\n");
                sb.Append("\t\t\tint _position;\r\n\r\n");

                sb.AppendFormat("\t\t\t{0} IEnumerator<{0}>.Current\r\n", objectName);
                sb.Append("\t\t\t{\r\n");
                // Reads through the indexer, so each access to Current wraps the row anew.
                sb.Append("\t\t\t\tget { return this[_position]; }\r\n");
                sb.Append("\t\t\t}\r\n\r\n");
                
                sb.Append("\t\t\tpublic object Current\r\n");
                sb.Append("\t\t\t{\r\n");
                sb.Append("\t\t\t\tget { return this[_position]; }\r\n");
                sb.Append("\t\t\t}\r\n\r\n");

                sb.AppendFormat("\t\t\tpublic {0} this[int index]\r\n", objectName);
                sb.Append("\t\t\t{\r\n");
                sb.AppendFormat("\t\t\t\tget {{ return new {0}(_rows[index]); }}\r\n", objectName);
                sb.Append("\t\t\t}\r\n\r\n");

                sb.AppendFormat("\t\t\tpublic {0} (DataRowCollection rows)\r\n", wrapperCollectionName);
                sb.Append("\t\t\t{\r\n");
                sb.Append("\t\t\t\t_rows = rows;\r\n");
                // Starting before the first row means the first MoveNext lands on index 0.
                sb.Append("\t\t\t\t_position = -1;\r\n");
                sb.Append("\t\t\t}\r\n\r\n");

                sb.Append("\t\t\tIEnumerator IEnumerable.GetEnumerator()\r\n");
                sb.Append("\t\t\t{\r\n");
                sb.AppendFormat("\t\t\t\treturn new {0}(_rows);\r\n", wrapperCollectionName);
                sb.Append("\t\t\t}\r\n\r\n");

                sb.AppendFormat("\t\t\tpublic IEnumerator<{0}> GetEnumerator()\r\n", objectName);
                sb.Append("\t\t\t{\r\n");
                sb.AppendFormat("\t\t\t\treturn new {0}(_rows);\r\n", wrapperCollectionName);
                sb.Append("\t\t\t}\r\n\r\n");

                sb.Append("\t\t\tpublic bool MoveNext()\r\n");
                sb.Append("\t\t\t{\r\n");
                // E.g. with two rows, successive calls move to 0 and 1 returning true, then to 2
                // returning false.
                sb.Append("\t\t\t\treturn ++_position < _rows.Count;\r\n");
                sb.Append("\t\t\t}\r\n\r\n");

                sb.Append("\t\t\tpublic void Reset()\r\n");
                sb.Append("\t\t\t{\r\n");
                sb.Append("\t\t\t\t_position = -1;\r\n");
                sb.Append("\t\t\t}\r\n\r\n");

                sb.Append("\t\t\tpublic void Dispose()\r\n");
                sb.Append("\t\t\t{\r\n");
                sb.Append("\t\t\t}\r\n\r\n");

                sb.AppendFormat("\t\t\tpublic {0} Add()\r\n", objectName);
                sb.Append("\t\t\t{\r\n");
                // The no-argument Add appends a new row with default values to the table and
                // returns it wrapped.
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
                // Uses a fresh enumerator, so building the list does not move this instance's own
                // position.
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
            }

            return sb.ToString();
        }

        /// <summary>
        /// Mirrors ToCSharp with Visual Basic syntax: the same name resolution, option handling,
        /// method layout and class set, but with the differences noted below.
        /// </summary>
        internal string ToVisualBasic(bool reuseClasses, Definitions definitions, Dictionary<string, string> generatedObjectMap)
        {
            string rootKey = Workspace + UserGroup + Name;

            string methodName = Utility.Helper.GetReuseClass(MethodName, reuseClasses, rootKey, generatedObjectMap, 0);
            string objectName = string.IsNullOrEmpty(ObjectName) ? methodName + "Object" : ObjectName;
            objectName = Utility.Helper.GetReuseClass(objectName, reuseClasses, rootKey, generatedObjectMap, 1);
            string collectionName = string.IsNullOrEmpty(CollectionName) ? methodName + "Collection" : CollectionName;
            collectionName = Utility.Helper.GetReuseClass(collectionName, reuseClasses, rootKey, generatedObjectMap, 2);
            string wrapperCollectionName = objectName + "Collection";

            List<string> parameters = new List<string>();
            List<string> passParameters = new List<string>();
            List<string> ranges = new List<string>();

            foreach(SelectOptionDefinition select in SelectOptions) {
                if(Convert.ToBoolean(select.Selected)) {
                    foreach (SelectOptionRangeDefinition range in select.Ranges)
                    {
                        // The same case-insensitive parse as in ToCSharp, so an unknown Option
                        // throws here too.
                        string rangeOption = ((ERPConnect.Queries.RangeOption)Enum.Parse(typeof(ERPConnect.Queries.RangeOption), range.Option, true)).ToString();

                        if (string.IsNullOrEmpty(range.HighValue))
                        {
                            // Visual Basic indexes with parentheses and needs no statement
                            // terminator, so the range and parameter lines differ from the C#
                            // forms only in these points.
                            ranges.Add(string.Format("query.SelectionParameters(\"{0}\").Ranges.Add(Sign.{1}, RangeOption.{2}, \"{3}\")",
                                select.Name, range.Sign, rangeOption, range.LowValue));
                        }
                        else
                        {
                            ranges.Add(string.Format("query.SelectionParameters(\"{0}\").Ranges.Add(Sign.{1}, RangeOption.{2}, \"{3}\", \"{4}\")",
                                select.Name, range.Sign, rangeOption, range.LowValue, range.HighValue));
                        }
                    }
                } else if(Convert.ToBoolean(select.Passed)) {
                    // Parameters are declared ByVal with the type after As.
                    parameters.Add(string.Format("ByVal {0} As QuerySelectionParameter", select.Variable));
                    passParameters.Add(string.Format("query.SelectionParameters(\"{0}\") = {1}", select.Name, select.Variable));
                }
            }

            StringBuilder sb = new StringBuilder();
            
            sb.AppendLine();
                
            Utility.Helper.WriteXmlCommentForVisualBasic(sb, UserGroup + " " + Name + ":#NEWLINE#" + Description, "\t\t");

            // The lowered access modifier is mapped by the helper to Visual Basic spelling. As in
            // the C# version, an empty MethodName falls back to the query Name.
            sb.AppendFormat("\t\t{0} Function {1}({2}) As {3}\r\n\r\n", Utility.Helper.GetAccessModifierVisualBasic(AccessModifier.ToLower()), 
                        string.IsNullOrEmpty(MethodName) ? Name : MethodName, 
                        string.Join(", ", parameters.ToArray()), 
                        wrapperCollectionName)
                .Append("\t\t\tIf Not Connection.Ping() Then\r\n")
                .Append("\t\t\t\tConnection.Open()\r\n")
                .Append("\t\t\tEnd If\r\n\r\n")
                .AppendFormat("\t\t\tDim query As Query = Connection.CreateQuery(WorkSpace.{0}, \"{1}\", \"{2}\")\r\n\r\n", Workspace.ToString(), UserGroup, Name);

            // Same rule as the C# version: only with neither passed parameters nor ranges is the
            // row limit lifted.
            if(passParameters.Count == 0 && ranges.Count == 0) {
                sb.Append("\t\t\tquery.MaxRows = Int32.MaxValue\r\n\r\n");
            }

            if(! string.IsNullOrEmpty(Variant)) {
                sb.AppendFormat("\t\t\tquery.Variant = \"{0}\"\r\n\r\n", Variant);
            }

            if(passParameters.Count > 0) {
                sb.Append("\t\t\t")
                    .Append(string.Join("\r\n\t\t\t", passParameters.ToArray()))
                    .Append("\r\n\r\n");
            }
            
            if(ranges.Count > 0) {
                sb.Append("\t\t\t")
                    .Append(string.Join("\r\n\t\t\t", ranges.ToArray()))
                    .Append("\r\n\r\n");
            }
            
            sb
                .Append("\t\t\tquery.Execute()\r\n\r\n")
                .AppendFormat("\t\t\tReturn New {0}(query.Result.Rows)", wrapperCollectionName)
                .Append("\r\n\r\n\t\tEnd Function\r\n");

            // Uses the same "|"-joined key as ToCSharp, so the two languages decide class
            // generation in the same way.
            if (Utility.Helper.CanGenerateClass(methodName + "|" + objectName + "|" + collectionName, reuseClasses, rootKey, generatedObjectMap))
            {
                sb.AppendFormat("\r\n\t\tPublic Class {0}\r\n", collectionName);
                sb.AppendFormat("\t\t\tImplements IEnumerable(Of {0}), IListSource\r\n\r\n", objectName);
                
				sb.Append("\t\t\tDim _table As DataTable\r\n\r\n");
                // Unlike the C# collection, the Visual Basic one caches the wrapper on first read,
                // so later reads of Rows return the same wrapper instance.
                sb.AppendFormat("\t\t\tDim _rows As {0}\r\n\r\n", wrapperCollectionName);

                sb.Append("\t\t\tPublic ReadOnly Property Table() As DataTable\r\n");
                sb.Append("\t\t\t\tGet\r\n");
                sb.Append("\t\t\t\t\tReturn _table\r\n");
                sb.Append("\t\t\t\tEnd Get\r\n");
                sb.Append("\t\t\tEnd Property\r\n\r\n");

                sb.Append("\t\t\tPublic ReadOnly Property RowCount As Integer\r\n");
                sb.Append("\t\t\t\tGet\r\n");
                sb.Append("\t\t\t\t\tReturn _table.Rows.Count\r\n");
                sb.Append("\t\t\t\tEnd Get\r\n");
                sb.Append("\t\t\tEnd Property\r\n\r\n");

                sb.AppendFormat("\t\t\tPublic ReadOnly Property Rows As {0}\r\n", wrapperCollectionName);
                sb.Append("\t\t\t\tGet\r\n");
                sb.Append("\t\t\t\t\tIf _rows Is Nothing Then\r\n");
                sb.AppendFormat("\t\t\t\t\t\t_rows = New {0}(_table.Rows)\r\n", wrapperCollectionName);
                sb.Append("\t\t\t\t\tEnd If\r\n");
                sb.Append("\t\t\t\t\tReturn _rows\r\n");
                sb.Append("\t\t\t\tEnd Get\r\n");
                sb.Append("\t\t\tEnd Property\r\n\r\n");

                // A Default property gives the generated class index syntax such as items(0),
                // matching the C# indexer.
                sb.AppendFormat("\t\t\tDefault Public ReadOnly Property Item(ByVal index As Integer) As {0}\r\n", objectName);
                sb.Append("\t\t\t\tGet\r\n");
                sb.AppendFormat("\t\t\t\t\tReturn New {0}(_table.Rows(index))\r\n", objectName);
                sb.Append("\t\t\t\tEnd Get\r\n");
                sb.Append("\t\t\tEnd Property\r\n\r\n");

                sb.Append("\t\t\tPublic Sub New (ByVal table As DataTable)\r\n");
                sb.Append("\t\t\t\t_table = table\r\n");
                sb.Append("\t\t\tEnd Sub\r\n\r\n");

                // Returns the cached wrapper's enumerator, a new wrapper over the same rows, so
                // each enumeration starts before the first row.
                sb.AppendFormat("\t\t\tFunction GetEnumerator() As IEnumerator(Of {0}) Implements IEnumerable(Of {0}).GetEnumerator\r\n", objectName);
                sb.Append("\t\t\t\tReturn Rows.GetEnumerator()\r\n");
                sb.Append("\t\t\tEnd Function\r\n\r\n");

                // Visual Basic cannot have two GetEnumerator members differing only in return
                // type, so the non-generic one gets its own name and is bound through Implements.
                sb.Append("\t\t\tFunction GetEnumerator2() As IEnumerator Implements IEnumerable.GetEnumerator\r\n");
                sb.Append("\t\t\t\tThrow New NotSupportedException()\r\n");
                sb.Append("\t\t\tEnd Function\r\n");

                sb.AppendLine();
                // Region markers are written at column zero, unlike the indented C# ones.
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
                
                sb.AppendFormat("\r\n\t\tPublic Class {0}\r\n", objectName);
                sb.Append("\t\t\tDim _row As DataRow\r\n\r\n");
                
                // Same position counting as in ToCSharp: unselected fields still advance the
                // column index.
                int position = -1;
                
                foreach (QueryFieldDefinition field in Fields)
                {
                    position++;
                    
                    if (Convert.ToBoolean(field.Selected))
                    {
                        sb.AppendFormat("\r\n\t\t\tPublic Property {0}() As {1}\r\n", string.IsNullOrEmpty(field.Property) ? field.Name : field.Property, Utility.Helper.GetTypeNameVisualBasic(field.RFCType));
                        sb.Append("\t\t\t\tGet\r\n");
                        // DirectCast performs no conversion, so the cell's runtime type must
                        // already be the mapped Visual Basic type.
                        sb.AppendFormat("\t\t\t\t\tReturn DirectCast(_row({0}), {1})\r\n", position, Utility.Helper.GetTypeNameVisualBasic(field.RFCType));
                        sb.Append("\t\t\t\tEnd Get\r\n");
                        sb.Append("\t\t\t\tSet\r\n");
                        sb.AppendFormat("\t\t\t\t\t_row({0}) = value\r\n", position);
                        sb.Append("\t\t\t\tEnd Set\r\n");
                        sb.Append("\t\t\tEnd Property\r\n");
                    }
                }

                sb.Append("\r\n\t\t\tPublic Sub New(ByVal row As DataRow)\r\n");
                sb.Append("\t\t\t\t_row = row\r\n");
                sb.Append("\t\t\tEnd Sub\r\n\r\n");

                sb.Append("\t\tEnd Class\r\n");

                sb.AppendFormat("\r\n\t\tPublic Class {0}\r\n", wrapperCollectionName);
                sb.AppendFormat("\t\t\tImplements IEnumerator(Of {0}), IEnumerable(Of {0}), IListSource\r\n\r\n", objectName);

                sb.Append("\t\t\tDim _rows As DataRowCollection\r\n");
                sb.Append("\t\t\tDim _position As Integer\r\n\r\n");

                sb.AppendFormat("\t\t\tPublic ReadOnly Property Current() As {0} Implements IEnumerator(Of {0}).Current\r\n", objectName);
                sb.Append("\t\t\t\tGet\r\n");
                // Me(_position) goes through the default Item property and wraps the current row.
                sb.Append("\t\t\t\t\tReturn Me(_position)\r\n");
                sb.Append("\t\t\t\tEnd Get\r\n");
                sb.Append("\t\t\tEnd Property\r\n\r\n");

                // A separate name is needed because the generic and non-generic Current differ
                // only in return type.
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

                // Position starts at -1, as in the C# wrapper, so MoveNext must run before Current
                // is read.
                sb.Append("\t\t\tPublic Sub New (ByVal rows As DataRowCollection)\r\n");
                sb.Append("\t\t\t\t_rows = rows\r\n");
                sb.Append("\t\t\t\t_position = -1\r\n");
                sb.Append("\t\t\tEnd Sub\r\n\r\n");

                sb.AppendFormat("\t\t\tPublic Function GetEnumerator() As IEnumerator(Of {0}) Implements IEnumerable(Of {0}).GetEnumerator\r\n", objectName);
                sb.AppendFormat("\t\t\t\tReturn New {0}(_rows)\r\n", wrapperCollectionName);
                sb.Append("\t\t\tEnd Function\r\n\r\n");

                sb.Append("\t\t\tPublic Function GetEnumerator1() As IEnumerator Implements IEnumerable.GetEnumerator\r\n");
                sb.AppendFormat("\t\t\t\tReturn New {0}(_rows)\r\n", wrapperCollectionName);
                sb.Append("\t\t\tEnd Function\r\n\r\n");

                sb.Append("\t\t\tPublic Function MoveNext() As Boolean Implements IEnumerator.MoveNext\r\n");
                // Increment then compare, e.g. with zero rows the first call returns False.
                sb.Append("\t\t\t\t_position += 1\r\n");
                sb.Append("\t\t\t\tReturn _position < _rows.Count\r\n");
                sb.Append("\t\t\tEnd Function\r\n\r\n");

                sb.Append("\t\t\tPublic Sub Reset() Implements IEnumerator.Reset\r\n");
                sb.Append("\t\t\t\t_position = -1\r\n");
                sb.Append("\t\t\tEnd Sub\r\n\r\n");

                sb.Append("\t\t\tPublic Sub Dispose() Implements IDisposable.Dispose\r\n");
                sb.Append("\t\t\tEnd Sub\r\n\r\n");

                sb.AppendFormat("\t\t\tPublic Function Add() As {0}\r\n", objectName);
                // The no-argument Add appends a default row to the underlying table and wraps it.
                sb.AppendFormat("\t\t\t\tReturn New {0}(_rows.Add())\r\n", objectName);
                sb.Append("\t\t\tEnd Function\r\n\r\n");
                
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
                // Uses a fresh enumerator, leaving this instance's own position unchanged.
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
            }

            return sb.ToString();
        }
        
        /// <summary>
        /// Attribute names here must match those read in Create. All values are written as they
        /// are; the writer escapes them.
        /// </summary>
        public void ToXml(XmlWriter writer)
        {
            // Writes one query element with its attributes, then a fields element and a
            // selectOptions element whose children the field and option classes write themselves.
            writer.WriteStartElement("query");
            writer.WriteAttributeString("id", Id);
            writer.WriteAttributeString("workspace", Workspace);
            writer.WriteAttributeString("userGroup", UserGroup);
            writer.WriteAttributeString("name", Name);
            writer.WriteAttributeString("variant", Variant);
            writer.WriteAttributeString("methodName", MethodName);
            writer.WriteAttributeString("objectName", ObjectName);
            writer.WriteAttributeString("collectionName", CollectionName);
            writer.WriteAttributeString("accessModifier", AccessModifier);
            writer.WriteAttributeString("description", Description);

            writer.WriteStartElement("fields");
            // Fields are written in list order, which Create reads back in the same order, keeping
            // the generated column indexes stable.
            foreach (QueryFieldDefinition field in Fields)
            {
                field.ToXml(writer);
            }
            writer.WriteEndElement();
            writer.WriteStartElement("selectOptions");
            foreach (SelectOptionDefinition option in SelectOptions)
            {
                option.ToXml(writer);
            }
            writer.WriteEndElement();

            writer.WriteEndElement();
        }
        
        /// <summary>
        /// Formats the element with indentation into a string; no XML declaration is written
        /// because WriteStartDocument is never called.
        /// </summary>
        public string ToXml()
        {
            using (System.IO.StringWriter output = new System.IO.StringWriter())
            {
                XmlTextWriter writer = new XmlTextWriter(output);
                writer.Formatting = Formatting.Indented;

                ToXml(writer);

                return output.ToString();
            }
        }

        public static QueryDefinition Create(string xml)
        {
            XmlDocument doc = new XmlDocument();
            // Malformed XML makes LoadXml throw before any definition is built.
            doc.LoadXml(xml);

            // Only the root element is read, so the string must have a query element at its top.
            return Create(doc.DocumentElement);
        }
        
        public static QueryDefinition Create(XmlNode node)
        {
            // For id, a fresh GUID in "N" form (32 hex digits, no hyphens) is built on every call
            // and handed to the helper as the fallback value.
            QueryDefinition query = new QueryDefinition(Utility.Helper.GetXmlAttributeValue(node, "id", Guid.NewGuid().ToString("N")), 
                        Utility.Helper.GetXmlAttributeValue(node, "workspace"), 
                        Utility.Helper.GetXmlAttributeValue(node, "userGroup"), 
                        Utility.Helper.GetXmlAttributeValue(node, "name"), 
                        Utility.Helper.GetXmlAttributeValue(node, "variant"), 
                        Utility.Helper.GetXmlAttributeValue(node, "methodName"), 
                        Utility.Helper.GetXmlAttributeValue(node, "objectName"),
                        Utility.Helper.GetXmlAttributeValue(node, "collectionName"),
                        Utility.Helper.GetXmlAttributeValue(node, "accessModifier", "public"),
                        Utility.Helper.GetXmlAttributeValue(node, "description", string.Empty));

            // SelectNodes returns matches in document order, so Fields keeps the order ToXml
            // wrote, which fixes each field's column index.
            foreach (XmlNode field in node.SelectNodes("fields/field"))
            {
                query.Fields.Add(QueryFieldDefinition.Create(field));
            }

            // Paths are relative to the query element, matching the nesting that ToXml writes.
            foreach (XmlNode option in node.SelectNodes("selectOptions/selectOption"))
            {
                query.SelectOptions.Add(SelectOptionDefinition.Create(option));
            }

            return query;
        }

    }
}
