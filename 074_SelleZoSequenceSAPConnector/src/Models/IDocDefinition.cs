/*
 * Describes one IDoc and turns that description into generated C# or Visual Basic source, or into
 * XML and back. The IDoc carries a type, an optional enhancement, the name and access modifier of
 * the class to generate, a description and a tree of segment definitions. ToCSharp and
 * ToVisualBasic first write the IDoc class, with one typed list per top-level segment, and then
 * write the segment classes by recursing through WriteSegmentCSharp or WriteSegmentVisualBasic. In
 * the generated code, UpdateSegmentList copies the typed lists into the base Segments collection
 * before a send or save, and Load copies a freshly loaded Segments back into the typed lists, so
 * the two views must be synchronised in that order. GetUsedObjectNames walks only the selected
 * segments to list the class names the IDoc needs, while ToXml and Create write and read the same
 * element and attribute names.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SelleZo.Sequence.SAPConnector.Utility;
using System.Xml;
using SelleZo.Sequence.SAPConnector.Generator;

namespace SelleZo.Sequence.SAPConnector.Models
{
    /// <summary>
    /// Definition of IDocs.
    /// </summary>
    class IDocDefinition : DefinitionBase
    {
        #region Read/Write Properties
        /// <summary>
        /// IDoc type name.
        /// Not the same as class name.
        /// </summary>
        public string IDocType;

        /// <summary>
        /// Enhancement.
        /// </summary>
        public string Enhancement;

        /// <summary>
        /// Name/Id of class that will be generated.
        /// </summary>
        public string ClassName;

        /// <summary>
        /// Public or internal access modifier.
        /// </summary>
        public string AccessModifier;
        #endregion

        #region Implementation of DefinitionBase<IDocDefinition>
        /// <summary>
        /// Name of this IDoc.
        /// </summary>
        public override string Name
        {
            // Name is only a view of ClassName, so reading or writing either one changes both, and
            // renaming the definition through Name renames the generated class.
            get
            {
                return ClassName;
            }
            set
            {
                ClassName = value;
            }
        }
        /// <summary>
        /// Description of this IDoc.
        /// </summary>
        public override string Description
        {
            // Description is written as the XML doc comment above the generated class and as a
            // CDATA child element by ToXml.
            get;
            set;
        }
        /// <summary>
        /// Type of definition.
        /// </summary>
        public override DefinitionType Type
        {
            // The definition type is fixed, and there is no setter.
            get
            {
                // Every IDocDefinition reports DefinitionType.IDoc, whatever its fields hold.
                return DefinitionType.IDoc;
            }
        }
        #endregion

        /// <summary>
        /// List of segments.
        /// </summary>
        public List<IDocSegmentDefinition> Segments = new List<IDocSegmentDefinition>();

        /// <summary>
        /// Constructor.
        /// </summary>
        public IDocDefinition()
            : base()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public IDocDefinition(string id, string iDocType, string enhancement, string className, string accessModifier, string description)
            : base(id)
        {
            // Values are stored exactly as given, with no checks. ToCSharp later calls ToLower on
            // AccessModifier, so a null access modifier only fails once C# is generated.
            IDocType = iDocType;
            Enhancement = enhancement;
            ClassName = className;
            AccessModifier = accessModifier;
            Description = description;
        }

        /// <summary>
        /// Returns list of used ABAP structures used by this IDoc.
        /// </summary>
        /// <returns>List of ABAP structure names.</returns>
        public List<string> GetUsedABAPStructureNames()
        {
            // A new empty list is returned on every call, so a caller may add to it without
            // affecting later calls.
            List<string> objectNames = new List<string>();

            //ABAP structures are not used by IDocs.

            return objectNames;
        }

        /// <summary>
        /// Returns list of object names used by this IDoc.
        /// </summary>
        /// <returns>List of object names.</returns>
        public List<string> GetUsedObjectNames()
        {
            // The names are collected in depth-first order, with the IDoc class first. For
            // example, IDoc class Order with a selected segment of class SegA, which has a
            // selected child of class SegB and an unselected child of class SegC, gives Order,
            // SegA, SegB.
            List<string> objectNames = new List<string>();

            // The IDoc's own class name is added even when no segment is selected, so the list is
            // never empty. Duplicates are not removed, so two segments sharing a class name add it
            // twice.
            objectNames.Add(ClassName);

            // Segments are visited in definition order, which fixes the order of the returned
            // names.
            foreach (IDocSegmentDefinition isd in Segments)
            {
                // An unselected top-level segment is never passed on, so its whole subtree is
                // skipped here, even descendants that are themselves selected.
                if (Convert.ToBoolean(isd.Selected))
                    GetUsedSegmentNames(isd, objectNames);
            }

            return objectNames;
        }

        /// <summary>
        /// Adds the class names of the selected segments to the list.
        /// </summary>
        /// <param name="isd">Current IDoc segment.</param>
        /// <param name="objectNames">List of object names.</param>
        public void GetUsedSegmentNames(IDocSegmentDefinition isd, List<string> objectNames)
        {
            // This check only guards the add. The loop below still runs, so a direct call on an
            // unselected segment adds none of its own name but still collects its selected
            // children.
            if (Convert.ToBoolean(isd.Selected))
            {
                objectNames.Add(isd.ClassName);
            }

            // Each child is recursed into only when selected, so the walk stops at the first
            // unselected segment on every branch. The parent's name is always added before its
            // children's names.
            foreach (IDocSegmentDefinition seg in isd.ChildSegments)
            {
                if (Convert.ToBoolean(seg.Selected))
                    GetUsedSegmentNames(seg, objectNames);
            }
        }

        #region C# Methods
        /// <summary>
        /// Creates this IDoc definition in CSharp.
        /// </summary>
        /// <param name="reuseClasses">Whether already generated classes are reused.</param>
        /// <param name="definitions">All definitions.</param>
        /// <param name="generatedObjectMap">Map of generated objects.</param>
        /// <returns>Generated code.</returns>
        internal string ToCSharp(bool reuseClasses, Definitions definitions, Dictionary<string, string> generatedObjectMap)
        {
            // The output uses fixed indentation: two tabs for class declarations, three for
            // members and four for statements. Line ends inside the generated code are written as
            // CR LF.
            StringBuilder sbc = new StringBuilder();

            // The IDoc description becomes a summary doc comment at class indentation.
            Utility.Helper.WriteXmlCommentForCSharp(sbc, Description, "\t\t");
            // The access modifier is lower-cased, so "Public" becomes "public". The generated
            // class always derives from Idoc.
            sbc.AppendFormat("\t\t{0} class {1} : Idoc", AccessModifier.ToLower(), ClassName).AppendLine();
            sbc.AppendLine("\t\t{");

            // One public list field is written for each top-level segment, whether or not it is
            // selected. GetReuseClass picks the element type from the segment's class name, the
            // reuse flag, the segment name and the generated object map. The same call is repeated
            // in every loop below, so the field type, the constructor initialiser and the loop
            // variable types all agree.
            foreach (IDocSegmentDefinition isd in Segments)
            {
                string segmentClass = Utility.Helper.GetReuseClass(isd.ClassName, reuseClasses, isd.Name, generatedObjectMap);
                sbc.Append("\t\t\t/// <summary>\r\n")
                    .AppendFormat("\t\t\t/// {0}\r\n", isd.Description)
                    .Append("\t\t\t/// </summary>\r\n")
                    .AppendFormat("\t\t\tpublic List<{0}> {1};\r\n\r\n", segmentClass, isd.CollectionName);
            }

            // The connection constructor chains to the parameterless one, so the segment lists and
            // IDOCTYP are set before Connection is assigned.
            sbc.AppendFormat("\t\t\tpublic {0}(R3Connection connection)\r\n", ClassName)
                .Append("\t\t\t: this()\r\n")
                .Append("\t\t\t{\r\n")
                .Append("\t\t\t\tConnection = connection;\r\n")
                .Append("\t\t\t}\r\n\r\n");

            // The parameterless constructor sets IDOCTYP and CIMTYP from the definition. A null or
            // empty enhancement produces CIMTYP = "".
            sbc.AppendFormat("\t\t\tpublic {0}()\r\n", ClassName)
                .Append("\t\t\t{\r\n")
                .AppendFormat("\t\t\t\tIDOCTYP = \"{0}\";\r\n", IDocType)
                .AppendFormat("\t\t\t\tCIMTYP  = \"{0}\";\r\n\r\n", String.IsNullOrEmpty(Enhancement) ? string.Empty : Enhancement);

            // Each top-level list is created here, so UpdateSegmentList and Load never iterate a
            // null list, even on an IDoc made without a connection.
            foreach (IDocSegmentDefinition isd in Segments)
            {
                string segmentClass = Utility.Helper.GetReuseClass(isd.ClassName, reuseClasses, isd.Name, generatedObjectMap);
                sbc.AppendFormat("\t\t\t\t{0} = new List<{1}>();\r\n", isd.CollectionName, segmentClass);
            }

            sbc.Append("\t\t\t}\r\n");

            // UpdateSegmentList flattens the typed lists into the base Segments in definition
            // order, grouped by segment type. For example, with definitions A then B, and lists
            // [a1, a2] and [b1], Segments becomes [a1, a2, b1], even if the items were added as
            // a1, b1, a2.
            sbc.AppendLine("\r\n\t\t\tvoid UpdateSegmentList()")
                .Append("\t\t\t{\r\n");

            // Segments is cleared first, so sending or saving twice does not append the same
            // segments again.
            sbc.AppendLine("\t\t\t\tSegments.Clear();\r\n");

            foreach (IDocSegmentDefinition isd in Segments)
            {
                string segmentClass = Utility.Helper.GetReuseClass(isd.ClassName, reuseClasses, isd.Name, generatedObjectMap);
                // Each segment rebuilds its own child list before it is added, so the whole tree
                // under it is current when the base class reads it.
                sbc.AppendFormat("\t\t\t\tforeach({0} segment in {1})\r\n", segmentClass, isd.CollectionName)
                    .Append("\t\t\t\t{\r\n")
                    .Append("\t\t\t\t\tsegment.UpdateChildSegmentList();\r\n")
                    .Append("\t\t\t\t\tSegments.Add(segment);\r\n")
                    .Append("\t\t\t\t}\r\n\r\n");
            }

            sbc.Append("\t\t\t}\r\n");

            // Load is the reverse of UpdateSegmentList. It sorts the base Segments, filled by a
            // base load method, into the typed lists by segment name.
            sbc.AppendLine("\r\n\t\t\tvoid Load()")
                .Append("\t\t\t{\r\n");

            //First clear all segment collections.
            foreach (IDocSegmentDefinition isd in Segments)
            {
                // The typed lists are cleared first, so a second load replaces the earlier content
                // instead of adding to it.
                sbc.AppendFormat("\t\t\t\t{0}.Clear();\r\n", isd.CollectionName);
            }

            // The base Segments keep their loaded order, so the items inside each typed list
            // follow the file order for that segment name.
            sbc.AppendLine().Append("\t\t\t\tforeach(IdocSegment segment in Segments)\r\n")
                .Append("\t\t\t\t{\r\n");

            foreach (IDocSegmentDefinition isd in Segments)
            {
                string segmentClass = Utility.Helper.GetReuseClass(isd.ClassName, reuseClasses, isd.Name, generatedObjectMap);
                // The local variable name is the lower-cased segment name, with "1" appended when
                // lower-casing changes nothing. For example, "E1EDK01" gives e1edk01, while "abc"
                // gives abc1.
                string variableName = isd.Name.ToLower();
                if (variableName == isd.Name)
                    variableName = variableName + "1";

                // Each name test ends in continue, so the if chain acts as an else-if chain. A
                // loaded segment whose name matches no definition stays in Segments but reaches no
                // typed list.
                sbc.AppendFormat("\t\t\t\t\tif(segment.SegmentName == \"{0}\")\r\n", isd.Name)
                    .Append("\t\t\t\t\t{\r\n")
                    .AppendFormat("\t\t\t\t\t\t{0} {1} = new {0}();\r\n", segmentClass, variableName)
                    .AppendFormat("\t\t\t\t\t\t{0}.LoadFromIdocSegment(segment);\r\n", variableName)
                    .AppendFormat("\t\t\t\t\t\t{0}.Add({1});\r\n", isd.CollectionName, variableName)
                    .Append("\t\t\t\t\t\tcontinue;\r\n")
                    .Append("\t\t\t\t\t}\r\n\r\n");
            }

            sbc.Append("\t\t\t\t}\r\n\r\n");

            sbc.Append("\t\t\t}\r\n");

            // Every send and save override opens the connection when Ping fails, then rebuilds the
            // segment list, then calls the base. The save overrides skip the connection when there
            // is none, so an IDoc made with the parameterless constructor can still be written to a
            // file. The base only sees segments that UpdateSegmentList has copied out of the typed
            // collections.
            sbc.AppendLine("\r\n\t\t\tpublic override void Send()")
                .Append("\t\t\t{\r\n")
                .Append("\t\t\t\tif(!Connection.Ping()) Connection.Open();\r\n\r\n")
                .Append("\t\t\t\tUpdateSegmentList();\r\n\r\n")
                .Append("\t\t\t\tbase.Send();\r\n")
                .Append("\t\t\t}\r\n");

            // SendAndWait follows the same steps as Send and passes the base result back
            // unchanged.
            sbc.AppendLine("\r\n\t\t\tpublic override bool SendAndWait()")
                .Append("\t\t\t{\r\n")
                .Append("\t\t\t\tif(!Connection.Ping()) Connection.Open();\r\n\r\n")
                .Append("\t\t\t\tUpdateSegmentList();\r\n\r\n")
                .Append("\t\t\t\treturn base.SendAndWait();\r\n")
                .Append("\t\t\t}\r\n");

            // The save overrides guard against a missing connection, while Send and SendAndWait
            // call Ping on Connection directly and need a connection.
            sbc.AppendLine("\r\n\t\t\tpublic override void SavePlainData(System.IO.StreamWriter writer)")
                .Append("\t\t\t{\r\n")
                .Append("\t\t\t\tif(Connection != null && !Connection.Ping()) Connection.Open();\r\n\r\n")
                .Append("\t\t\t\tUpdateSegmentList();\r\n\r\n")
                .Append("\t\t\t\tbase.SavePlainData(writer);\r\n")
                .Append("\t\t\t}\r\n");

            sbc.AppendLine("\r\n\t\t\tpublic override void SaveXMLData(string IdocFileName)")
                .Append("\t\t\t{\r\n")
                .Append("\t\t\t\tif(Connection != null && !Connection.Ping()) Connection.Open();\r\n\r\n")
                .Append("\t\t\t\tUpdateSegmentList();\r\n\r\n")
                .Append("\t\t\t\tbase.SaveXMLData(IdocFileName);\r\n")
                .Append("\t\t\t}\r\n");

            sbc.AppendLine("\r\n\t\t\tpublic override void SaveXMLData(string IdocFileName, string XMLEncoding)")
                .Append("\t\t\t{\r\n")
                .Append("\t\t\t\tif(Connection != null && !Connection.Ping()) Connection.Open();\r\n\r\n")
                .Append("\t\t\t\tUpdateSegmentList();\r\n\r\n")
                .Append("\t\t\t\tbase.SaveXMLData(IdocFileName, XMLEncoding);\r\n")
                .Append("\t\t\t}\r\n");

            sbc.AppendLine("\r\n\t\t\tpublic override void SaveXMLData(System.IO.TextWriter IdocFileTextWriter)")
                .Append("\t\t\t{\r\n")
                .Append("\t\t\t\tif(Connection != null && !Connection.Ping()) Connection.Open();\r\n\r\n")
                .Append("\t\t\t\tUpdateSegmentList();\r\n\r\n")
                .Append("\t\t\t\tbase.SaveXMLData(IdocFileTextWriter);\r\n")
                .Append("\t\t\t}\r\n");

            // The base load runs first and fills Segments, and only then does Load split them into
            // typed lists. In the other order, Load would read the segments from before the load.
            sbc.AppendLine("\r\n\t\t\tpublic override void LoadPlainData(System.IO.StreamReader strm)")
                .Append("\t\t\t{\r\n")
                .Append("\t\t\t\tbase.LoadPlainData(strm);\r\n\r\n")
                .Append("\t\t\t\tLoad();\r\n")
                .Append("\t\t\t}\r\n");

            // Both LoadXMLData overloads follow the same order: base load first, then Load.
            sbc.AppendLine("\r\n\t\t\tpublic override void LoadXMLData(string IdocFile)")
                .Append("\t\t\t{\r\n")
                .Append("\t\t\t\tbase.LoadXMLData(IdocFile);\r\n\r\n")
                .Append("\t\t\t\tLoad();\r\n")
                .Append("\t\t\t}\r\n");

            sbc.AppendLine("\r\n\t\t\tpublic override void LoadXMLData(System.IO.TextReader IdocFileTextReader)")
                .Append("\t\t\t{\r\n")
                .Append("\t\t\t\tbase.LoadXMLData(IdocFileTextReader);\r\n\r\n")
                .Append("\t\t\t\tLoad();\r\n")
                .Append("\t\t\t}\r\n");

            // The IDoc class is closed before any segment class is written, so segment classes are
            // emitted as its siblings, not nested inside it.
            sbc.AppendLine("\t\t}");
            // Only the top-level segments go through CanGenerateClass. Once a top-level class is
            // written, WriteSegmentCSharp writes its descendants' classes without that check.
            foreach (IDocSegmentDefinition isd in Segments)
                if (Utility.Helper.CanGenerateClass(isd.ClassName, reuseClasses, isd.Name, generatedObjectMap))
                    WriteSegmentCSharp(sbc, isd);

            // The result has no namespace or using lines, only the class declarations.
            return sbc.ToString();
        }

        /// <summary>
        /// Creates a segment portion of this IDoc definition in CSharp.
        /// </summary>
        /// <param name="sbc">StringBuilder where segment will be written.</param>
        /// <param name="isd">Segment to be printed.</param>
        private void WriteSegmentCSharp(StringBuilder sbc, IDocSegmentDefinition isd)
        {
            // A segment class derives from IdocSegment. Its body holds the child lists, the typed
            // properties, the constructor, UpdateChildSegmentList and LoadFromIdocSegment, in that
            // order.
            sbc.Append("\r\n\t\t/// <summary>\r\n")
                .AppendFormat("\t\t/// {0}\r\n", isd.Description)
                .Append("\t\t/// </summary>\r\n")
                .AppendFormat("\t\tpublic class {0} : IdocSegment", isd.ClassName)
                .AppendLine()
                .AppendLine("\t\t{");

            // The child list element types use each child's own ClassName directly, not
            // GetReuseClass as the top-level lists do.
            foreach (IDocSegmentDefinition childDefinition in isd.ChildSegments)
            {
                sbc.Append("\t\t\t/// <summary>\r\n")
                    .AppendFormat("\t\t\t/// {0}\r\n", childDefinition.Description)
                    .Append("\t\t\t/// </summary>\r\n")
                    .AppendFormat("\t\t\tpublic List<{0}> {1};\r\n\r\n", childDefinition.ClassName, childDefinition.CollectionName);
            }

            // Only selected fields get a typed property. The property reaches the stored value by
            // field name through Fields and casts it to the type from GetTypeNameCSharp.
            foreach (IDocSegmentFieldDefinition isfd in isd.Fields)
            {
                if (Convert.ToBoolean(isfd.Selected))
                {
                    // The same type name is used for the property type and for the cast in its
                    // getter, so the two always match.
                    string dataTypeName = Utility.Helper.GetTypeNameCSharp(isfd.DataType);

                    sbc.Append("\r\n\t\t\t/// <summary>\r\n")
                        .AppendFormat("\t\t\t/// {0}\r\n", isfd.Description)
                        .Append("\t\t\t/// </summary>\r\n")
                        .AppendFormat("\t\t\tpublic {0} {1}\r\n", dataTypeName, isfd.MemberName)
                        .AppendLine("\t\t\t{")
                        .AppendFormat("\t\t\t\tget {{ return ({0})Fields[\"{1}\"].FieldValue; }}\r\n", dataTypeName, isfd.Name)
                        .AppendFormat("\t\t\t\tset {{ Fields[\"{0}\"].FieldValue = value; }}\r\n", isfd.Name)
                        .AppendLine("\t\t\t}");
                }
            }

            // The constructor sets SegmentName to the definition's Name. That is the string the
            // generated Load and LoadFromIdocSegment compare against.
            sbc.AppendFormat("\t\t\tpublic {0}()\r\n", isd.ClassName)
                .Append("\t\t\t{\r\n");

            sbc.AppendFormat("\t\t\t\tSegmentName = \"{0}\";\r\n\r\n", isd.Name);

            // Every field is registered, whether selected or not, in definition order with its
            // length, offset and type. LoadFromIdocSegment copies values by index, so this order
            // must match the field order of the loaded segment.
            foreach (IDocSegmentFieldDefinition isfd in isd.Fields)
            {
                sbc.AppendFormat("\t\t\t\tFields.Add(\"{0}\", \"{1}\", {2}, {3}, \"{4}\", string.Empty);\r\n",
                    isfd.Name, isfd.Description, isfd.Length, isfd.Offset, isfd.Type);
            }

            sbc.AppendLine();

            // A default is assigned only when the field is selected, has a non-empty default and
            // CanConvertValueIntoDataType accepts it. Any other field keeps the value Fields.Add
            // gave it.
            foreach (IDocSegmentFieldDefinition isfd in isd.Fields)
            {
                if (Convert.ToBoolean(isfd.Selected) && !String.IsNullOrEmpty(isfd.Default) && Utility.Helper.CanConvertValueIntoDataType(isfd.DataType, isfd.Default))
                    sbc.AppendFormat("\t\t\t\tFields[\"{0}\"].FieldValue = {1};\r\n", isfd.Name, Utility.Helper.ConvertValueIntoDataTypeCSharp(isfd.DataType, isfd.Default));
            }

            sbc.AppendLine();

            // The child lists are created in the constructor, so UpdateChildSegmentList and
            // LoadFromIdocSegment can iterate them on a new instance.
            foreach (IDocSegmentDefinition childDefinition in isd.ChildSegments)
            {
                sbc.AppendFormat("\t\t\t\t{0} = new List<{1}>();\r\n", childDefinition.CollectionName, childDefinition.ClassName);
            }

            sbc.Append("\t\t\t}\r\n");

            // UpdateChildSegmentList does for a segment's children what UpdateSegmentList does for
            // the IDoc's top-level segments.
            sbc.AppendLine("\r\n\t\t\tpublic void UpdateChildSegmentList()")
                .Append("\t\t\t{\r\n")
                .Append("\t\t\t\tChildSegments.Clear();\r\n\r\n");

            // This recurses through the child classes, so one call on a top-level segment fills
            // ChildSegments for the whole subtree. ChildSegments is cleared first, so repeated
            // calls rebuild it.
            foreach (IDocSegmentDefinition childDefinition in isd.ChildSegments)
            {
                // The children are grouped by type in definition order, not in the order they were
                // added to the typed lists.
                sbc.AppendFormat("\t\t\t\tforeach({0} childSegment in {1})\r\n", childDefinition.ClassName, childDefinition.CollectionName)
                    .Append("\t\t\t\t{\r\n")
                    .Append("\t\t\t\t\tchildSegment.UpdateChildSegmentList();\r\n")
                    .Append("\t\t\t\t\tChildSegments.Add(childSegment);\r\n")
                    .Append("\t\t\t\t}\r\n\r\n");
            }

            sbc.Append("\t\t\t}\r\n");

            // LoadFromIdocSegment throws when the source segment has no fields. It then copies
            // values by position for this class's Fields.Count, so the source needs at least that
            // many fields, laid out in the same order.
            sbc.AppendLine("\r\n\t\t\tpublic void LoadFromIdocSegment(IdocSegment segment)")
                .Append("\t\t\t{\r\n")
                .Append("\t\t\t\tif(segment.Fields.Count == 0)\r\n")
                .Append("\t\t\t\t\tthrow new ERPException(\"IDoc scheme must be loaded first.\");\r\n\r\n")
                .Append("\t\t\t\tfor(int i = 0; i < Fields.Count; i++)\r\n")
                .Append("\t\t\t\t\tFields[i].FieldValue = segment.Fields[i].FieldValue;\r\n");

            // The child-loading part is generated only for segments with child definitions, so
            // leaf classes stop after the field copy.
            if (isd.ChildSegments.Count > 0)
            {
                sbc.AppendLine();

                //First clear all the segment collections.
                foreach (IDocSegmentDefinition segment in isd.ChildSegments)
                {
                    // The child lists are cleared first, so reloading into an existing instance
                    // replaces the children instead of adding to them.
                    sbc.AppendFormat("\t\t\t\t{0}.Clear();\r\n", segment.CollectionName);
                }

                // Each matched child calls its own LoadFromIdocSegment, so one call on a top-level
                // segment loads the whole subtree below it.
                sbc.AppendLine().Append("\t\t\t\tforeach(IdocSegment child in segment.ChildSegments)\r\n")
                    .Append("\t\t\t\t{\r\n");

                foreach (IDocSegmentDefinition childDefinition in isd.ChildSegments)
                {
                    // The same naming rule as in Load applies: lower-case the name, and append "1"
                    // when that changes nothing.
                    string variableName = childDefinition.Name.ToLower();
                    if (variableName == childDefinition.Name)
                        variableName = variableName + "1";

                    // As in Load, continue ends the match after the first hit, and child segments
                    // with unknown names are not copied into any typed list.
                    sbc.AppendFormat("\t\t\t\t\tif(child.SegmentName == \"{0}\")\r\n", childDefinition.Name)
                        .Append("\t\t\t\t\t{\r\n")
                        .AppendFormat("\t\t\t\t\t\t{0} {1} = new {0}();\r\n", childDefinition.ClassName, variableName)
                        .AppendFormat("\t\t\t\t\t\t{0}.LoadFromIdocSegment(child);\r\n", variableName)
                        .AppendFormat("\t\t\t\t\t\t{0}.Add({1});\r\n", childDefinition.CollectionName, variableName)
                        .Append("\t\t\t\t\t\tcontinue;\r\n")
                        .Append("\t\t\t\t\t}\r\n\r\n");
                }

                sbc.Append("\t\t\t\t}\r\n");
            }

            sbc.Append("\t\t\t}\r\n");

            sbc.AppendLine("\t\t}");

            // Child classes are written after their parent, depth first, with no CanGenerateClass
            // check. A definition that appears under two parents therefore has its class text
            // written twice.
            foreach (IDocSegmentDefinition childDefinition in isd.ChildSegments)
                WriteSegmentCSharp(sbc, childDefinition);
        }
        #endregion

        #region VisualBasic Methods
        /// <summary>
        /// Creates this IDoc definition in VisualBasic.
        /// </summary>
        /// <param name="reuseClasses">Whether already generated classes are reused.</param>
        /// <param name="definitions">All definitions.</param>
        /// <param name="generatedObjectMap">Map of generated objects.</param>
        /// <returns>Generated code.</returns>
        internal string ToVisualBasic(bool reuseClasses, Definitions definitions, Dictionary<string, string> generatedObjectMap)
        {
            // This builds the same class shape as ToCSharp, in Visual Basic syntax and with the
            // same indentation levels.
            StringBuilder sbc = new StringBuilder();

            Utility.Helper.WriteXmlCommentForVisualBasic(sbc, Description, "\t\t");
            // The access modifier goes through GetAccessModifierVisualBasic instead of being
            // lower-cased as in the C# path.
            sbc.AppendFormat("\t\t{0} Class {1}", Helper.GetAccessModifierVisualBasic(AccessModifier), ClassName).AppendLine();
            // Inherits must follow the Class line directly, so it is written before any member.
            sbc.Append("\t\t\tInherits Idoc\r\n\r\n");

            foreach (IDocSegmentDefinition isd in Segments)
            {
                string segmentClass = Utility.Helper.GetReuseClass(isd.ClassName, reuseClasses, isd.Name, generatedObjectMap);
                sbc.Append("\t\t\t''' <summary>\r\n")
                    .AppendFormat("\t\t\t''' {0}\r\n", isd.Description)
                    .Append("\t\t\t''' </summary>\r\n")
                    .AppendFormat("\t\t\tPublic {0} As List(Of {1})\r\n\r\n", isd.CollectionName, segmentClass);
            }

            // Me.New() runs first, so the lists and IDOCTYP are set before the connection is
            // stored.
            sbc.Append("\t\t\tPublic Sub New (ByVal connection As R3Connection)\r\n")
                .Append("\t\t\t\tMe.New()\r\n")
                .Append("\t\t\t\tMyBase.Connection = connection\r\n")
                .Append("\t\t\tEnd Sub\r\n\r\n");

            // As in C#, a missing enhancement produces CIMTYP = "".
            sbc.Append("\t\t\tPublic Sub New ()\r\n")
                .AppendFormat("\t\t\t\tIDOCTYP = \"{0}\"\r\n", IDocType)
                .AppendFormat("\t\t\t\tCIMTYP  = \"{0}\"\r\n\r\n", String.IsNullOrEmpty(Enhancement) ? string.Empty : Enhancement);

            // Each top-level list is created with the element type that GetReuseClass also gives
            // the field declaration.
            foreach (IDocSegmentDefinition isd in Segments)
            {
                string segmentClass = Utility.Helper.GetReuseClass(isd.ClassName, reuseClasses, isd.Name, generatedObjectMap);
                sbc.AppendFormat("\t\t\t\t{0} = New List(Of {1})()\r\n", isd.CollectionName, segmentClass);
            }

            sbc.Append("\t\t\tEnd Sub\r\n\r\n");

            // This writes the Visual Basic form of UpdateSegmentList: clear Segments, then append
            // each typed list in definition order after refreshing its children.
            sbc.AppendLine("\r\n\t\t\tSub UpdateSegmentList ()\r\n");
            sbc.AppendLine("\t\t\t\tSegments.Clear()\r\n");

            foreach (IDocSegmentDefinition isd in Segments)
            {
                string segmentClass = Utility.Helper.GetReuseClass(isd.ClassName, reuseClasses, isd.Name, generatedObjectMap);
                sbc.AppendFormat("\t\t\t\tFor Each segment As {0} In {1}\r\n", segmentClass, isd.CollectionName)
                    .Append("\t\t\t\t\tsegment.UpdateChildSegmentList()\r\n")
                    .Append("\t\t\t\t\tSegments.Add(segment)\r\n")
                    .Append("\t\t\t\tNext\r\n\r\n");
            }

            sbc.Append("\t\t\tEnd Sub\r\n\r\n");

            // This writes the Visual Basic form of Load: clear the typed lists, then sort Segments
            // into them by segment name.
            sbc.AppendLine("\r\n\t\t\tSub Load ()\r\n");

            //First clear all the segment collections.
            foreach (IDocSegmentDefinition isd in Segments)
            {
                sbc.AppendFormat("\t\t\t\t{0}.Clear()\r\n", isd.CollectionName);
            }

            // Every name test below sits inside this one For Each over the loaded segments.
            sbc.AppendLine().Append("\t\t\t\tFor Each segment As IdocSegment In Segments\r\n");

            foreach (IDocSegmentDefinition isd in Segments)
            {
                string segmentClass = Utility.Helper.GetReuseClass(isd.ClassName, reuseClasses, isd.Name, generatedObjectMap);
                string variableName = isd.Name.ToLower();
                if (variableName == isd.Name)
                    variableName = variableName + "1";

                // Continue For plays the role of the C# continue, so the first matching name wins.
                sbc.AppendFormat("\t\t\t\t\tIf segment.SegmentName = \"{0}\" Then\r\n", isd.Name)
                    .AppendFormat("\t\t\t\t\t\tDim {0} As {1} = New {1}()\r\n", variableName, segmentClass)
                    .AppendFormat("\t\t\t\t\t\t{0}.LoadFromIdocSegment(segment)\r\n", variableName)
                    .AppendFormat("\t\t\t\t\t\t{0}.Add({1})\r\n", isd.CollectionName, variableName)
                    .Append("\t\t\t\t\t\tContinue For\r\n")
                    .Append("\t\t\t\t\tEnd If\r\n\r\n");
            }

            sbc.Append("\t\t\t\tNext\r\n\r\n");

            sbc.Append("\t\t\tEnd Sub\r\n\r\n");

            // Send and SendAndWait open the connection without a Nothing check, as in the C#
            // output.
            sbc.AppendLine("\r\n\t\t\tPublic Overrides Sub Send()")
                .Append("\t\t\t\tIf Not Connection.Ping() Then\r\n")
                .Append("\t\t\t\t\tConnection.Open()\r\n")
                .Append("\t\t\t\tEnd If\r\n")
                .Append("\t\t\t\tUpdateSegmentList()\r\n")
                .Append("\t\t\t\tMyBase.Send()\r\n")
                .Append("\t\t\tEnd Sub\r\n");

            sbc.AppendLine("\r\n\t\t\tPublic Overrides Function SendAndWait() As Boolean")
                .Append("\t\t\t\tIf Not Connection.Ping() Then\r\n")
                .Append("\t\t\t\t\tConnection.Open()\r\n")
                .Append("\t\t\t\tEnd If\r\n")
                .Append("\t\t\t\tUpdateSegmentList()\r\n")
                .Append("\t\t\t\tReturn MyBase.SendAndWait()\r\n")
                .Append("\t\t\tEnd Function\r\n");

            // The three save overloads and SavePlainData skip the connection when it is Nothing,
            // so an IDoc made with New() can still be written out.
            sbc.AppendLine("\r\n\t\t\tPublic Overrides Sub SavePlainData(ByVal writer As System.IO.StreamWriter)")
                .Append("\t\t\t\tIf Connection IsNot Nothing AndAlso Not Connection.Ping() Then\r\n")
                .Append("\t\t\t\t\tConnection.Open()\r\n")
                .Append("\t\t\t\tEnd If\r\n")
                .Append("\t\t\t\tUpdateSegmentList()\r\n")
                .Append("\t\t\t\tMyBase.SavePlainData(writer)\r\n")
                .Append("\t\t\tEnd Sub\r\n");

            sbc.AppendLine("\r\n\t\t\tPublic Overrides Sub SaveXMLData(ByVal IdocFileName As String)")
                .Append("\t\t\t\tIf Connection IsNot Nothing AndAlso Not Connection.Ping() Then\r\n")
                .Append("\t\t\t\t\tConnection.Open()\r\n")
                .Append("\t\t\t\tEnd If\r\n")
                .Append("\t\t\t\tUpdateSegmentList()\r\n")
                .Append("\t\t\t\tMyBase.SaveXMLData(IdocFileName)\r\n")
                .Append("\t\t\tEnd Sub\r\n");

            sbc.AppendLine("\r\n\t\t\tPublic Overrides Sub SaveXMLData(ByVal IdocFileName As String, XMLEncoding As String)")
                .Append("\t\t\t\tIf Connection IsNot Nothing AndAlso Not Connection.Ping() Then\r\n")
                .Append("\t\t\t\t\tConnection.Open()\r\n")
                .Append("\t\t\t\tEnd If\r\n")
                .Append("\t\t\t\tUpdateSegmentList()\r\n")
                .Append("\t\t\t\tMyBase.SaveXMLData(IdocFileName, XMLEncoding)\r\n")
                .Append("\t\t\tEnd Sub\r\n");

            sbc.AppendLine("\r\n\t\t\tPublic Overrides Sub SaveXMLData(ByVal IdocFileTextWriter As System.IO.TextWriter)")
                .Append("\t\t\t\tIf Connection IsNot Nothing AndAlso Not Connection.Ping() Then\r\n")
                .Append("\t\t\t\t\tConnection.Open()\r\n")
                .Append("\t\t\t\tEnd If\r\n")
                .Append("\t\t\t\tUpdateSegmentList()\r\n")
                .Append("\t\t\t\tMyBase.SaveXMLData(IdocFileTextWriter)\r\n")
                .Append("\t\t\tEnd Sub\r\n");

            // The base load fills Segments before Load splits them, the same order as the C#
            // overrides.
            sbc.AppendLine("\r\n\t\t\tPublic Overrides Sub LoadPlainData(ByVal strm As System.IO.StreamReader)")
                .Append("\t\t\t\tMyBase.LoadPlainData(strm)\r\n")
                .Append("\t\t\t\tLoad()\r\n")
                .Append("\t\t\tEnd Sub\r\n");

            sbc.AppendLine("\r\n\t\t\tPublic Overrides Sub LoadXMLData(ByVal IdocFile As String)")
                .Append("\t\t\t\tMyBase.LoadXMLData(IdocFile)\r\n")
                .Append("\t\t\t\tLoad()\r\n")
                .Append("\t\t\tEnd Sub\r\n");

            sbc.AppendLine("\r\n\t\t\tPublic Overrides Sub LoadXMLData(ByVal IdocFileTextReader As System.IO.TextReader)")
                .Append("\t\t\t\tMyBase.LoadXMLData(IdocFileTextReader)\r\n")
                .Append("\t\t\t\tLoad()\r\n")
                .Append("\t\t\tEnd Sub\r\n");

            // The IDoc class closes before the segment classes are written, so they become its
            // siblings.
            sbc.Append("\t\tEnd Class\r\n");

            // As in C#, only the top-level segments are filtered through CanGenerateClass.
            foreach (IDocSegmentDefinition isd in Segments)
                if (Utility.Helper.CanGenerateClass(isd.ClassName, reuseClasses, isd.Name, generatedObjectMap))
                    WriteSegmentVisualBasic(sbc, isd);

            return sbc.ToString();
        }

        /// <summary>
        /// Creates a segment portion of this IDoc definition in VisualBasic.
        /// </summary>
        /// <param name="sbc">StringBuilder where segment will be written.</param>
        /// <param name="isd">Segment to be printed.</param>
        private void WriteSegmentVisualBasic(StringBuilder sbc, IDocSegmentDefinition isd)
        {
            // Inherits IdocSegment is written straight after the Class line, ahead of any member,
            // so that it comes first.
            sbc.Append("\r\n\t\t''' <summary>\r\n")
                .AppendFormat("\t\t''' {0}\r\n", isd.Description)
                .Append("\t\t''' </summary>\r\n")
                .AppendFormat("\t\tPublic Class {0}", isd.ClassName)
                .AppendLine()
                .Append("\t\t\tInherits IdocSegment")
                .AppendLine();

            // The child list element types use each child's ClassName directly.
            foreach (IDocSegmentDefinition childDefinition in isd.ChildSegments)
            {
                sbc.Append("\r\n\t\t\t''' <summary>\r\n")
                    .AppendFormat("\t\t\t''' {0}\r\n", childDefinition.Description)
                    .Append("\t\t\t''' </summary>\r\n")
                    .AppendFormat("\t\t\tPublic {0} As List(Of {1})\r\n\r\n", childDefinition.CollectionName, childDefinition.ClassName);
            }

            // Only selected fields become properties. The getter uses DirectCast to the type from
            // GetTypeNameVisualBasic, and the setter stores the value by field name.
            foreach (IDocSegmentFieldDefinition isfd in isd.Fields)
            {
                if (Convert.ToBoolean(isfd.Selected))
                {
                    string dataTypeName = Utility.Helper.GetTypeNameVisualBasic(isfd.DataType);

                    sbc.Append("\r\n\t\t\t''' <summary>\r\n")
                        .AppendFormat("\t\t\t''' {0}\r\n", isfd.Description)
                        .Append("\t\t\t''' </summary>\r\n")
                        .AppendFormat("\t\t\tPublic Property {0}() As {1}\r\n", isfd.MemberName, dataTypeName)
                        .Append("\t\t\t\tGet\r\n")
                        .AppendFormat("\t\t\t\t\tReturn DirectCast(Fields(\"{0}\").FieldValue, {1})\r\n", isfd.Name, dataTypeName)
                        .Append("\t\t\t\tEnd Get\r\n")
                        .Append("\t\t\t\tSet\r\n")
                        .AppendFormat("\t\t\t\t\tFields(\"{0}\").FieldValue = value\r\n", isfd.Name)
                        .Append("\t\t\t\tEnd Set\r\n")
                        .Append("\t\t\tEnd Property\r\n\r\n");
                }
            }

            // The constructor sets SegmentName, registers every field, applies the defaults and
            // creates the child lists, in that order.
            sbc.Append("\t\t\tPublic Sub New ()\r\n");

            sbc.AppendFormat("\t\t\t\tSegmentName = \"{0}\"\r\n\r\n", isd.Name);

            // All fields are registered in definition order, which the index-based copy in
            // LoadFromIdocSegment depends on.
            foreach (IDocSegmentFieldDefinition isfd in isd.Fields)
            {
                sbc.AppendFormat("\t\t\t\tFields.Add(\"{0}\", \"{1}\", {2}, {3}, \"{4}\", String.Empty)\r\n",
                    isfd.Name, isfd.Description, isfd.Length, isfd.Offset, isfd.Type);
            }

            sbc.AppendLine();

            // Defaults follow the same three conditions as the C# path: selected, not empty and
            // convertible.
            foreach (IDocSegmentFieldDefinition isfd in isd.Fields)
            {
                if (Convert.ToBoolean(isfd.Selected) && !String.IsNullOrEmpty(isfd.Default) && Utility.Helper.CanConvertValueIntoDataType(isfd.DataType, isfd.Default))
                    sbc.AppendFormat("\t\t\t\tFields(\"{0}\").FieldValue = {1}\r\n", isfd.Name, Utility.Helper.ConvertValueIntoDataTypeVisualBasic(isfd.DataType, isfd.Default));
            }

            sbc.AppendLine();

            // The child lists exist once construction finishes, so the later loops never see
            // Nothing.
            foreach (IDocSegmentDefinition childDefinition in isd.ChildSegments)
            {
                sbc.AppendFormat("\t\t\t\t{0} = New List(Of {1})()\r\n", childDefinition.CollectionName, childDefinition.ClassName);
            }

            sbc.Append("\t\t\tEnd Sub\r\n\r\n");

            // The child lists are flattened in definition order, and each child refreshes its own
            // subtree first.
            sbc.AppendLine("\r\n\t\t\tPublic Sub UpdateChildSegmentList()");
            sbc.Append("\t\t\t\tChildSegments.Clear()\r\n");

            foreach (IDocSegmentDefinition childDefinition in isd.ChildSegments)
            {
                sbc.AppendFormat("\t\t\t\tFor Each childSegment As {0} In {1}\r\n", childDefinition.ClassName, childDefinition.CollectionName)
                    .Append("\t\t\t\t\tchildSegment.UpdateChildSegmentList()\r\n")
                    .Append("\t\t\t\t\tChildSegments.Add(childSegment)\r\n")
                    .Append("\t\t\t\tNext\r\n");
            }

            sbc.Append("\t\t\tEnd Sub\r\n\r\n");

            // LoadFromIdocSegment in Visual Basic keeps the same guard and index-based copy as the
            // C# version.
            sbc.AppendLine("\r\n\t\t\tPublic Sub LoadFromIdocSegment(ByVal segment As IdocSegment)");

            sbc.Append("\t\t\t\tIf segment.Fields.Count = 0 Then\r\n")
                .Append("\t\t\t\t\tThrow New ERPException(\"IDoc scheme must be loaded first.\")\r\n")
                .Append("\t\t\t\tEnd If\r\n\r\n");

            // The loop bound 0 To Fields.Count - 1 is inclusive, so it covers the same indexes as
            // the C# i < Fields.Count.
            sbc.Append("\t\t\t\tFor i As Integer = 0 To Fields.Count - 1\r\n")
                .Append("\t\t\t\t\tFields(i).FieldValue = segment.Fields(i).FieldValue\r\n")
                .Append("\t\t\t\tNext\r\n");

            // The child-loading code is generated only when this segment has child definitions.
            if (isd.ChildSegments.Count > 0)
            {
                sbc.AppendLine();

                //First clear all the segment collections.
                foreach (IDocSegmentDefinition segment in isd.ChildSegments)
                {
                    sbc.AppendFormat("\t\t\t\t{0}.Clear()\r\n", segment.CollectionName);
                }

                // Each child of the source segment is matched by name and loaded recursively into
                // a new typed instance.
                sbc.AppendLine().Append("\t\t\t\tFor Each child As IdocSegment In segment.ChildSegments\r\n");

                foreach (IDocSegmentDefinition childDefinition in isd.ChildSegments)
                {
                    // The same naming rule applies: lower-case the name, and append "1" when
                    // nothing changes.
                    string variableName = childDefinition.Name.ToLower();
                    if (variableName == childDefinition.Name)
                        variableName = variableName + "1";

                    sbc.AppendFormat("\t\t\t\t\tIf child.SegmentName = \"{0}\"\r\n", childDefinition.Name)
                        .AppendFormat("\t\t\t\t\t\tDim {0} As {1} = New {1}()\r\n", variableName, childDefinition.ClassName)
                        .AppendFormat("\t\t\t\t\t\t{0}.LoadFromIdocSegment(child)\r\n", variableName)
                        .AppendFormat("\t\t\t\t\t\t{0}.Add({1})\r\n", childDefinition.CollectionName, variableName)
                        .Append("\t\t\t\t\t\tContinue For\r\n")
                        .Append("\t\t\t\t\tEnd If\r\n\r\n");
                }

                sbc.Append("\t\t\t\tNext\r\n");
            }

            sbc.Append("\t\t\tEnd Sub\r\n\r\n");

            sbc.Append("\t\tEnd Class\r\n");

            // Descendant classes are written depth first after their parent, with no reuse check.
            foreach (IDocSegmentDefinition childDefinition in isd.ChildSegments)
                WriteSegmentVisualBasic(sbc, childDefinition);
        }
        #endregion

        #region XML Methods
        /// <summary>
        /// Writes this IDocDefinition as an XML element.
        /// </summary>
        /// <param name="writer">XmlWriter where the element will be written.</param>
        public void ToXml(XmlWriter writer)
        {
            // The layout is an idoc element with five attributes, a description child holding
            // CDATA and a segments child with one element per segment. Create reads back these
            // same names.
            writer.WriteStartElement("idoc");
            // The id comes from DefinitionBase and is written so that Create can keep it instead
            // of making a new one.
            writer.WriteAttributeString("id", Id);
            writer.WriteAttributeString("idoctype", IDocType);
            writer.WriteAttributeString("enhancement", Enhancement);
            writer.WriteAttributeString("className", ClassName);
            writer.WriteAttributeString("accessModifier", AccessModifier);

            // The description is written as a child element instead of an attribute, so line
            // breaks and markup characters in it are kept as text.
            writer.WriteStartElement("description");
            writer.WriteCData(Description);
            writer.WriteEndElement();

            // Each segment writes its own element, and the recursion in
            // IDocSegmentDefinition.ToXml carries the whole tree.
            writer.WriteStartElement("segments");
            foreach (IDocSegmentDefinition isd in Segments)
            {
                isd.ToXml(writer);
            }
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Converts this IDocDefinition into an XML element.
        /// </summary>
        /// <returns>IDoc element as string.</returns>
        public string ToXml()
        {
            // The XML is built in memory with indentation. WriteStartDocument is never called, so
            // the string holds the idoc element without an XML declaration.
            System.IO.StringWriter stringWriter = new System.IO.StringWriter();
            XmlTextWriter writer = new XmlTextWriter(stringWriter);

            writer.Formatting = Formatting.Indented;
            // The XmlWriter overload does the actual writing, so both forms produce the same
            // element.
            this.ToXml(writer);

            return stringWriter.ToString();
        }

        /// <summary>
        /// Creates an IDocDefinition from a string containing XML.
        /// </summary>
        /// <param name="xml">String containing XML.</param>
        /// <returns>New IDocDefinition.</returns>
        public static IDocDefinition Create(string xml)
        {
            // LoadXml throws on malformed XML, and only the root element is passed on.
            XmlDocument xmlNode = new XmlDocument();
            xmlNode.LoadXml(xml);

            return Create(xmlNode.DocumentElement);
        }

        /// <summary>
        /// Creates an IDocDefinition from an XmlNode.
        /// </summary>
        /// <param name="node">XmlNode containing XML.</param>
        /// <returns>New IDocDefinition.</returns>
        public static IDocDefinition Create(XmlNode node)
        {
            // Missing attributes get defaults: id becomes a new GUID in the 32-digit "N" format,
            // and accessModifier becomes "public". The GUID is created on every call, even when an
            // id attribute is present, because arguments are evaluated before the call.
            IDocDefinition idoc = new IDocDefinition(
                Utility.Helper.GetXmlAttributeValue(node, "id", Guid.NewGuid().ToString("N")),
                Utility.Helper.GetXmlAttributeValue(node, "idoctype"),
                Utility.Helper.GetXmlAttributeValue(node, "enhancement"),
                Utility.Helper.GetXmlAttributeValue(node, "className"),
                Utility.Helper.GetXmlAttributeValue(node, "accessModifier", "public"),
                Utility.Helper.GetXmlAttributeValue(node, "description", string.Empty)
            );

            // A description child element replaces the attribute value. If there are several, the
            // last one wins.
            foreach (XmlNode description in node.SelectNodes("description"))
            {
                idoc.Description = description.InnerText;
            }

            // Segments are read only from segment elements directly under segments, in document
            // order, which sets the order of the generated lists.
            foreach (XmlNode segment in node.SelectNodes("segments/segment"))
            {
                idoc.Segments.Add(IDocSegmentDefinition.Create(segment));
            }

            // The returned definition holds only what the XML supplied.
            return idoc;
        }
        #endregion
    }
}
