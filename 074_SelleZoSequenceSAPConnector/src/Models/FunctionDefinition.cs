/*
 * Models one SAP remote function (RFC) as a name plus four parameter lists: imports, exports,
 * changings and tables. It turns that model into C# or Visual Basic wrapper source text, or into
 * XML and back. ToCSharp and ToVisualBasic build a method whose body sets exports, changings and
 * tables before Execute and reads imports after it. Both then append wrapper classes for each
 * structure or table parameter through the private Write helpers. The same generatedObjectMap is
 * handed to every Helper.GetReuseClass and Helper.CanGenerateClass call, so the names and classes
 * written can depend on earlier calls that share the map. GetUsedObjectNames reports the type
 * names the generators derive, and ToXml and Create read and write the same element layout.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Xml;

using SelleZo.Sequence.SAPConnector.Utility;

namespace SelleZo.Sequence.SAPConnector.Models
{
	/// <summary>
	/// 
	/// Represents a Function definition in SAP.
	/// 
	/// </summary>
	internal class FunctionDefinition : DefinitionBase
	{
		#region Properties

		/// <summary>
		/// 
		/// Gets or sets the name or SAP RFC.
		/// 
		/// </summary>
		public override string Name { get; set; }

		/// <summary>
		/// 
		/// Gets or sets the method name.
		/// 
		/// </summary>
		public string MethodName;

		/// <summary>
		/// 
		/// Gets or sets the access modifier: PUBLIC, PROTECTED.
		/// 
		/// </summary>
		public string AccessModifier;

		/// <summary>
		/// 
		/// Gets or sets the description of the RFC.
		/// 
		/// </summary>
		public override string Description { get; set; }

		/// <summary>
		/// 
		/// Gets the type of the definition.
		/// 
		/// </summary>
		/// <value>
		/// The type of the definition.
		/// </value>
		public override DefinitionType Type
		{
			// Computed rather than stored: every instance reports DefinitionType.Function,
			// whatever its parameter lists hold.
			get
			{
				return DefinitionType.Function;
			}
		}

		#endregion

		#region Variables and Collections
		
		/// <summary>
		/// 
		/// Gets or sets the imports collection.
		/// 
		/// </summary>
		public List<ImportDefinition> Imports = new List<ImportDefinition>();

		/// <summary>
		/// 
		/// Gets or sets the exports collection.
		/// 
		/// </summary>
		public List<ExportDefinition> Exports = new List<ExportDefinition>();

		/// <summary>
		/// 
		/// Gets or sets the changings collection.
		/// 
		/// </summary>
		public List<ChangingDefinition> Changings = new List<ChangingDefinition>();

		/// <summary>
		/// 
		/// Gets or sets the tables collection.
		/// 
		/// </summary>
		public List<FTableDefinition> Tables = new List<FTableDefinition>();

		#endregion

		#region Constructors

		/// <summary>
		/// 
		/// Initializes an instance of the <see cref="FunctionDefinition"/> class.
		/// 
		/// </summary>
		public FunctionDefinition()
			: base()
		{
		}

		/// <summary>
		/// 
		/// Initializes an instance of the <see cref="FunctionDefinition"/> class.
		/// 
		/// </summary>
		/// <param name="id">The unique identifier associated with this definition.</param>
		/// <param name="name">The name of the SAP RFC.</param>
		/// <param name="methodName">The name of the generated method.</param>
		/// <param name="accessModifier">The access modifier of the generated method.</param>
		/// <param name="description">The description of the RFC.</param>
		public FunctionDefinition(string id, string name, string methodName, string accessModifier, string description)
			: base(id)
		{
			// Values are stored exactly as given, with no checks. An empty MethodName is allowed,
			// because the generators and GetUsedObjectNames fall back to Name when it is empty.
			Name = name;
			MethodName = methodName;
			AccessModifier = accessModifier;
			Description = description;
		}

		#endregion

		#region Helper methods

		/// <summary>
		/// 
		/// Gets a list of all the ABAP structures and tables that are used in the function definition.
		/// 
		/// </summary>
		/// <returns>
		/// A list of names that correspond to the ABAP structures and tables that are used in the function definition.
		/// </returns>
		public List<string> GetUsedABAPStructureNames()
		{
			// Collects the parameters' own Name values, not their StructureName, in first-seen
			// order: imports, then exports, then changings, then tables. The Contains checks drop
			// a repeat, so an import and a table both named ITEMS yield the single entry ITEMS.
			List<string> names = new List<string>();

			foreach (ImportDefinition definition in this.Imports)
			{
				// Only STRUCTURE and ITAB imports count and scalar imports are skipped. The
				// Returned and Passed flags are not read, so such an import is listed even when no
				// code is generated for it.
				if (definition.DataType == "STRUCTURE" || definition.DataType == "ITAB")
				{
					if(!names.Contains(definition.Name))
						names.Add(definition.Name);
				}
			}

			// Exports follow the same STRUCTURE or ITAB rule as imports, again without looking at
			// the Passed flag.
			foreach (ExportDefinition definition in this.Exports)
			{
				if (definition.DataType == "STRUCTURE" || definition.DataType == "ITAB")
				{
					if (!names.Contains(definition.Name))
						names.Add(definition.Name);
				}
			}

			foreach (ChangingDefinition definition in this.Changings)
			{
				// Changings are tested for STRUCTURE alone, matching the generators, which give a
				// changing either a structure wrapper or a scalar type and never a table wrapper.
				if (definition.DataType == "STRUCTURE")
				{
					if (!names.Contains(definition.Name))
						names.Add(definition.Name);
				}
			}

			// Every table parameter is listed with no data type or flag test, since each table
			// parameter stands for an ABAP table.
			foreach (FTableDefinition definition in this.Tables)
			{
				if (!names.Contains(definition.Name))
					names.Add(definition.Name);
			}

			// With no structured parameters at all the list comes back empty, not null.
			return names;
		}

		/// <summary>
		/// 
		/// Gets a list of all the CSharp/VB objects that are included in the function definition.
		/// 
		/// </summary>
		/// <returns>
		/// A list of names that correspond to the CSharp/VB objects that are generated in the function definition.
		/// </returns>
		public List<string> GetUsedObjectNames()
		{
			string name = string.Empty;
			List<string> names = new List<string>();

			// The first entry is the generated method name: MethodName when set, otherwise Name,
			// the same choice ToCSharp and ToVisualBasic make for the signature. Since the list
			// starts empty this entry is always added.
			name = string.IsNullOrEmpty(this.MethodName) ? this.Name : this.MethodName;
			if (!names.Contains(name))
				names.Add(name);

			foreach (ImportDefinition definition in this.Imports)
			{
				// An import counts when it is Returned or Passed, because the generators write a
				// class for both an out parameter and a return value. An import with neither flag
				// produces no class and is left out.
				if (Convert.ToBoolean(definition.Returned) || Convert.ToBoolean(definition.Passed))
				{
					if (definition.DataType == "STRUCTURE")
					{
						// StructureName wins when set; otherwise the parameter name gets the
						// suffix Structure, so HEADER gives HEADERStructure. These names are taken
						// before any Helper.GetReuseClass substitution, so they can differ from
						// the names the generators finally write.
						name = string.IsNullOrEmpty(definition.StructureName) ? definition.Name + "Structure" : definition.StructureName;
						if (!names.Contains(name))
							names.Add(name);
					}
					else if (definition.DataType == "ITAB")
					{
						// An ITAB yields three names, matching the three classes the table writers
						// emit: the table, its row structure and the row collection. For ITEMS
						// with no StructureName that is ITEMSStructureTable, ITEMSStructure and
						// ITEMSStructureCollection; with StructureName ROW it is ROWTable, ROW and
						// ROWCollection.
						name = (string.IsNullOrEmpty(definition.StructureName) ? definition.Name + "Structure" : definition.StructureName) + "Table";
						string structure = string.IsNullOrEmpty(definition.StructureName) ? definition.Name + "Structure" : definition.StructureName;
						string collection = structure + "Collection";
						if (!names.Contains(name))
							names.Add(name);
						if (!names.Contains(structure))
							names.Add(structure);
						if (!names.Contains(collection))
							names.Add(collection);
					}
				}
			}

			foreach (ExportDefinition definition in this.Exports)
			{
				// For exports only Passed is read, matching the generators, which take a return
				// value only from imports and tables.
				if (Convert.ToBoolean(definition.Passed))
				{
					if (definition.DataType == "STRUCTURE")
					{
						name = string.IsNullOrEmpty(definition.StructureName) ? definition.Name + "Structure" : definition.StructureName;
						if (!names.Contains(name))
							names.Add(name);
					}
					else if (definition.DataType == "ITAB")
					{
						name = (string.IsNullOrEmpty(definition.StructureName) ? definition.Name + "Structure" : definition.StructureName) + "Table";
						string structure = string.IsNullOrEmpty(definition.StructureName) ? definition.Name + "Structure" : definition.StructureName;
						string collection = structure + "Collection";
						if (!names.Contains(name))
							names.Add(name);
						if (!names.Contains(structure))
							names.Add(structure);
						if (!names.Contains(collection))
							names.Add(collection);
					}
				}
			}

			foreach (ChangingDefinition definition in this.Changings)
			{
				// A changing adds a name only when it is both Passed and a STRUCTURE; scalar
				// changings use built-in types and need no class.
				if (Convert.ToBoolean(definition.Passed) && definition.DataType == "STRUCTURE")
				{
					name = string.IsNullOrEmpty(definition.StructureName) ? definition.Name + "Structure" : definition.StructureName;
					if (!names.Contains(name))
						names.Add(name);
				}
			}

			foreach (FTableDefinition definition in this.Tables)
			{
				if (Convert.ToBoolean(definition.Returned) || Convert.ToBoolean(definition.Passed))
				{
					// Table parameters take the table name from TableName, not from StructureName,
					// so the table and structure names derive independently. A table LINES with
					// neither set gives LINESTable, LINESStructure and LINESStructureCollection.
					string table = string.IsNullOrEmpty(definition.TableName) ? definition.Name + "Table" : definition.TableName;
					string structure = string.IsNullOrEmpty(definition.StructureName) ? definition.Name + "Structure" : definition.StructureName;
					string collection = structure + "Collection";
					if (!names.Contains(table))
						names.Add(table);
					if (!names.Contains(structure))
						names.Add(structure);
					if (!names.Contains(collection))
						names.Add(collection);
				}
			}

			// Duplicates across parameters collapse into their first position, so two ITAB
			// parameters sharing StructureName ROW list ROWTable, ROW and ROWCollection once.
			return names;
		}

		#endregion

		#region To C# and VB 

		/// <summary>
		/// 
		/// Returns the C# code definition of this function definition.
		/// 
		/// </summary>
		/// <param name="reuseClasses">true if the function should reuse existing classes otherwise false.</param>
		/// <param name="definitions">The definitions the function belongs to.</param>
		/// <param name="generatedObjectMap">The map of the classes that were already generated.</param>
		/// <returns>The string that contains the C# code definition.</returns>
		public string ToCSharp(bool reuseClasses, Definitions definitions, Dictionary<string, string> generatedObjectMap)
		{
			// returnType doubles as a marker: it stays the string void unless a Returned import or
			// table is found, and later steps compare against that string to decide whether to
			// write a return statement. returnTag records whether the value came from an import or
			// a table, and returnObject keeps that parameter so its DataType and StructureFields
			// are available when the classes are written.
			string returnType = "void";
			string returnTag = string.Empty;
			string returnVariable = string.Empty;

			object returnObject = null;

			// Because of the break, only the first import marked Returned becomes the return
			// value; any later Returned import is ignored.
			foreach (ImportDefinition parameter in this.Imports)
			{
				if (Convert.ToBoolean(parameter.Returned))
				{
					if (parameter.DataType == "STRUCTURE")
					{
						returnType = string.IsNullOrEmpty(parameter.StructureName) ? parameter.Name + "Structure" : parameter.StructureName;
						// The derived structure name goes through Helper.GetReuseClass with
						// reuseClasses and generatedObjectMap, and that result is the type written
						// into the signature and the return statement.
						returnType = Helper.GetReuseClass(returnType, reuseClasses, parameter.Name, generatedObjectMap);
					}
					else if (parameter.DataType == "ITAB")
					{
						returnType = (string.IsNullOrEmpty(parameter.StructureName) ? parameter.Name + "Structure" : parameter.StructureName) + "Table";
						returnType = Helper.GetReuseClass(returnType, reuseClasses, parameter.Name, generatedObjectMap);
					}
					else
					{
						// A scalar import is typed by mapping its ABAP DataType through
						// Helper.GetTypeNameCSharp.
						returnType = Helper.GetTypeNameCSharp(parameter.DataType);
					}

					returnTag = "IMPORT";
					// For an import, returnVariable holds the RFC parameter name. The return
					// statement uses it as the key into function.Imports, not as a local variable.
					returnVariable = parameter.Name;
					returnObject = parameter;
					break;
				}
			}

			// This loop runs after the import loop and overwrites all four return values. When
			// both an import and a table are marked Returned, the table becomes the return value.
			foreach (FTableDefinition parameter in this.Tables)
			{
				if (Convert.ToBoolean(parameter.Returned))
				{
					returnType = string.IsNullOrEmpty(parameter.TableName) ? parameter.Name + "Table" : parameter.TableName;
					returnType = Helper.GetReuseClass(returnType, reuseClasses, parameter.Name, generatedObjectMap);
					returnTag = "TABLE";
					// For a table, returnVariable is the local that carries the table: Variable if
					// set, otherwise the lowercased type name, so ORDERSTable becomes orderstable.
					// It is built from the type name after Helper.GetReuseClass, the same value
					// the binding loop below uses to declare that local, so the final return names
					// the declared variable.
					returnVariable = string.IsNullOrEmpty(parameter.Variable) ? returnType.ToLower() : parameter.Variable;
					returnObject = parameter;
					break;
				}
			}

			// The signature and statements are gathered into four lists and written later in a
			// fixed order. parameters lists passed imports, passed exports, passed changings, then
			// passed tables. exportAssignments and changingResults are written before Execute, and
			// importAssignments after it.
			List<string> parameters = new List<string>();
			List<string> importAssignments = new List<string>();
			List<string> exportAssignments = new List<string>();
			List<string> changingResults = new List<string>();

			foreach (ImportDefinition parameter in this.Imports)
			{
				// Imports are the values the RFC hands back, so a passed import becomes an out
				// parameter that is assigned from function.Imports after Execute. Its type follows
				// the same rules as the return type.
				if (Convert.ToBoolean(parameter.Passed))
				{
					string type;
					if (parameter.DataType == "STRUCTURE")
					{
						type = string.IsNullOrEmpty(parameter.StructureName) ? parameter.Name + "Structure" : parameter.StructureName;
						type = Helper.GetReuseClass(type, reuseClasses, parameter.Name, generatedObjectMap);
					}
					else if (parameter.DataType == "ITAB")
					{
						type = (string.IsNullOrEmpty(parameter.StructureName) ? parameter.Name + "Structure" : parameter.StructureName) + "Table";
						type = Helper.GetReuseClass(type, reuseClasses, parameter.Name, generatedObjectMap);
					}
					else
					{
						type = Helper.GetTypeNameCSharp(parameter.DataType);
					}

					// out variable type
					parameters.Add(string.Format("out {0} {1}", type, string.IsNullOrEmpty(parameter.Variable) ? parameter.Name : parameter.Variable));

					// The read-back depends on the kind. A structure or table is wrapped in a new
					// instance of the generated class through its RFCStructure or RFCTable
					// constructor, and a scalar is cast to its mapped type. For import HEADER with
					// no Variable, the structure case reads HEADER = new
					// HEADERStructure((RFCStructure)function.Imports["HEADER"].ParamValue) when
					// the reuse step keeps the name.
					if (parameter.DataType == "STRUCTURE")
					{
						importAssignments.Add(string.Format("{0} = new {1}((RFCStructure)function.Imports[\"{2}\"].ParamValue);",
							string.IsNullOrEmpty(parameter.Variable) ? parameter.Name : parameter.Variable, // variable
							type, // type
							parameter.Name)); // parameter name
					}
					else if (parameter.DataType == "ITAB")
					{
						importAssignments.Add(string.Format("{0} = new {1}((RFCTable)function.Imports[\"{2}\"].ToTable());",
							string.IsNullOrEmpty(parameter.Variable) ? parameter.Name : parameter.Variable, // variable
							type, // type
							parameter.Name)); // parameter name
					}
					else
					{
						importAssignments.Add(string.Format("{0} = ({1})function.Imports[\"{2}\"].ParamValue;",
							string.IsNullOrEmpty(parameter.Variable) ? parameter.Name : parameter.Variable, // variable
							type, // type
							parameter.Name)); // parameter name
					};
				}
			}

			foreach (ExportDefinition parameter in this.Exports)
			{
				// Exports carry values to the RFC, so a passed export becomes a plain input
				// parameter whose value is copied into function.Exports before Execute.
				if (Convert.ToBoolean(parameter.Passed))
				{
					string type;
					if (parameter.DataType == "STRUCTURE")
					{
						type = string.IsNullOrEmpty(parameter.StructureName) ? parameter.Name + "Structure" : parameter.StructureName;
						type = Helper.GetReuseClass(type, reuseClasses, parameter.Name, generatedObjectMap);
					}
					else if (parameter.DataType == "ITAB")
					{
						type = (string.IsNullOrEmpty(parameter.StructureName) ? parameter.Name + "Structure" : parameter.StructureName) + "Table";
						type = Helper.GetReuseClass(type, reuseClasses, parameter.Name, generatedObjectMap);
					}
					else
					{
						type = Helper.GetTypeNameCSharp(parameter.DataType);
					}

					// in variable type
					parameters.Add(string.Format("{0} {1}", type, string.IsNullOrEmpty(parameter.Variable) ? parameter.Name : parameter.Variable));

					// A structure export hands over the wrapped RFCStructure through the Structure
					// property that WriteStructureCSharp emits. An ITAB export first sets the
					// wrapped RFCTable's name to the parameter name and then hands it over, so it
					// queues two statements.
					if (parameter.DataType == "STRUCTURE")
					{
						exportAssignments.Add(string.Format(@"function.Exports[""{0}""].ParamValue = {1}.Structure",
							parameter.Name, // parameter name
							string.IsNullOrEmpty(parameter.Variable) ? parameter.Name : parameter.Variable)); // variable
					}
					else if (parameter.DataType == "ITAB")
					{
						exportAssignments.Add(string.Format(@"{0}.Table.Name = ""{1}""", string.IsNullOrEmpty(parameter.Variable) ? parameter.Name : parameter.Variable, parameter.Name));
						exportAssignments.Add(string.Format(@"function.Exports[""{0}""].ParamValue = {1}.Table",
							parameter.Name, // parameter name
							string.IsNullOrEmpty(parameter.Variable) ? parameter.Name : parameter.Variable)); // variable
					}
					else
					{
						exportAssignments.Add(string.Format(@"function.Exports[""{0}""].ParamValue = {1}",
							parameter.Name, // parameter name
							string.IsNullOrEmpty(parameter.Variable) ? parameter.Name : parameter.Variable)); // variable
					}
				}
				else if (!string.IsNullOrEmpty(parameter.Value))
				{
					// An export that is not passed but has a Value is sent as a fixed string
					// literal on every call; Value X for FLAG gives
					// function.Exports["FLAG"].ParamValue = "X". An export with neither flag nor
					// Value is left out of the generated code.
					exportAssignments.Add(string.Format("function.Exports[\"{0}\"].ParamValue = \"{1}\"", parameter.Name, parameter.Value));
				}
			}

			foreach (ChangingDefinition parameter in this.Changings)
			{
				// Changing parameters go both ways, so a passed one becomes a ref parameter. Only
				// STRUCTURE gets a wrapper type; every other DataType, ITAB included, is mapped as
				// a scalar.
				if (Convert.ToBoolean(parameter.Passed))
				{
					string type;

					if (parameter.DataType == "STRUCTURE")
					{
						type = string.IsNullOrEmpty(parameter.StructureName) ? parameter.Name + "Structure" : parameter.StructureName;
						type = Helper.GetReuseClass(type, reuseClasses, parameter.Name, generatedObjectMap);
					}
					else
					{
						type = Helper.GetTypeNameCSharp(parameter.DataType);
					};

					// ref variable type
					parameters.Add(string.Format("ref {0} {1}", type, string.IsNullOrEmpty(parameter.Variable) ? parameter.Name : parameter.Variable));

					// The value is sent to function.Changings before Execute. Scalar changings are
					// copied back after Execute by a later loop, while structure changings get no
					// read-back statement.
					if (parameter.DataType == "STRUCTURE")
					{
						changingResults.Add(string.Format(@"function.Changings[""{0}""].ParamValue = {1}.Structure",
							parameter.Name, // parameter name
							string.IsNullOrEmpty(parameter.Variable) ? parameter.Name : parameter.Variable)); // variable
					}
					else
					{
						changingResults.Add(string.Format(@"function.Changings[""{0}""].ParamValue = {1}",
							parameter.Name, // parameter name
							string.IsNullOrEmpty(parameter.Variable) ? parameter.Name : parameter.Variable)); // variable
					}
				}
			}

			foreach (FTableDefinition parameter in this.Tables)
			{
				// Passed tables become plain parameters with no out or ref. The variable rule,
				// Variable or the lowercased type name, is the same one the binding loop below
				// uses, and it must be, because that loop refers to this parameter by the same
				// identifier.
				if (Convert.ToBoolean(parameter.Passed))
				{
					string tableName = string.IsNullOrEmpty(parameter.TableName) ? parameter.Name + "Table" : parameter.TableName;
					tableName = Helper.GetReuseClass(tableName, reuseClasses, parameter.Name, generatedObjectMap);
					string variable = string.IsNullOrEmpty(parameter.Variable) ? tableName.ToLower() : parameter.Variable;
					parameters.Add(string.Format("{0} {1}", tableName, variable));
				}
			}

			// The method text is built in this order: XML comment, attribute and signature,
			// connection check and function creation, exports, changings, table bindings, Execute,
			// import read-back, changing read-back, return and closing brace. The wrapper classes
			// follow, so the returned string holds the method and then its classes.
			var sbc = new StringBuilder();
			sbc.AppendLine();

			// The description becomes an XML documentation comment indented by two tabs, matching
			// the method's indentation.
			Helper.WriteXmlCommentForCSharp(sbc, this.Description, "\t\t");

			sbc.Append("\t\t[SAPOperation(\"Function\")]\r\n");
			// AccessModifier is lowercased and written as it stands, so it must already be a C#
			// modifier word; the method name falls back to Name. The body opens the connection
			// only when Connection.Ping() returns false and then creates the RFC by Name. Name
			// must therefore be the remote function name, while MethodName is only the C#
			// identifier; the text also relies on a Connection member in the enclosing generated
			// class.
			sbc.AppendFormat("\t\t{0} {1} {2}({3})\r\n",
				this.AccessModifier.ToLower(),
				returnType,
				string.IsNullOrEmpty(this.MethodName) ? this.Name : this.MethodName,
				string.Join(", ", parameters.ToArray())).Append("\t\t{\r\n")
				.Append("\t\t\tif(!Connection.Ping()) Connection.Open();\r\n\r\n")
				.AppendFormat("\t\t\tRFCFunction function = Connection.CreateFunction(\"{0}\");\r\n\r\n", this.Name);

			// The entries carry no trailing semicolon, so the join puts a semicolon and new line
			// between them and the format adds the last one. Two entries A and B become A; newline
			// B; followed by a blank line; with no entries nothing is written.
			if (exportAssignments.Count > 0)
			{
				sbc.AppendFormat("\t\t\t{0};\r\n\r\n", string.Join(";\r\n\t\t\t", exportAssignments.ToArray()));
			}

			if (changingResults.Count > 0)
			{
				sbc.AppendFormat("\t\t\t{0};\r\n\r\n", string.Join(";\r\n\t\t\t", changingResults.ToArray()));
			}

			foreach (FTableDefinition definition in this.Tables)
			{
				// Every returned or passed table is bound to the function before Execute. A table
				// that is only Returned has no parameter, so a new local of its class is declared
				// first; a passed table reuses its parameter. In both cases Table.Name is set to
				// the RFC parameter name before the RFCTable is stored in function.Tables under
				// that name.
				if (Convert.ToBoolean(definition.Returned) || Convert.ToBoolean(definition.Passed))
				{
					string tableName = string.IsNullOrEmpty(definition.TableName) ? definition.Name + "Table" : definition.TableName;
					tableName = Helper.GetReuseClass(tableName, reuseClasses, definition.Name, generatedObjectMap);
					string variable = string.IsNullOrEmpty(definition.Variable) ? tableName.ToLower() : definition.Variable;
					if (!Convert.ToBoolean(definition.Passed))
					{
						sbc.AppendFormat("\t\t\t{0} {1} = new {0}();\r\n",
							tableName, variable);
					}
					sbc.AppendFormat("\t\t\t{0}.Table.Name = \"{1}\";\r\n",
						variable, definition.Name);
					sbc.AppendFormat("\t\t\tfunction.Tables[\"{0}\"] = {1}.Table;\r\n\r\n",
						definition.Name,
						variable);
				}
			}

			// Execute divides inputs from outputs: everything above sets values the RFC reads, and
			// everything below reads what it returned.
			sbc.Append("\t\t\tfunction.Execute();\r\n");

			if (importAssignments.Count > 0)
			{
				sbc.AppendFormat("\r\n\t\t\t{0};\r\n", string.Join(";\r\n\t\t\t", importAssignments.ToArray()));
			}

			foreach (ChangingDefinition definition in this.Changings)
			{
				// Only non-structure changings are copied back, cast from function.Changings to
				// the mapped type, so the ref parameter carries the new value out to the caller.
				if (Convert.ToBoolean(definition.Passed) && definition.DataType != "STRUCTURE")
				{
					sbc.AppendFormat("\r\n\t\t\t{0} = ({1})function.Changings[\"{2}\"].ParamValue;\r\n",
						string.IsNullOrEmpty(definition.Variable) ? definition.Name : definition.Variable,
						Helper.GetTypeNameCSharp(definition.DataType),
						definition.Name);
				}
			}

			// For an import, the return reads function.Imports again by parameter name and wraps
			// structures and tables just as importAssignments do. For a table it returns the local
			// bound before Execute. The void check leaves a method without a Returned parameter
			// with no return statement.
			if (returnType != "void")
			{
				if (returnTag == "IMPORT" && ((ImportDefinition)returnObject).DataType == "STRUCTURE")
					sbc.AppendFormat("\r\n\t\t\treturn new {0}((RFCStructure)function.Imports[\"{1}\"].ParamValue);", returnType, returnVariable);
				else if (returnTag == "IMPORT" && ((ImportDefinition)returnObject).DataType == "ITAB")
					sbc.AppendFormat("\r\n\t\t\treturn new {0}((RFCTable)function.Imports[\"{1}\"].ToTable());", returnType, returnVariable);
				else if (returnTag == "IMPORT")
					sbc.AppendFormat("\r\n\t\t\treturn ({0})function.Imports[\"{1}\"].ParamValue;", returnType, returnVariable);
				else if (returnTag == "TABLE")
					sbc.AppendFormat("\r\n\t\t\treturn {0};", returnVariable);
			}

			sbc.Append("\r\n\t\t}\r\n");

			// Wrapper classes are appended after the method, starting with the class of a returned
			// import. A returned table leaves an FTableDefinition in returnObject, so it skips
			// this block and gets its class from the table loop at the end.
			if (returnObject != null && returnObject is ImportDefinition)
			{
				ImportDefinition definition = (ImportDefinition)returnObject;
				if (definition.DataType == "STRUCTURE")
				{
					// Helper.CanGenerateClass decides whether the class text is added. It receives
					// generatedObjectMap, so the decision can take into account classes written by
					// earlier calls that share the map.
					if (Helper.CanGenerateClass(returnType, reuseClasses, returnVariable, generatedObjectMap))
						this.WriteStructureCSharp(sbc, returnType, definition.StructureFields);
				}
				else if (definition.DataType == "ITAB")
				{
					string tableName = returnType;
					// The table name goes through the Helper.GetReuseClass overload with a
					// trailing 0, and the structure name through the one with a trailing 1. The
					// pair is checked as one key, table|structure, because the table writer emits
					// the table, structure and collection classes together. For ITEMS with no
					// StructureName the key is ITEMSStructureTable|ITEMSStructure when both names
					// are kept.
					tableName = Helper.GetReuseClass(tableName, reuseClasses, definition.Name, generatedObjectMap, 0);
					string structureName = string.IsNullOrEmpty(definition.StructureName) ? definition.Name + "Structure" : definition.StructureName;
					structureName = Helper.GetReuseClass(structureName, reuseClasses, definition.Name, generatedObjectMap, 1);
					string structureCollection = structureName + "Collection";
					if (Helper.CanGenerateClass(tableName + "|" + structureName, reuseClasses, definition.Name, generatedObjectMap))
						this.WriteTableCSharp(sbc, tableName, structureName, structureCollection, definition.StructureFields, definition.FixedLength);
				}
			}

			foreach (ImportDefinition definition in this.Imports)
			{
				if (Convert.ToBoolean(definition.Passed))
				{
					if (definition.DataType == "STRUCTURE")
					{
						string objectType = string.IsNullOrEmpty(definition.StructureName) ? definition.Name + "Structure" : definition.StructureName;
						// A passed import whose derived class name equals returnType was already
						// handled by the return block above, so it is not written a second time.
						// The comparison uses the name before Helper.GetReuseClass.
						if (returnType != objectType)
						{
							objectType = Helper.GetReuseClass(objectType, reuseClasses, definition.Name, generatedObjectMap);
							if (Helper.CanGenerateClass(objectType, reuseClasses, definition.Name, generatedObjectMap))
								this.WriteStructureCSharp(sbc, objectType, definition.StructureFields);
						}
					}
					else if (definition.DataType == "ITAB")
					{
						string tableName = (string.IsNullOrEmpty(definition.StructureName) ? definition.Name + "Structure" : definition.StructureName) + "Table";
						if (returnType != tableName)
						{
							// Same table|structure pairing as the return block, so a passed ITAB
							// import gets its three classes under one CanGenerateClass check.
							tableName = Helper.GetReuseClass(tableName, reuseClasses, definition.Name, generatedObjectMap, 0);
							string structureName = string.IsNullOrEmpty(definition.StructureName) ? definition.Name + "Structure" : definition.StructureName;
							structureName = Helper.GetReuseClass(structureName, reuseClasses, definition.Name, generatedObjectMap, 1);
							string structureCollection = structureName + "Collection";
							if (Helper.CanGenerateClass(tableName + "|" + structureName, reuseClasses, definition.Name, generatedObjectMap))
								this.WriteTableCSharp(sbc, tableName, structureName, structureCollection, definition.StructureFields, definition.FixedLength);
						}
					}
				}
			}

			foreach (ExportDefinition definition in this.Exports)
			{
				// Passed exports add their classes the same way as imports, with no returnType
				// comparison, because an export can never be the return value here.
				if (Convert.ToBoolean(definition.Passed))
				{
					if (definition.DataType == "STRUCTURE")
					{
						string objectType = string.IsNullOrEmpty(definition.StructureName) ? definition.Name + "Structure" : definition.StructureName;
						if (Helper.CanGenerateClass(objectType, reuseClasses, definition.Name, generatedObjectMap))
								this.WriteStructureCSharp(sbc, objectType, definition.StructureFields);
					}
					else if (definition.DataType == "ITAB")
					{
						string tableName = (string.IsNullOrEmpty(definition.StructureName) ? definition.Name + "Structure" : definition.StructureName) + "Table";
						tableName = Helper.GetReuseClass(tableName, reuseClasses, definition.Name, generatedObjectMap, 0);
						string structureName = string.IsNullOrEmpty(definition.StructureName) ? definition.Name + "Structure" : definition.StructureName;
						structureName = Helper.GetReuseClass(structureName, reuseClasses, definition.Name, generatedObjectMap, 1);
						string structureCollection = structureName + "Collection";
						if (Helper.CanGenerateClass(tableName + "|" + structureName, reuseClasses, definition.Name, generatedObjectMap))
							this.WriteTableCSharp(sbc, tableName, structureName, structureCollection, definition.StructureFields, definition.FixedLength);
					}
				}
			}

			foreach (ChangingDefinition definition in this.Changings)
			{
				// Changing structures are named from StructureName or Name plus Structure without
				// a Helper.GetReuseClass step, unlike the type used in the signature above.
				if (Convert.ToBoolean(definition.Passed) && definition.DataType == "STRUCTURE")
				{
					string objectType = string.IsNullOrEmpty(definition.StructureName) ? definition.Name + "Structure" : definition.StructureName;
					if (Helper.CanGenerateClass(objectType, reuseClasses, definition.Name, generatedObjectMap))
						this.WriteStructureCSharp(sbc, objectType, definition.StructureFields);
				}
			}

			foreach (FTableDefinition definition in this.Tables)
			{
				// Tables are written when Returned or Passed, using the same table|structure key
				// rule; a returned table reaches its class only through this loop.
				if (Convert.ToBoolean(definition.Returned) || Convert.ToBoolean(definition.Passed))
				{
					string tableName = string.IsNullOrEmpty(definition.TableName) ? definition.Name + "Table" : definition.TableName;
					tableName = Helper.GetReuseClass(tableName, reuseClasses, definition.Name, generatedObjectMap, 0);
					string structureName = string.IsNullOrEmpty(definition.StructureName) ? definition.Name + "Structure" : definition.StructureName;
					structureName = Helper.GetReuseClass(structureName, reuseClasses, definition.Name, generatedObjectMap, 1);
					string structureCollection = structureName + "Collection";
					if (Helper.CanGenerateClass(tableName + "|" + structureName, reuseClasses, definition.Name, generatedObjectMap))
						this.WriteTableCSharp(sbc, tableName, structureName, structureCollection, definition.StructureFields, definition.FixedLength);
				}
			}

			// The text starts with a blank line and holds the method followed by zero or more
			// classes, ready to be placed inside an enclosing generated class.
			return sbc.ToString();
		}

		/// <summary>
		/// 
		/// Writes the definition of a structure in C#.
		/// 
		/// </summary>
		/// <param name="sbc">The <see cref="StringBuilder"/> used to append C# code.</param>
		/// <param name="structureName">The name of the structure.</param>
		/// <param name="structureFields">The list of structure fields.</param>
		private void WriteStructureCSharp(StringBuilder sbc, string structureName, List<StructureFieldDefinition> structureFields)
		{
			// Emits a class that wraps one RFCStructure held in _structure. The Structure property
			// is internal and hidden from designers by Browsable(false). ToCSharp's export and
			// changing statements read it by that exact name, so renaming it here means changing
			// those format strings too.
			sbc.AppendFormat("\r\n\t\tpublic class {0}\r\n", structureName);
			sbc.Append("\t\t{\r\n");
			sbc.Append("\t\t\tRFCStructure _structure;\r\n\r\n");
			sbc.Append("\t\t\t[Browsable(false)]\r\n");
			sbc.Append("\t\t\tinternal RFCStructure Structure\r\n");
			sbc.Append("\t\t\t{\r\n");
			sbc.Append("\t\t\t\tget { return _structure; }\r\n");
			sbc.Append("\t\t\t}\r\n\r\n");

			foreach (StructureFieldDefinition field in structureFields)
			{
				// Fields marked Skip get no property, but the constructor below still gives them a
				// column, so the structure layout stays complete. The property is named from
				// Property when set, else Name, while the indexer key is always the SAP field
				// Name; field MATNR with Property Material gives a Material property that reads
				// and writes _structure["MATNR"].
				if (!Convert.ToBoolean(field.Skip))
				{
					sbc.AppendFormat("\t\t\tpublic {0} {1}\r\n", Helper.GetTypeNameCSharp(field.DataType), string.IsNullOrEmpty(field.Property) ? field.Name : field.Property);
					sbc.Append("\t\t\t{\r\n");
					sbc.AppendFormat("\t\t\t\tget {{ return ({0})_structure[\"{1}\"]; }}\r\n", Helper.GetTypeNameCSharp(field.DataType), field.Name);
					sbc.AppendFormat("\t\t\t\tset {{ _structure[\"{0}\"] = value; }}\r\n", field.Name);
					sbc.Append("\t\t\t}\r\n\r\n");
				}
			}

			// The parameterless constructor builds a new RFCStructure from column definitions, for
			// values the caller fills in and sends. The second constructor wraps an existing
			// RFCStructure, which is how import read-back, return values and table indexers use
			// the class.
			sbc.AppendFormat("\t\t\tpublic {0}()\r\n", structureName);
			sbc.Append("\t\t\t{\r\n");
			sbc.Append("\t\t\t\tRFCTableColumnCollection collection = new RFCTableColumnCollection();\r\n");
			foreach (StructureFieldDefinition field in structureFields)
			{
				int offset;
				// Offset must parse as a non-negative int, otherwise 0 is written: 12 gives 12,
				// while abc and -4 give 0. Length and Decimals are inserted unchanged, and RFCType
				// is uppercased to name an RFCTYPE member, so char becomes RFCTYPE.CHAR.
				if (!int.TryParse(field.Offset, out offset) || offset < 0)
				{
					offset = 0;
				}
				sbc.AppendFormat("\t\t\t\tcollection.Add(\"{0}\", {1}, {2}, RFCTYPE.{3}, {4});\r\n", field.Name, field.Length, field.Decimals, field.RFCType.ToUpper(), offset.ToString());
			}
			sbc.Append("\r\n\t\t\t\t_structure = new RFCStructure(collection);\r\n");
			sbc.Append("\t\t\t}\r\n\r\n");

			sbc.AppendFormat("\t\t\tpublic {0}(RFCStructure structure)\r\n", structureName);
			sbc.Append("\t\t\t{\r\n");
			sbc.Append("\t\t\t\t_structure = structure;\r\n");
			sbc.Append("\t\t\t}\r\n");

			sbc.Append("\t\t}\r\n");
		}

		/// <summary>
		/// 
		/// Writes the definition of a table in C#.
		/// 
		/// </summary>
		/// <param name="sbc">The <see cref="StringBuilder"/> used to append C# code.</param>
		/// <param name="tableName">The name of the table.</param>
		/// <param name="structureName">The name of the structure.</param>
		/// <param name="structureCollection">The name of the collection for the structure.</param>
		/// <param name="structureFields">The list of structure fields.</param>
		private void WriteTableCSharp(StringBuilder sbc, string tableName, string structureName, string structureCollection, List<StructureFieldDefinition> structureFields, string fixedLength)
		{
			// Emits three classes in order: the table wrapper, the row structure through
			// WriteStructureCSharp, and a row collection. The table class implements IEnumerable
			// of the structure and IListSource, so data binding can read it as a list.
			sbc.AppendFormat("\r\n\t\tpublic class {0} : IEnumerable<{1}>, IListSource\r\n", tableName, structureName);
			sbc.Append("\t\t{\r\n");
			sbc.Append("\t\t\tRFCTable _table;\r\n\r\n");
			sbc.Append("\t\t\tinternal RFCTable Table\r\n");
			sbc.Append("\t\t\t{\r\n");
			sbc.Append("\t\t\t\tget { return _table; }\r\n");
			sbc.Append("\t\t\t}\r\n\r\n");

			sbc.Append("\t\t\tpublic int RowCount\r\n");
			sbc.Append("\t\t\t{\r\n");
			sbc.Append("\t\t\t\tget { return _table.RowCount; }\r\n");
			sbc.Append("\t\t\t}\r\n\r\n");

			// Each access wraps _table.Rows in a new collection object, so a caller holding an
			// earlier Rows object keeps its own cursor.
			sbc.AppendFormat("\t\t\tpublic {0} Rows\r\n", structureCollection);
			sbc.Append("\t\t\t{\r\n");
			sbc.AppendFormat("\t\t\t\tget {{ return new {0}(_table.Rows); }}\r\n", structureCollection);
			sbc.Append("\t\t\t}\r\n\r\n");

			sbc.AppendFormat("\t\t\tpublic {0} this[int index]\r\n", structureName);
			sbc.Append("\t\t\t{\r\n");
			// The indexer wraps the RFCTable row at index in a new structure object on each call.
			sbc.AppendFormat("\t\t\t\tget {{ return new {0}((RFCStructure)_table[index]); }}\r\n", structureName);
			sbc.Append("\t\t\t}\r\n\r\n");

			sbc.AppendFormat("\t\t\tpublic {0}()\r\n", tableName);
			sbc.Append("\t\t\t{\r\n");
			sbc.Append("\t\t\t\t_table = new RFCTable();\r\n");
			// Columns are defined with the same Offset, Length, Decimals and RFCType rules as the
			// structure constructor, so a table row and a stand-alone structure built from the
			// same fields share one layout.
			foreach (StructureFieldDefinition field in structureFields)
			{
				int offset;
				if (!int.TryParse(field.Offset, out offset) || offset < 0)
				{
					offset = 0;
				}
				sbc.AppendFormat("\t\t\t\t_table.Columns.Add(\"{0}\", {1}, {2}, RFCTYPE.{3}, {4});\r\n", field.Name, field.Length, field.Decimals, field.RFCType.ToUpper(), offset.ToString());
			}
			// FixedLength is written only when non-empty and is inserted as text, so it must
			// already be a valid expression in the generated code.
			if (!string.IsNullOrEmpty(fixedLength))
			{
				sbc.AppendFormat("\t\t\t\t_table.Columns.FixedLength = {0};\r\n", fixedLength);
			}
			sbc.Append("\t\t\t}\r\n\r\n");

			sbc.AppendFormat("\t\t\tpublic {0}(RFCTable table)\r\n", tableName);
			sbc.Append("\t\t\t{\r\n");
			sbc.Append("\t\t\t\t_table = table;\r\n");
			sbc.Append("\t\t\t}\r\n\r\n");

			// Add appends an empty row through AddRow and copies values by column index from the
			// given structure. The loop runs to the new row's column count, so the source must
			// have at least that many columns.
			sbc.AppendFormat("\t\t\tpublic void Add({0} structure)\r\n", structureName);
			sbc.Append("\t\t\t{\r\n");
			sbc.Append("\t\t\t\tvar newStructure = this.AddRow();\r\n");
			sbc.Append("\t\t\t\tfor(int i=0; i<newStructure.Structure.Columns.Count; i++)\r\n");
			sbc.Append("\t\t\t\t{ \r\n");
			sbc.Append("\t\t\t\t\tnewStructure.Structure[i] = structure.Structure[i];\r\n");
			sbc.Append("\t\t\t\t}\r\n");
			sbc.Append("\t\t\t}\r\n\r\n");

			// AddRow appends through the RFCTable and returns the new row wrapped in the structure
			// class.
			sbc.AppendFormat("\t\t\tpublic {0} AddRow()\r\n", structureName);
			sbc.Append("\t\t\t{\r\n");
			sbc.AppendFormat("\t\t\t\treturn new {0}(_table.AddRow());\r\n", structureName);
			sbc.Append("\t\t\t}\r\n\r\n");

			sbc.Append("\t\t\tIEnumerator IEnumerable.GetEnumerator()\r\n");
			sbc.Append("\t\t\t{\r\n");
			sbc.Append("\t\t\t\tthrow new NotImplementedException();\r\n");
			sbc.Append("\t\t\t}\r\n\r\n");

			sbc.AppendFormat("\t\t\tpublic IEnumerator<{0}> GetEnumerator()\r\n", structureName);
			sbc.Append("\t\t\t{\r\n");
			// The typed enumerator comes from Rows, a new collection that acts as its own
			// enumerator.
			sbc.AppendFormat("\t\t\t\treturn (IEnumerator<{0}>)Rows.GetEnumerator();\r\n", structureName);
			sbc.Append("\t\t\t}\r\n");

			sbc.AppendLine();

			sbc.AppendLine("\t\t\t#region IListSource Members");

			sbc.AppendLine();

			sbc.AppendLine("\t\t\tpublic bool ContainsListCollection");
			sbc.AppendLine("\t\t\t{");
			sbc.AppendLine("\t\t\t\tget { return true; }");
			sbc.AppendLine("\t\t\t}");

			sbc.AppendLine();

			// GetList copies every row into a new List by walking a fresh Rows enumerator, so each
			// call returns a separate list.
			sbc.AppendLine("\t\t\tpublic IList GetList()");
			sbc.AppendLine("\t\t\t{");
			sbc.AppendFormat("\t\t\t\tList<{0}> list = new List<{0}>();", structureName).AppendLine();

			sbc.AppendLine();

			sbc.AppendFormat("\t\t\t\tIEnumerator<{0}> e = (IEnumerator<{0}>)Rows.GetEnumerator();", structureName).AppendLine();

			sbc.AppendLine();

			sbc.AppendLine("\t\t\t\tif (e != null)");
			sbc.AppendLine("\t\t\t\t{");
			sbc.AppendLine("\t\t\t\t\twhile(e.MoveNext())");
			sbc.AppendLine("\t\t\t\t\t\tlist.Add(e.Current);");
			sbc.AppendLine("\t\t\t\t}");

			sbc.AppendLine();

			sbc.AppendLine("\t\t\t\treturn list;");
			sbc.AppendLine("\t\t\t}");

			sbc.AppendLine();

			sbc.AppendLine("\t\t\t#endregion");

			sbc.Append("\t\t}\r\n");

			WriteStructureCSharp(sbc, structureName, structureFields);

			// The collection class is its own enumerator: GetEnumerator returns this and _position
			// is the cursor, set to -1 by the constructor and by Reset. MoveNext increments before
			// comparing with Count, so for two rows it returns true at 0 and 1 and false at 2.
			// Current reads this[_position], which wraps _collection[_position].
			sbc.AppendFormat("\r\n\t\tpublic class {0} : IEnumerator<{1}>, IEnumerable<{1}>, IListSource\r\n", structureCollection, structureName);
			sbc.Append("\t\t{\r\n");
			sbc.Append("\t\t\tRFCStructureCollection _collection;\r\n");
			sbc.Append("\t\t\tint _position;\r\n\r\n");

			sbc.AppendFormat("\t\t\t{0} IEnumerator<{0}>.Current\r\n", structureName);
			sbc.Append("\t\t\t{\r\n");
			sbc.Append("\t\t\t\tget { return this[_position]; }\r\n");
			sbc.Append("\t\t\t}\r\n\r\n");

			sbc.Append("\t\t\tpublic object Current\r\n");
			sbc.Append("\t\t\t{\r\n");
			sbc.Append("\t\t\t\tget { return this[_position]; }\r\n");
			sbc.Append("\t\t\t}\r\n\r\n");

			sbc.AppendFormat("\t\t\tpublic {0} this[int index]\r\n", structureName);
			sbc.Append("\t\t\t{\r\n");
			sbc.AppendFormat("\t\t\t\tget {{ return new {0}(_collection[index]); }}\r\n", structureName);
			sbc.Append("\t\t\t}\r\n\r\n");

			sbc.AppendFormat("\t\t\tpublic {0} (RFCStructureCollection collection)\r\n", structureCollection);
			sbc.Append("\t\t\t{\r\n");
			sbc.Append("\t\t\t\t_collection = collection;\r\n");
			sbc.Append("\t\t\t\t_position = -1;\r\n");
			sbc.Append("\t\t\t}\r\n\r\n");

			sbc.Append("\t\t\tIEnumerator IEnumerable.GetEnumerator()\r\n");
			sbc.Append("\t\t\t{\r\n");
			sbc.Append("\t\t\t\treturn (IEnumerator)this;\r\n");
			sbc.Append("\t\t\t}\r\n\r\n");

			sbc.AppendFormat("\t\t\tpublic IEnumerator<{0}> GetEnumerator()\r\n", structureName);
			sbc.Append("\t\t\t{\r\n");
			sbc.AppendFormat("\t\t\t\treturn (IEnumerator<{0}>)this;\r\n", structureName);
			sbc.Append("\t\t\t}\r\n\r\n");

			sbc.Append("\t\t\tpublic bool MoveNext()\r\n");
			sbc.Append("\t\t\t{\r\n");
			sbc.Append("\t\t\t\treturn ++_position < _collection.Count;\r\n");
			sbc.Append("\t\t\t}\r\n\r\n");

			sbc.Append("\t\t\tpublic void Reset()\r\n");
			sbc.Append("\t\t\t{\r\n");
			sbc.Append("\t\t\t\t_position = -1;\r\n");
			sbc.Append("\t\t\t}\r\n\r\n");

			sbc.Append("\t\t\tpublic void Dispose()\r\n");
			sbc.Append("\t\t\t{\r\n");
			sbc.Append("\t\t\t}\r\n\r\n");

			sbc.AppendFormat("\t\t\tpublic {0} Add()\r\n", structureName);
			sbc.Append("\t\t\t{\r\n");
			// Add appends a row through the RFCStructureCollection and returns it wrapped in the
			// structure class.
			sbc.AppendFormat("\t\t\t\treturn new {0}(_collection.Add());\r\n", structureName);
			sbc.Append("\t\t\t}\r\n");

			sbc.AppendLine();

			sbc.AppendLine("\t\t\t#region IListSource Members");

			sbc.AppendLine();

			sbc.AppendLine("\t\t\tpublic bool ContainsListCollection");
			sbc.AppendLine("\t\t\t{");
			sbc.AppendLine("\t\t\t\tget { return true; }");
			sbc.AppendLine("\t\t\t}");

			sbc.AppendLine();

			sbc.AppendLine("\t\t\tpublic IList GetList()");
			sbc.AppendLine("\t\t\t{");
			sbc.AppendFormat("\t\t\t\tList<{0}> list = new List<{0}>();", structureName).AppendLine();

			sbc.AppendLine();

			// GetList walks GetEnumerator, which is this object, so it moves the shared _position;
			// when it returns, the cursor sits at Count until Reset is called.
			sbc.AppendFormat("\t\t\t\tIEnumerator<{0}> e = GetEnumerator();", structureName).AppendLine();

			sbc.AppendLine();

			sbc.AppendLine("\t\t\t\tif (e != null)");
			sbc.AppendLine("\t\t\t\t{");
			sbc.AppendLine("\t\t\t\t\twhile(e.MoveNext())");
			sbc.AppendLine("\t\t\t\t\t\tlist.Add(e.Current);");
			sbc.AppendLine("\t\t\t\t}");

			sbc.AppendLine();

			sbc.AppendLine("\t\t\t\treturn list;");
			sbc.AppendLine("\t\t\t}");

			sbc.AppendLine();

			sbc.AppendLine("\t\t\t#endregion");

			sbc.Append("\t\t}\r\n");
		}

		/// <summary>
		/// 
		/// Returns the Visual Basic code definition of this function definition.
		/// 
		/// </summary>
		/// <param name="reuseClasses">true if the function should reuse existing classes otherwise false.</param>
		/// <param name="definitions">The definitions the function belongs to.</param>
		/// <param name="generatedObjectMap">The map of the classes that were already generated.</param>
		/// <returns>The string that contains the Visual Basic code definition.</returns>
		public string ToVisualBasic(bool reuseClasses, Definitions definitions, Dictionary<string, string> generatedObjectMap)
		{
			// Follows the same steps and name rules as ToCSharp with Visual Basic syntax.
			// returnType still uses the string void as the no-return marker, and that marker later
			// selects Sub or Function.
			string returnType = "void";
			string returnTag = string.Empty;
			string returnVariable = string.Empty;

			object returnObject = null;

			foreach (ImportDefinition parameter in this.Imports)
			{
				if (Convert.ToBoolean(parameter.Returned))
				{
					if (parameter.DataType == "STRUCTURE")
					{
						returnType = string.IsNullOrEmpty(parameter.StructureName) ? parameter.Name + "Structure" : parameter.StructureName;
						returnType = Helper.GetReuseClass(returnType, reuseClasses, parameter.Name, generatedObjectMap);
					}
					else if (parameter.DataType == "ITAB")
					{
						returnType = (string.IsNullOrEmpty(parameter.StructureName) ? parameter.Name + "Structure" : parameter.StructureName) + "Table";
						returnType = Helper.GetReuseClass(returnType, reuseClasses, parameter.Name, generatedObjectMap);
					}
					else
					{
						// A scalar return type is mapped through Helper.GetTypeNameVisualBasic
						// instead of the C# mapping.
						returnType = Helper.GetTypeNameVisualBasic(parameter.DataType);
					}

					returnTag = "IMPORT";
					returnVariable = parameter.Name;
					returnObject = parameter;
					break;
				}
			}

			foreach (FTableDefinition parameter in this.Tables)
			{
				if (Convert.ToBoolean(parameter.Returned))
				{
					returnType = string.IsNullOrEmpty(parameter.TableName) ? parameter.Name + "Table" : parameter.TableName;
					returnType = Helper.GetReuseClass(returnType, reuseClasses, parameter.Name, generatedObjectMap);
					returnTag = "TABLE";
					// As in ToCSharp, a returned table overrides a returned import, and its
					// variable falls back to the lowercased type name so it matches the local
					// declared in the binding loop.
					returnVariable = string.IsNullOrEmpty(parameter.Variable) ? returnType.ToLower() : parameter.Variable;
					returnObject = parameter;
					break;
				}
			}

			List<string> parameters = new List<string>();
			List<string> importAssignments = new List<string>();
			List<string> exportAssignments = new List<string>();
			List<string> changingResults = new List<string>();

			foreach (ImportDefinition parameter in this.Imports)
			{
				if (Convert.ToBoolean(parameter.Passed))
				{
					string type;

					if (parameter.DataType == "STRUCTURE")
					{
						type = string.IsNullOrEmpty(parameter.StructureName) ? parameter.Name + "Structure" : parameter.StructureName;
						type = Helper.GetReuseClass(type, reuseClasses, parameter.Name, generatedObjectMap);
					}
					else if (parameter.DataType == "ITAB")
					{
						type = (string.IsNullOrEmpty(parameter.StructureName) ? parameter.Name + "Structure" : parameter.StructureName) + "Table";
						type = Helper.GetReuseClass(type, reuseClasses, parameter.Name, generatedObjectMap);
					}
					else
					{
						type = Helper.GetTypeNameVisualBasic(parameter.DataType);
					}

					// out variable type
					parameters.Add(string.Format("ByRef {0} As {1}", string.IsNullOrEmpty(parameter.Variable) ? parameter.Name : parameter.Variable, type));

					// Passed imports become ByRef parameters. The read-back uses DirectCast of
					// func.Imports to RFCStructure or RFCTable for wrapper classes, or to the
					// mapped type for scalars.
					if (parameter.DataType == "STRUCTURE")
					{
						importAssignments.Add(string.Format(@"{0} = New {1}(DirectCast(func.Imports(""{2}"").ParamValue, RFCStructure))",
							string.IsNullOrEmpty(parameter.Variable) ? parameter.Name : parameter.Variable, // variable
							type, // type
							parameter.Name)); // parameter name
					}
					else if (parameter.DataType == "ITAB")
					{
						importAssignments.Add(string.Format(@"{0} = New {1}(DirectCast(func.Imports(""{2}"").ToTable(), RFCTable))",
							string.IsNullOrEmpty(parameter.Variable) ? parameter.Name : parameter.Variable, // variable
							type, // type
							parameter.Name)); // parameter name
					}
					else
					{
						// Here the arguments are variable, parameter name and type, matching
						// placeholders {0}, {1} and {2}, because DirectCast puts the type last.
						importAssignments.Add(string.Format(@"{0} = DirectCast(func.Imports(""{1}"").ParamValue, {2})",
							string.IsNullOrEmpty(parameter.Variable) ? parameter.Name : parameter.Variable, // variable
							parameter.Name, // parameter name
							type)); // type
					};
				}
			}

			foreach (ExportDefinition parameter in this.Exports)
			{
				if (Convert.ToBoolean(parameter.Passed))
				{
					string type;

					if (parameter.DataType == "STRUCTURE")
					{
						type = string.IsNullOrEmpty(parameter.StructureName) ? parameter.Name + "Structure" : parameter.StructureName;
						type = Helper.GetReuseClass(type, reuseClasses, parameter.Name, generatedObjectMap);
					}
					else if (parameter.DataType == "ITAB")
					{
						type = (string.IsNullOrEmpty(parameter.StructureName) ? parameter.Name + "Structure" : parameter.StructureName) + "Table";
						type = Helper.GetReuseClass(type, reuseClasses, parameter.Name, generatedObjectMap);
					}
					else
					{
						type = Helper.GetTypeNameVisualBasic(parameter.DataType);
					}

					// in variable type
					parameters.Add(string.Format("ByVal {0} As {1}", string.IsNullOrEmpty(parameter.Variable) ? parameter.Name : parameter.Variable, type));

					// Struct is the property name WriteStructureVisualBasic emits, while ToCSharp
					// uses Structure; each generator's statements must match its own structure
					// writer.
					if (parameter.DataType == "STRUCTURE")
					{
						exportAssignments.Add(string.Format(@"func.Exports(""{0}"").ParamValue = {1}.Struct",
							parameter.Name, // parameter name
							string.IsNullOrEmpty(parameter.Variable) ? parameter.Name : parameter.Variable)); // variable
					}
					else if (parameter.DataType == "ITAB")
					{
						exportAssignments.Add(string.Format(@"{0}.Table.Name = ""{1}""", string.IsNullOrEmpty(parameter.Variable) ? parameter.Name : parameter.Variable, parameter.Name));
						exportAssignments.Add(string.Format(@"func.Exports(""{0}"").ParamValue = {1}.Table",
							parameter.Name, // parameter name
							string.IsNullOrEmpty(parameter.Variable) ? parameter.Name : parameter.Variable)); // variable
					}
					else
					{
						exportAssignments.Add(string.Format(@"func.Exports(""{0}"").ParamValue = {1}",
							parameter.Name, // parameter name
							string.IsNullOrEmpty(parameter.Variable) ? parameter.Name : parameter.Variable)); // variable
					}
				}
				else if (!string.IsNullOrEmpty(parameter.Value))
				{
					// As in ToCSharp, an unpassed export with a Value is sent as a fixed string
					// literal on every call.
					exportAssignments.Add(string.Format("func.Exports(\"{0}\").ParamValue = \"{1}\"", parameter.Name, parameter.Value));
				}
			}

			foreach (ChangingDefinition parameter in this.Changings)
			{
				// A passed changing becomes ByRef; structures get the wrapper type and every other
				// DataType maps to a scalar.
				if (Convert.ToBoolean(parameter.Passed))
				{
					string type;
					if (parameter.DataType == "STRUCTURE")
					{
						type = string.IsNullOrEmpty(parameter.StructureName) ? parameter.Name + "Structure" : parameter.StructureName;
						type = Helper.GetReuseClass(type, reuseClasses, parameter.Name, generatedObjectMap);
					}
					else
					{
						type = Helper.GetTypeNameVisualBasic(parameter.DataType);
					}

					// ref variable type
					parameters.Add(string.Format("ByRef {0} As {1}", string.IsNullOrEmpty(parameter.Variable) ? parameter.Name : parameter.Variable, type));

					if (parameter.DataType == "STRUCTURE")
					{
						changingResults.Add(string.Format(@"func.Changings(""{0}"").ParamValue = {1}.Struct",
							parameter.Name, // parameter name
							string.IsNullOrEmpty(parameter.Variable) ? parameter.Name : parameter.Variable)); //variable
					}
					else
					{
						changingResults.Add(string.Format(@"func.Changings(""{0}"").ParamValue = {1}",
							parameter.Name, // parameter name
							string.IsNullOrEmpty(parameter.Variable) ? parameter.Name : parameter.Variable)); // variable
					}

				}
			}

			foreach (FTableDefinition parameter in this.Tables)
			{
				if (Convert.ToBoolean(parameter.Passed))
				{
					string tableName = string.IsNullOrEmpty(parameter.TableName) ? parameter.Name + "Table" : parameter.TableName;
					tableName = Helper.GetReuseClass(tableName, reuseClasses, parameter.Name, generatedObjectMap);
					string variable = string.IsNullOrEmpty(parameter.Variable) ? tableName.ToLower() : parameter.Variable;
					// Tables are passed ByRef here, whereas ToCSharp passes them without a
					// modifier; the variable name rule is the same.
					parameters.Add(string.Format("ByRef {0} As {1}", variable, tableName));
				}
			}

			var sbc = new StringBuilder();
			sbc.AppendLine();

			Helper.WriteXmlCommentForVisualBasic(sbc, this.Description, "\t\t");

			// With no Returned parameter the method is a Sub, otherwise a Function with an As
			// clause. Helper.GetAccessModifierVisualBasic receives the lowercased modifier, so
			// PUBLIC reaches it as public.
			if (returnType == "void")
			{
				sbc.AppendFormat("\t\t{0} Sub {1}({2})\r\n\r\n",
					Helper.GetAccessModifierVisualBasic(this.AccessModifier.ToLower()),
					string.IsNullOrEmpty(this.MethodName) ? this.Name : this.MethodName,
					string.Join(", ", parameters.ToArray()));
			}
			else
			{
				sbc.AppendFormat("\t\t{0} Function {1}({2}) As {3}\r\n\r\n",
					Helper.GetAccessModifierVisualBasic(this.AccessModifier.ToLower()),
					string.IsNullOrEmpty(this.MethodName) ? this.Name : this.MethodName,
					string.Join(", ", parameters.ToArray()),
					returnType);
			}

			// The same connection check as ToCSharp, spelled as an If block, followed by creation
			// of the function by its RFC Name.
			sbc.Append("\t\t\tIf Not Connection.Ping() Then\r\n")
				.Append("\t\t\t\tConnection.Open()\r\n")
				.Append("\t\t\tEnd If\r\n\r\n")
				.AppendFormat("\t\t\tDim func As RFCFunction = Connection.CreateFunction(\"{0}\")\r\n\r\n", this.Name);

			if (exportAssignments.Count > 0)
			{
				// Visual Basic needs no statement terminator, so the entries are only joined by a
				// new line and indentation.
				sbc.AppendFormat("\t\t\t{0}\r\n\r\n", string.Join("\r\n\t\t\t", exportAssignments.ToArray()));
			}

			if (changingResults.Count > 0)
			{
				sbc.AppendFormat("\t\t\t{0}\r\n\r\n", string.Join("\r\n\t\t\t", changingResults.ToArray()));
			}

			foreach (FTableDefinition definition in this.Tables)
			{
				if (Convert.ToBoolean(definition.Returned) || Convert.ToBoolean(definition.Passed))
				{
					string tableName = string.IsNullOrEmpty(definition.TableName) ? definition.Name + "Table" : definition.TableName;
					tableName = Helper.GetReuseClass(tableName, reuseClasses, definition.Name, generatedObjectMap);
					string variable = string.IsNullOrEmpty(definition.Variable) ? tableName.ToLower() : definition.Variable;
					// A table that is only Returned has no parameter, so a local is declared with
					// Dim and New before it is named and bound to func.Tables.
					if (!Convert.ToBoolean(definition.Passed))
					{
						sbc.AppendFormat("\t\t\tDim {0} As {1} = New {1}()\r\n",
							variable, tableName);
					}
					sbc.AppendFormat("\t\t\t{0}.Table.Name = \"{1}\"\r\n",
						variable, definition.Name);
					sbc.AppendFormat("\t\t\tfunc.Tables(\"{0}\") = {1}.Table\r\n\r\n",
						definition.Name,
						variable);
				}
			}

			// As in ToCSharp, everything above is input to the RFC and everything below reads its
			// results.
			sbc.Append("\t\t\tfunc.Execute()\r\n");

			if (importAssignments.Count > 0)
			{
				sbc.AppendFormat("\r\n\t\t\t{0}\r\n", string.Join("\r\n\t\t\t", importAssignments.ToArray()));
			}

			foreach (ChangingDefinition definition in this.Changings)
			{
				if (Convert.ToBoolean(definition.Passed) && definition.DataType != "STRUCTURE")
				{
					// Scalar changings are copied back after Execute through DirectCast; the
					// arguments follow the {0}, {1}, {2} order of variable, parameter name and
					// type.
					sbc.AppendFormat("\r\n\t\t\t{0} = DirectCast(func.Changings(\"{1}\").ParamValue, {2})\r\n",
						string.IsNullOrEmpty(definition.Variable) ? definition.Name : definition.Variable,
						definition.Name,
						Helper.GetTypeNameVisualBasic(definition.DataType));
				}
			}

			if (returnType != "void")
			{
				// The return forms mirror ToCSharp: wrap a structure or table from func.Imports,
				// cast a scalar, or return the table local.
				if (returnTag == "IMPORT" && ((ImportDefinition)returnObject).DataType == "STRUCTURE")
					sbc.AppendFormat("\r\n\t\t\tReturn New {0}(DirectCast(func.Imports(\"{1}\").ParamValue, RFCStructure))", returnType, returnVariable);
				else if (returnTag == "IMPORT" && ((ImportDefinition)returnObject).DataType == "ITAB")
					sbc.AppendFormat("\r\n\t\t\tReturn New {0}(DirectCast(func.Imports(\"{1}\").ToTable(), RFCTable))", returnType, returnVariable);
				else if (returnTag == "IMPORT")
					sbc.AppendFormat("\r\n\t\t\tReturn DirectCast(func.Imports(\"{0}\").ParamValue, {1})", returnVariable, returnType);
				else if (returnTag == "TABLE")
					sbc.AppendFormat("\r\n\t\t\tReturn {0}", returnVariable);
			}

			// The closing keyword must match the opening one, so it is chosen by the same
			// returnType test.
			if (returnType == "void")
			{
				sbc.Append("\r\n\t\tEnd Sub\r\n");
			}
			else
			{
				sbc.Append("\r\n\t\tEnd Function\r\n");
			}

			// Wrapper classes follow the method in the same order and under the same
			// CanGenerateClass checks as in ToCSharp, written through the Visual Basic writers.
			if (returnObject != null && returnObject is ImportDefinition)
			{
				ImportDefinition definition = (ImportDefinition)returnObject;
				if (definition.DataType == "STRUCTURE")
				{
					if (Helper.CanGenerateClass(returnType, reuseClasses, returnVariable, generatedObjectMap))
						this.WriteStructureVisualBasic(sbc, returnType, definition.StructureFields);
				}
				else if (definition.DataType == "ITAB")
				{
					string tableName = returnType;
					tableName = Helper.GetReuseClass(tableName, reuseClasses, definition.Name, generatedObjectMap, 0);
					string structureName = string.IsNullOrEmpty(definition.StructureName) ? definition.Name + "Structure" : definition.StructureName;
					structureName = Helper.GetReuseClass(structureName, reuseClasses, definition.Name, generatedObjectMap, 1);
					string structureCollection = structureName + "Collection";
					if (Helper.CanGenerateClass(tableName + "|" + structureName, reuseClasses, definition.Name, generatedObjectMap))
						this.WriteTableVisualBasic(sbc, tableName, structureName, structureCollection, definition.StructureFields, definition.FixedLength);
				}
			}

			foreach (ImportDefinition definition in this.Imports)
			{
				if (Convert.ToBoolean(definition.Passed))
				{
					if (definition.DataType == "STRUCTURE")
					{
						string objectType = string.IsNullOrEmpty(definition.StructureName) ? definition.Name + "Structure" : definition.StructureName;
						// A passed import whose derived name equals returnType was already written
						// by the return block, so it is skipped here.
						if (returnType != objectType)
						{
							objectType = Helper.GetReuseClass(objectType, reuseClasses, definition.Name, generatedObjectMap);
							if (Helper.CanGenerateClass(objectType, reuseClasses, definition.Name, generatedObjectMap))
								this.WriteStructureVisualBasic(sbc, objectType, definition.StructureFields);
						}
					}
					else if (definition.DataType == "ITAB")
					{
						string tableName = (string.IsNullOrEmpty(definition.StructureName) ? definition.Name + "Structure" : definition.StructureName) + "Table";
						if (returnType != tableName)
						{
							tableName = Helper.GetReuseClass(tableName, reuseClasses, definition.Name, generatedObjectMap, 0);
							string structureName = string.IsNullOrEmpty(definition.StructureName) ? definition.Name + "Structure" : definition.StructureName;
							structureName = Helper.GetReuseClass(structureName, reuseClasses, definition.Name, generatedObjectMap, 1);
							string structureCollection = structureName + "Collection";
							if (Helper.CanGenerateClass(tableName + "|" + structureName, reuseClasses, definition.Name, generatedObjectMap))
								this.WriteTableVisualBasic(sbc, tableName, structureName, structureCollection, definition.StructureFields, definition.FixedLength);
						}
					}
				}
			}

			foreach (ExportDefinition definition in this.Exports)
			{
				if (Convert.ToBoolean(definition.Passed))
				{
					if (definition.DataType == "STRUCTURE")
					{
						string objectType = string.IsNullOrEmpty(definition.StructureName) ? definition.Name + "Structure" : definition.StructureName;
						if (Helper.CanGenerateClass(objectType, reuseClasses, definition.Name, generatedObjectMap))
							this.WriteStructureVisualBasic(sbc, objectType, definition.StructureFields);
					}
					else if (definition.DataType == "ITAB")
					{
						string tableName = (string.IsNullOrEmpty(definition.StructureName) ? definition.Name + "Structure" : definition.StructureName) + "Table";
						tableName = Helper.GetReuseClass(tableName, reuseClasses, definition.Name, generatedObjectMap, 0);
						string structureName = string.IsNullOrEmpty(definition.StructureName) ? definition.Name + "Structure" : definition.StructureName;
						structureName = Helper.GetReuseClass(structureName, reuseClasses, definition.Name, generatedObjectMap, 1);
						string structureCollection = structureName + "Collection";
						if (Helper.CanGenerateClass(tableName + "|" + structureName, reuseClasses, definition.Name, generatedObjectMap))
							this.WriteTableVisualBasic(sbc, tableName, structureName, structureCollection, definition.StructureFields, definition.FixedLength);
					}
				}
			}

			foreach (ChangingDefinition definition in this.Changings)
			{
				if (Convert.ToBoolean(definition.Passed) && definition.DataType == "STRUCTURE")
				{
					// The derived name is computed twice, once for the check and once for the
					// class, and, as in ToCSharp, no Helper.GetReuseClass is applied to changing
					// structures at this step.
					if (Helper.CanGenerateClass(string.IsNullOrEmpty(definition.StructureName) ? definition.Name + "Structure" : definition.StructureName, reuseClasses, definition.Name, generatedObjectMap))
						this.WriteStructureVisualBasic(sbc, string.IsNullOrEmpty(definition.StructureName) ? definition.Name + "Structure" : definition.StructureName, definition.StructureFields);
				}
			}

			foreach (FTableDefinition definition in this.Tables)
			{
				// Tables are written when Returned or Passed, keyed by table|structure, exactly as
				// in ToCSharp.
				if (Convert.ToBoolean(definition.Returned) || Convert.ToBoolean(definition.Passed))
				{
					string tableName = string.IsNullOrEmpty(definition.TableName) ? definition.Name + "Table" : definition.TableName;
					tableName = Helper.GetReuseClass(tableName, reuseClasses, definition.Name, generatedObjectMap, 0);
					string structureName = string.IsNullOrEmpty(definition.StructureName) ? definition.Name + "Structure" : definition.StructureName;
					structureName = Helper.GetReuseClass(structureName, reuseClasses, definition.Name, generatedObjectMap, 1);
					string structureCollection = structureName + "Collection";
					if (Helper.CanGenerateClass(tableName + "|" + structureName, reuseClasses, definition.Name, generatedObjectMap))
						this.WriteTableVisualBasic(sbc, tableName, structureName, structureCollection, definition.StructureFields, definition.FixedLength);
				}
			}

			return sbc.ToString();
		}

		/// <summary>
		/// 
		/// Writes the definition of a structure in Visual Basic.
		/// 
		/// </summary>
		/// <param name="sbc">The <see cref="StringBuilder"/> used to append Visual Basic code.</param>
		/// <param name="structureName">The name of the structure.</param>
		/// <param name="structureFields">The list of structure fields.</param>
		private void WriteStructureVisualBasic(StringBuilder sbc, string structureName, List<StructureFieldDefinition> structureFields)
		{
			// The Visual Basic wrapper exposes its RFCStructure through a public read-only Struct
			// property, where the C# wrapper uses an internal Structure property. Property naming,
			// the Skip rule and the Offset fallback to 0 match WriteStructureCSharp.
			sbc.AppendFormat("\r\n\t\tPublic Class {0}\r\n\r\n", structureName);
			sbc.Append("\t\t\tPrivate _structure As RFCStructure\r\n\r\n");

			sbc.Append("\t\t\t<Browsable(False)> _\r\n");
			sbc.Append("\t\t\tPublic ReadOnly Property Struct() As RFCStructure\r\n");
			sbc.Append("\t\t\t\tGet\r\n");
			sbc.Append("\t\t\t\t\tReturn _structure\r\n");
			sbc.Append("\t\t\t\tEnd Get\r\n");
			sbc.Append("\t\t\tEnd Property\r\n\r\n");

			foreach (StructureFieldDefinition field in structureFields)
			{
				if (!Convert.ToBoolean(field.Skip))
				{
					// The property is named from Property or Name, while the indexer key is always
					// the SAP field Name, so renaming a property does not change which field it
					// reads and writes.
					sbc.AppendFormat("\t\t\tPublic Property {0}() As {1}\r\n", string.IsNullOrEmpty(field.Property) ? field.Name : field.Property, Helper.GetTypeNameVisualBasic(field.DataType));
					sbc.Append("\t\t\t\tGet\r\n");
					sbc.AppendFormat("\t\t\t\t\tReturn DirectCast(_structure(\"{0}\"), {1})\r\n", field.Name, Helper.GetTypeNameVisualBasic(field.DataType));
					sbc.Append("\t\t\t\tEnd Get\r\n");
					sbc.Append("\t\t\t\tSet\r\n");
					sbc.AppendFormat("\t\t\t\t\t_structure(\"{0}\") = value\r\n", field.Name);
					sbc.Append("\t\t\t\tEnd Set\r\n");
					sbc.Append("\t\t\tEnd Property\r\n\r\n");
				}
			}

			// The parameterless constructor lists every field as a column, skipped ones included,
			// so the RFCStructure layout always covers all fields.
			sbc.Append("\t\t\tPublic Sub New()\r\n");
			sbc.Append("\t\t\t\tDim collection As RFCTableColumnCollection = New RFCTableColumnCollection()\r\n");
			foreach (StructureFieldDefinition field in structureFields)
			{
				int offset;
				if (!int.TryParse(field.Offset, out offset) || offset < 0)
				{
					offset = 0;
				}
				sbc.AppendFormat("\t\t\t\tcollection.Add(\"{0}\", {1}, {2}, RFCTYPE.{3}, {4})\r\n", field.Name, field.Length, field.Decimals, field.RFCType.ToUpper(), offset.ToString());
			}
			sbc.Append("\r\n\t\t\t\t_structure = New RFCStructure(collection)\r\n");
			sbc.Append("\t\t\tEnd Sub\r\n\r\n");

			// The second constructor wraps an RFCStructure returned by the function; import
			// read-back, return values and indexers use this one.
			sbc.Append("\t\t\tPublic Sub New(ByVal struct As RFCStructure)\r\n");
			sbc.Append("\t\t\t\t_structure = struct\r\n");
			sbc.Append("\t\t\tEnd Sub\r\n\r\n");

			sbc.Append("\t\tEnd Class\r\n");
		}

		/// <summary>
		/// 
		/// Writes the definition of a table in Visual Basic.
		/// 
		/// </summary>
		/// <param name="sbc">The <see cref="StringBuilder"/> used to append Visual Basic code.</param>
		/// <param name="tableName">The name of the table.</param>
		/// <param name="structureName">The name of the structure.</param>
		/// <param name="structureCollection">The name of the collection for the structure.</param>
		/// <param name="structureFields">The list of structure fields.</param>
		private void WriteTableVisualBasic(StringBuilder sbc, string tableName, string structureName, string structureCollection, List<StructureFieldDefinition> structureFields, string fixedLength)
		{
			// Emits the same three classes as WriteTableCSharp: table, row structure and row
			// collection. Here the table class exposes a public Table property.
			sbc.AppendFormat("\r\n\t\tPublic Class {0}\r\n", tableName);
			sbc.AppendFormat("\t\t\tImplements IEnumerable(Of {0}), IListSource\r\n\r\n", structureName);
			sbc.Append("\t\t\tDim _table As RFCTable\r\n");
			// The Visual Basic table caches its Rows collection and sets its cursor back to the first
			// row on every call, so each enumeration and each GetList reads all rows. The C# version
			// builds a new collection on every call.
			sbc.AppendFormat("\t\t\tDim _rows As {0}\r\n\r\n", structureCollection);
			sbc.Append("\t\t\tPublic ReadOnly Property Table() As RFCTable\r\n");
			sbc.Append("\t\t\t\tGet\r\n");
			sbc.Append("\t\t\t\t\tReturn _table\r\n");
			sbc.Append("\t\t\t\tEnd Get\r\n");
			sbc.Append("\t\t\tEnd Property\r\n\r\n");

			sbc.Append("\t\t\tPublic ReadOnly Property RowCount() As Integer\r\n");
			sbc.Append("\t\t\t\tGet\r\n");
			sbc.Append("\t\t\t\t\tReturn _table.RowCount\r\n");
			sbc.Append("\t\t\t\tEnd Get\r\n");
			sbc.Append("\t\t\tEnd Property\r\n\r\n");

			sbc.AppendFormat("\t\t\tPublic ReadOnly Property Rows() As {0}\r\n", structureCollection);
			sbc.Append("\t\t\t\tGet\r\n");
			sbc.Append("\t\t\t\t\tIf _rows Is Nothing Then\r\n");
			sbc.AppendFormat("\t\t\t\t\t\t_rows = New {0}(_table.Rows)\r\n", structureCollection);
			sbc.Append("\t\t\t\t\tEnd If\r\n");
			sbc.Append("\t\t\t\t\t_rows.Reset()\r\n");
			sbc.Append("\t\t\t\t\tReturn _rows\r\n");
			sbc.Append("\t\t\t\tEnd Get\r\n");
			sbc.Append("\t\t\tEnd Property\r\n\r\n");

			// Item is the default property, so callers can index the table directly; each call
			// wraps the row in a new structure object.
			sbc.AppendFormat("\t\t\tDefault Public ReadOnly Property Item(ByVal index As Integer) As {0}\r\n", structureName);
			sbc.Append("\t\t\t\tGet\r\n");
			sbc.AppendFormat("\t\t\t\t\tReturn New {0}(DirectCast(_table(index), RFCStructure))\r\n", structureName);
			sbc.Append("\t\t\t\tEnd Get\r\n");
			sbc.Append("\t\t\tEnd Property\r\n\r\n");

			// Columns and FixedLength follow the same rules as in WriteTableCSharp.
			sbc.Append("\t\t\tPublic Sub New()\r\n");
			sbc.Append("\t\t\t\t_table = New RFCTable()\r\n");
			foreach (StructureFieldDefinition field in structureFields)
			{
				int offset;
				if (!int.TryParse(field.Offset, out offset) || offset < 0)
				{
					offset = 0;
				}
				sbc.AppendFormat("\t\t\t\t_table.Columns.Add(\"{0}\", {1}, {2}, RFCTYPE.{3}, {4})\r\n", field.Name, field.Length, field.Decimals, field.RFCType.ToUpper(), offset.ToString());
			}
			if (!string.IsNullOrEmpty(fixedLength))
			{
				sbc.AppendFormat("\t\t\t\t_table.Columns.FixedLength = {0}\r\n", fixedLength);
			}
			sbc.Append("\t\t\tEnd Sub\r\n\r\n");

			sbc.Append("\t\t\tPublic Sub New(ByVal table As RFCTable)\r\n");
			sbc.Append("\t\t\t\t_table = table \r\n");
			sbc.Append("\t\t\tEnd Sub\r\n\r\n");

			// AddRow appends a row and returns it wrapped; unlike WriteTableCSharp, no Add that
			// copies an existing structure is generated here.
			sbc.AppendFormat("\t\t\tPublic Function AddRow() As {0}\r\n", structureName);
			sbc.AppendFormat("\t\t\t\tReturn New {0}(_table.AddRow())\r\n", structureName);
			sbc.Append("\t\t\tEnd Function\r\n\r\n");

			// The typed GetEnumerator returns Rows, the cached collection reset to -1, which acts
			// as its own enumerator.
			sbc.AppendFormat("\t\t\tFunction GetEnumerator() As IEnumerator(Of {0}) Implements IEnumerable(Of {0}).GetEnumerator\r\n", structureName);
			sbc.Append("\t\t\t\tReturn Rows.GetEnumerator()\r\n");
			sbc.Append("\t\t\tEnd Function\r\n\r\n");

			sbc.Append("\t\t\tFunction GetEnumerator2() As IEnumerator Implements IEnumerable.GetEnumerator\r\n");
			sbc.Append("\t\t\t\tThrow New NotSupportedException()\r\n");
			sbc.Append("\t\t\tEnd Function\r\n");

			sbc.AppendLine();

			sbc.AppendLine("#Region \"IListSource Members\"");

			sbc.AppendLine();

			sbc.AppendLine("\t\t\tPublic ReadOnly Property ContainsListCollection() As Boolean Implements IListSource.ContainsListCollection");
			sbc.AppendLine("\t\t\t\tGet");
			sbc.AppendLine("\t\t\t\t\tReturn True");
			sbc.AppendLine("\t\t\t\tEnd Get");
			sbc.AppendLine("\t\t\tEnd Property");

			sbc.AppendLine();

			sbc.AppendLine("\t\t\tPublic Function GetList() As IList Implements IListSource.GetList");
			sbc.AppendLine();
			sbc.AppendFormat("\t\t\t\tDim list As List(Of {0}) = New List(Of {0})()", structureName).AppendLine();
			// GetList copies every row into a new List by walking the enumerator returned from
			// Rows.
			sbc.AppendFormat("\t\t\t\tDim e As IEnumerator(Of {0}) = DirectCast(Rows.GetEnumerator(), IEnumerator(Of {0}))", structureName).AppendLine();

			sbc.AppendLine();

			sbc.AppendLine("\t\t\t\tIf e IsNot Nothing Then");
			sbc.AppendLine("\t\t\t\t\tWhile e.MoveNext()");
			sbc.AppendLine("\t\t\t\t\t\tlist.Add(e.Current)");
			sbc.AppendLine("\t\t\t\t\tEnd While");
			sbc.AppendLine("\t\t\t\tEnd If");

			sbc.AppendLine();

			sbc.AppendLine("\t\t\t\tReturn list");
			sbc.AppendLine();
			sbc.AppendLine("\t\t\tEnd Function");
			sbc.AppendLine();
			sbc.AppendLine("#End Region");

			sbc.AppendLine();

			sbc.Append("\t\tEnd Class\r\n");

			WriteStructureVisualBasic(sbc, structureName, structureFields);

			// The collection keeps _position as its cursor, starting at -1. MoveNext increments
			// before comparing with Count, and Current returns Me(_position), which wraps
			// _collection(_position).
			sbc.AppendFormat("\r\n\t\tPublic Class {0}\r\n", structureCollection);
			sbc.AppendFormat("\t\t\tImplements IEnumerator(Of {0}), IEnumerable(Of {0}), IListSource\r\n\r\n", structureName);
			sbc.Append("\t\t\tDim _collection As RFCStructureCollection\r\n");
			sbc.Append("\t\t\tDim _position As Integer\r\n\r\n");

			sbc.AppendFormat("\t\t\tPublic ReadOnly Property Current() As {0} Implements IEnumerator(Of {0}).Current\r\n", structureName);
			sbc.Append("\t\t\t\tGet\r\n");
			sbc.Append("\t\t\t\t\tReturn Me(_position)\r\n");
			sbc.Append("\t\t\t\tEnd Get\r\n");
			sbc.Append("\t\t\tEnd Property\r\n\r\n");

			sbc.Append("\t\t\tPublic ReadOnly Property Current2() As Object Implements IEnumerator.Current\r\n");
			sbc.Append("\t\t\t\tGet\r\n");
			sbc.Append("\t\t\t\t\tThrow New NotSupportedException()\r\n");
			sbc.Append("\t\t\t\tEnd Get\r\n");
			sbc.Append("\t\t\tEnd Property\r\n\r\n");

			sbc.Append("\t\t\tDefault Public ReadOnly Property Item(ByVal index As Integer) As " + structureName + "\r\n");
			sbc.Append("\t\t\t\tGet\r\n");
			sbc.AppendFormat("\t\t\t\t\tReturn New {0}(_collection(index))\r\n", structureName);
			sbc.Append("\t\t\t\tEnd Get\r\n");
			sbc.Append("\t\t\tEnd Property\r\n\r\n");

			sbc.AppendFormat("\t\t\tPublic Sub New (ByVal collection As RFCStructureCollection)\r\n");
			sbc.Append("\t\t\t\t_collection = collection\r\n");
			sbc.Append("\t\t\t\t_position = -1\r\n");
			sbc.Append("\t\t\tEnd Sub\r\n\r\n");

			sbc.AppendFormat("\t\t\tPublic Function GetEnumerator() As IEnumerator(Of {0}) Implements IEnumerable(Of {0}).GetEnumerator\r\n", structureName);
			sbc.Append("\t\t\t\tReturn Me\r\n");
			sbc.Append("\t\t\tEnd Function\r\n\r\n");

			sbc.Append("\t\t\tPublic Function GetEnumerator2() As IEnumerator Implements IEnumerable.GetEnumerator\r\n");
			sbc.Append("\t\t\t\t\tThrow New NotSupportedException()\r\n");
			sbc.Append("\t\t\tEnd Function\r\n\r\n");

			sbc.Append("\t\t\tPublic Function MoveNext() As Boolean Implements IEnumerator.MoveNext\r\n");
			sbc.Append("\t\t\t\t_position += 1\r\n");
			sbc.Append("\t\t\t\tReturn _position < _collection.Count\r\n");
			sbc.Append("\t\t\tEnd Function\r\n\r\n");

			sbc.Append("\t\t\tPublic Sub Reset() Implements IEnumerator.Reset\r\n");
			sbc.Append("\t\t\t\t_position = -1\r\n");
			sbc.Append("\t\t\tEnd Sub\r\n\r\n");

			sbc.Append("\t\t\tPublic Sub Dispose() Implements IDisposable.Dispose\r\n");
			sbc.Append("\t\t\tEnd Sub\r\n\r\n");

			// Add appends a row through the RFCStructureCollection and returns it wrapped.
			sbc.AppendFormat("\t\t\tPublic Function Add() As {0}\r\n", structureName);
			sbc.AppendFormat("\t\t\t\tReturn New {0}(_collection.Add())\r\n", structureName);
			sbc.Append("\t\t\tEnd Function\r\n\r\n");

			sbc.AppendLine();

			sbc.AppendLine("#Region \"IListSource Members\"");

			sbc.AppendLine();

			sbc.AppendLine("\t\t\tPublic ReadOnly Property ContainsListCollection() As Boolean Implements IListSource.ContainsListCollection");
			sbc.AppendLine("\t\t\t\tGet");
			sbc.AppendLine("\t\t\t\t\tReturn True");
			sbc.AppendLine("\t\t\t\tEnd Get");
			sbc.AppendLine("\t\t\tEnd Property");

			sbc.AppendLine();

			sbc.AppendLine("\t\t\tPublic Function GetList() As IList Implements IListSource.GetList");
			sbc.AppendLine();
			sbc.AppendFormat("\t\t\t\tDim list As List(Of {0}) = New List(Of {0})()", structureName).AppendLine();
			// GetList walks GetEnumerator, which is Me, so it moves the shared _position; the
			// cursor stays at Count afterwards until Reset is called.
			sbc.AppendFormat("\t\t\t\tDim e As IEnumerator(Of {0}) = GetEnumerator()", structureName).AppendLine();

			sbc.AppendLine();

			sbc.AppendLine("\t\t\t\tIf e IsNot Nothing Then");
			sbc.AppendLine("\t\t\t\t\tWhile e.MoveNext()");
			sbc.AppendLine("\t\t\t\t\t\tlist.Add(e.Current)");
			sbc.AppendLine("\t\t\t\t\tEnd While");
			sbc.AppendLine("\t\t\t\tEnd If");

			sbc.AppendLine();

			sbc.AppendLine("\t\t\t\tReturn list");
			sbc.AppendLine();
			sbc.AppendLine("\t\t\tEnd Function");

			sbc.AppendLine();

			sbc.AppendLine("#End Region");

			sbc.AppendLine();

			sbc.Append("\t\tEnd Class\r\n");
		}

		#endregion

		#region To XML

		/// <summary>
		/// 
		/// Writes a function definition to an XML writer.
		/// 
		/// </summary>
		/// <param name="writer">The XML writer to which the XML will be written.</param>
		public void ToXml(XmlWriter writer)
		{
			// Writes one function element with id, name, methodName, accessModifier and
			// description attributes. Four container elements follow in the order imports,
			// exports, changings and tables, each filled by the children's own ToXml. Create reads
			// import, export, changing and table nodes under those same containers.
			writer.WriteStartElement("function");

			writer.WriteAttributeString("id", this.Id);
			writer.WriteAttributeString("name", this.Name);
			writer.WriteAttributeString("methodName", this.MethodName);
			writer.WriteAttributeString("accessModifier", this.AccessModifier);
			writer.WriteAttributeString("description", this.Description);

			// Imports
			writer.WriteStartElement("imports");
			{
				// An empty list still produces its container element, just with no children.
				foreach (ImportDefinition i in this.Imports)
				{
					i.ToXml(writer);
				}
			}
			writer.WriteEndElement();

			// Exports
			writer.WriteStartElement("exports");
			{
				foreach (ExportDefinition item in this.Exports)
				{
					item.ToXml(writer);
				}
			}
			writer.WriteEndElement();

			// Changings
			writer.WriteStartElement("changings");
			{
				foreach (ChangingDefinition item in this.Changings)
				{
					item.ToXml(writer);
				}
			}
			writer.WriteEndElement();

			// Tables
			writer.WriteStartElement("tables");
			{
				foreach (FTableDefinition item in this.Tables)
				{
					item.ToXml(writer);
				}
			}
			writer.WriteEndElement();

			writer.WriteEndElement();
		}

		/// <summary>
		/// 
		/// Gets the XML representation of this object.
		/// 
		/// </summary>
		/// <returns>The XML representation of this definition.</returns>
		public string ToXml()
		{
			// A StringWriter collects the text, and Formatting.Indented makes the XmlTextWriter
			// indent nested elements.
			var sw = new System.IO.StringWriter();
			var writer = new XmlTextWriter(sw);
			writer.Formatting = Formatting.Indented;
			this.ToXml(writer);
			return sw.ToString();
		}

		/// <summary>
		/// 
		/// Creates a function definition from the specified XML.
		/// 
		/// </summary>
		/// <param name="xml">The XML used to create the new function definition.</param>
		/// <returns>A new instance of an <see cref="FunctionDefinition"/> class.</returns>
		public static FunctionDefinition Create(string xml)
		{
			// LoadXml parses the whole string and throws XmlException on malformed XML. The root
			// element is then treated as the function element itself.
			var doc = new XmlDocument();
			doc.LoadXml(xml);
			return Create(doc.DocumentElement);
		}

		/// <summary>
		/// 
		/// Creates a function definition from the specified XML node.
		/// 
		/// </summary>
		/// <param name="node">The XML <see cref="XmlNode"/> used to create the new function definition.</param>
		/// <returns>A new instance of an <see cref="FunctionDefinition"/> class.</returns>
		public static FunctionDefinition Create(XmlNode node)
		{
			// Missing attributes fall back to defaults: a new Guid in N format, 32 hex digits with
			// no hyphens, for id; public for accessModifier; and an empty string for description.
			// name and methodName use the Helper.GetXmlAttributeValue overload without a default.
			var item = new FunctionDefinition(
				Helper.GetXmlAttributeValue(node, "id", Guid.NewGuid().ToString("N")),
				Helper.GetXmlAttributeValue(node, "name"),
				Helper.GetXmlAttributeValue(node, "methodName"),
				Helper.GetXmlAttributeValue(node, "accessModifier", "public"),
				Helper.GetXmlAttributeValue(node, "description", string.Empty));

			// SelectNodes with a relative path finds elements only below this node, in document
			// order, so the lists keep the order in which ToXml wrote them. A missing container
			// yields no children.
			foreach (XmlNode child in node.SelectNodes("imports/import"))
			{
				item.Imports.Add(ImportDefinition.Create(child));
			}

			foreach (XmlNode child in node.SelectNodes("exports/export"))
			{
				item.Exports.Add(ExportDefinition.Create(child));
			}

			foreach (XmlNode child in node.SelectNodes("changings/changing"))
			{
				item.Changings.Add(ChangingDefinition.Create(child));
			}

			foreach (XmlNode child in node.SelectNodes("tables/table"))
			{
				item.Tables.Add(FTableDefinition.Create(child));
			}

			// The result holds whatever parameters the XML listed; an element with no containers
			// gives a function with four empty lists.
			return item;
		}

		#endregion
	}
}
