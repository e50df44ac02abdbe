/*
 * Converts workflow elements to and from XML by reflection over each element's property bag.
 * Writing emits an element tagged with its assembly-qualified type, then one child per non-null
 * bag value in sorted name order; SerializeProperty chooses a nested element, collection, array or
 * scalar form from the value's runtime type. Reading mirrors this: the type attribute picks and
 * constructs the class, and each child element becomes a bag entry. Its type comes from its own
 * type attribute or from the matching property or field, and DeserializeProperty must leave the
 * reader just past the child it consumed. Failures are reported through events; on read a
 * subscriber absorbs the error and the broken element is skipped, while on write the exception is
 * always rethrown.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using SelleZo.Sequence.Internal;
using SelleZo.Sequence.Utility;
using System;
using System.Drawing;

namespace SelleZo.Sequence.Serialization
{
    internal class XmlWorkflowElementSerializerInternal
    {
        /// <summary>
        /// Namespace given to every workflow element tag written here, for the root and for nested
        /// element-valued properties alike.
        /// </summary>
        internal static string NamespaceURI = "http://workflow-schema.example/sequence/2008/03/metadata";

        public XmlWorkflowElementSerializerInternal()
        {
            // Created once and handed out by the public wrapper, so option changes made there
            // apply to this instance.
            Options = new WorkflowElementSerializerOptions();
        }

        public WorkflowElementSerializerOptions Options { get; private set; }

        public event EventHandler<WorkflowElementSerializerEventArgs> WorkflowElementSerialized;
        public event EventHandler<WorkflowElementSerializerEventArgs> WorkflowElementDeserialized;
        public event EventHandler<WorkflowElementSerializerErrorEventArgs> WorkflowElementSerializationError;
        public event EventHandler<WorkflowElementSerializerErrorEventArgs> WorkflowElementDeserializationError;

        public void Serialize(XmlWriter writer, WorkflowElement workflowElement)
        {
            Guard.ArgumentNotNull("writer", writer);
            Guard.ArgumentNotNull("workflowElement", workflowElement);

            // The root tag is the runtime class's short name; the full assembly-qualified type
            // goes into the type attribute written by the protected overload.
            XmlQualifiedName name = new XmlQualifiedName(workflowElement.GetType().Name, NamespaceURI);
            Serialize(writer, name, workflowElement);
        }

        public WorkflowElement Deserialize(XmlReader reader)
        {
            Guard.ArgumentNotNull("reader", reader);

            // MoveToContent skips the declaration, comments and whitespace so the reader sits on
            // the root element, where the private Deserialize looks for its type attribute.
            reader.MoveToContent();

            // The root has no owner, so null is passed; nested calls pass the element being built
            // as owner, which collections need before their items are read.
            WorkflowElement result = Deserialize(reader, null);
            // Parent links are set only after the whole tree exists, when every nested element has
            // been created.
            result.FixUpParentChildRelationship();
            return result;
        }

        /// <summary>
        /// Reads an array written by SerializeArray. For int[] stored as &lt;X
        /// length="2"&gt;&lt;Item&gt;1&lt;/Item&gt;&lt;Item&gt;2&lt;/Item&gt;&lt;/X&gt;, length is
        /// 2 and Read moves into the content. Each ReadElementContentAs consumes one Item, leaving
        /// the reader on the end tag, and the final Read moves past it.
        /// </summary>
        internal object DeserializeArray(XmlReader reader, Type propertyType, WorkflowElement owner)
        {
            int length = 0;
            // Without a length attribute the result is an empty array.
            if (reader.MoveToAttribute("length"))
            {
                length = reader.ReadContentAsInt();
                // Reading from the attribute position moves into the element's content. With
                // length 0 the reader stays on the attribute, and the final Read then moves past
                // the element.
                if (length > 0)
                    reader.Read();
            }

            Type elementType = propertyType.GetElementType();
            // CreateInstance builds an array of the element type, so SetValue stores the boxed
            // values with their real type.
            var elements = Array.CreateInstance(elementType, length);

            for (int i = 0; i < length; i++)
            {
                // Element-valued items go through DeserializeProperty so they get the owner; other
                // items are read as text converted to elementType, one Item per call.
                if (typeof(WorkflowElement).IsAssignableFrom(elementType))
                {
                    elements.SetValue(DeserializeProperty(reader, "Item", elementType, owner), i);
                }
                else
                {
                    elements.SetValue(reader.ReadElementContentAs(elementType, null), i);
                }
            }

            // Consumes the array's end tag, or moves past an empty element, leaving the reader
            // where the caller's property loop expects the next child.
            reader.Read();
            return elements;
        }

        /// <summary>
        /// Reads one property element into a value of the given type, testing the branches in
        /// order. byte[] is caught by its own Base64 branch before the general array branch. A type
        /// that matches no branch yields null. Every branch must leave the reader past the property
        /// element so the caller's loop can continue.
        /// </summary>
        internal object DeserializeProperty(XmlReader reader, string property, Type type, WorkflowElement owner)
        {
            object propertyValue = null;

            if (typeof(WorkflowElement).IsAssignableFrom(type))
            {
                // The nested element is read with the current element as owner. The private
                // Deserialize stops on the nested end tag, so Read moves past it.
                propertyValue = Deserialize(reader, owner);
                reader.Read();
            }
            else if (typeof(IWorkflowElementCollection).IsAssignableFrom(type))
            {
                // Built by a constructor taking the property name and owner, plus an equality
                // comparer when the element carries one.
                IWorkflowElementCollection collection = CreateWorkflowElementCollectionInstance(reader, property, type, owner);

                // Items are read and loaded only when there is an owner.
                if (owner != null)
                {
                    // Items are gathered into a separate list and handed to the collection in one
                    // Load call.
                    IList localCollection = (IList)collection.CreateInnerCollection();

                    if (!reader.IsEmptyElement)
                    {
                        // The collection element's own name is remembered so its end tag can be
                        // recognised.
                        string name = reader.Name;

                        reader.Read();

                        do
                        {
                            // Only children with a type attribute are items. Other nodes, such as
                            // whitespace, are stepped over until the reader reaches a node named
                            // like the collection element, which is its end tag.
                            if (reader.MoveToAttribute("type"))
                            {
                                reader.MoveToElement();
                                WorkflowElement workflowElement = Deserialize(reader, owner);
                                // An item that could not be created comes back null and is left
                                // out of the list.
                                if (workflowElement != null)
                                    localCollection.Add(workflowElement);
                                reader.Read();
                            }
                            else if (reader.Name != name)
                            {
                                reader.Read();
                            }
                        }
                        while (reader.Name != name);
                    }

                    // Load is called even when the element was empty, so <Items/> yields a loaded,
                    // empty collection.
                    collection.Load(localCollection);

                    // Moves past the collection's end tag, or past the element itself when it was
                    // empty.
                    reader.Read();
                }
                propertyValue = collection;
            }
            else if (type == typeof(Guid))
            {
                // Parses the lowercase text written by SerializeProperty; the Guid constructor
                // accepts either case.
                propertyValue = new Guid(reader.ReadElementContentAsString());
            }
            else if (type == typeof(Color))
            {
                // Round trip example: opaque red has ARGB 0xFFFF0000 and is written as "FFFF0000".
                // AllowHexSpecifier parses that into the Int32 value -65536, and FromArgb restores
                // the same color. Text that does not parse leaves the value null.
                string value = reader.ReadElementContentAsString();
                int intValue = 0;
                if (Int32.TryParse(value, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out intValue))
                {
                    propertyValue = Color.FromArgb(intValue);
                }
            }
            else if (type.IsEnum)
            {
                // Parses the name written by ToString; Enum.Parse with this overload is
                // case-sensitive.
                propertyValue = Enum.Parse(type, reader.ReadElementContentAsString());
            }
            else if (type.IsPrimitive || (typeof(String) == type))
            {
                // Primitives and strings are converted by the reader's typed read, which expects
                // XML Schema formats such as "true" for a bool, as XmlWriter.WriteValue produces.
                propertyValue = reader.ReadElementContentAs(type, null);
            }
            else if (typeof(Byte[]) == type)
            {
                // Base64 text, matching WriteBase64 on the write side.
                byte[] binary = Convert.FromBase64String(reader.ReadElementContentAsString());
                propertyValue = binary;
            }
            else if (type == typeof(DateTime))
            {
                propertyValue = reader.ReadElementContentAsDateTime();
            }
            else if (type == typeof(TimeSpan))
            {
                // Uses the xs:duration form written by XmlConvert.ToString; for example, 90
                // minutes is "PT1H30M".
                propertyValue = XmlConvert.ToTimeSpan(reader.ReadElementContentAsString());
            }
            else if ((type.IsArray) && (type != typeof(Byte[])))
            {
                propertyValue = DeserializeArray(reader, type, owner);
            }
            else if (IsNullableType(type))
            {
                // A nullable value written by SerializeProperty normally carries a type attribute
                // naming the underlying type, so this branch serves elements without one. An
                // example is int?, which is read as int.
                Type underlyingType = Nullable.GetUnderlyingType(type);

                propertyValue = reader.ReadElementContentAs(underlyingType, null);
            }
            else
            {
                // For any other type the reader advances one node and the property value is null.
                reader.Read();
            }

            return propertyValue;
        }

        /// <summary>
        /// Writes a length attribute and one Item child per entry. This must run while the
        /// property's start element is still open, because attributes must precede content. For
        /// example, int[] {1, 2} becomes length="2" followed by
        /// &lt;Item&gt;1&lt;/Item&gt;&lt;Item&gt;2&lt;/Item&gt;.
        /// </summary>
        internal void SerializeArray(XmlWriter writer, Type propertyType, Array array)
        {
            writer.WriteAttributeString("length", array.Length.ToString());
            if (array.Length > 0)
            {
                foreach (object value in array)
                {
                    Type type = value.GetType();

                    // Types that TypeUtil.IsPrimitiveType accepts are written with ToString.
                    // Element items become nested elements named Item. Anything else throws
                    // NotSupportedException, which the enclosing Serialize reports and rethrows.
                    if (TypeUtil.IsPrimitiveType(type))
                    {
                        writer.WriteStartElement("Item");
                        writer.WriteString(value.ToString());
                        writer.WriteEndElement();
                    }
                    else if (typeof(WorkflowElement).IsAssignableFrom(type))
                    {
                        SerializeProperty(writer, "Item", type, value);
                    }
                    else
                    {
                        throw new NotSupportedException(String.Format("Serialization of arrays of type {0} is not supported.", value.GetType().FullName));
                    }
                }
            }
        }

        /// <summary>
        /// The representation is chosen from the value's runtime type; propertyType, the declared
        /// type (null when no member matched), only decides whether a type attribute is written.
        /// value must not be null, which Serialize ensures.
        /// </summary>
        internal void SerializeProperty(XmlWriter writer, string property, Type propertyType, object value)
        {
            Type type = value.GetType();       

            if (typeof(WorkflowElement).IsAssignableFrom(type))
            {
                // Persisted elements are left out when ExcludePersistedObjects is set. Otherwise
                // the nested element takes the property name as its tag and gets its own type
                // attribute from the protected Serialize.
                if ((!(value is IPersistedWorkflowElement)) || !Options.ExcludePersistedObjects)
                {
                    XmlQualifiedName name = new XmlQualifiedName(property, NamespaceURI);
                    Serialize(writer, name, (WorkflowElement)value);
                }
            }
            else if (typeof(IWorkflowElementCollection).IsAssignableFrom(type))
            {
                if ((!(value is IPersistedWorkflowElementCollection)) || !Options.ExcludePersistedObjects)
                {
                    writer.WriteStartElement(property);
                    // The type attribute must come before SerializeCollection adds the
                    // equalityComparer attribute and the items.
                    WritePropertyTypeNameAttribute(writer, propertyType, type);
                    SerializeCollection(writer, type, value);
                    writer.WriteEndElement();
                }
            }
            else
            {
                // Scalar path: a runtime type that matches none of the cases below still produces
                // an element, but an empty one.
                writer.WriteStartElement(property);
                WritePropertyTypeNameAttribute(writer, propertyType, type);

                if (type == typeof(Guid))
                {
                    Guid propertyValue = (Guid)value;
                    writer.WriteValue(propertyValue.ToString().ToLower());
                }
                else if (type == typeof(Color))
                {
                    Color propertyValue = (Color)value;
                    // "X" formats the signed ARGB value as two's-complement hex, so an opaque
                    // color always takes eight digits.
                    writer.WriteValue(propertyValue.ToArgb().ToString("X"));
                }
                else if (type.IsEnum)
                {
                    writer.WriteValue(value.ToString());
                }
                else if (type.IsPrimitive || (typeof(String) == type))
                {
                    // WriteValue uses XML Schema formats, which the typed read in
                    // DeserializeProperty parses back.
                    writer.WriteValue(value);
                }
                else if (typeof(Byte[]) == type)
                {
                    byte[] binary = (byte[])value;
                    writer.WriteBase64(binary, 0, binary.Length);
                }
                else if (type == typeof(DateTime))
                {
                    DateTime val = (DateTime)value;
                    writer.WriteValue(val);
                }
                else if (type == typeof(TimeSpan))
                {
                    TimeSpan val = (TimeSpan)value;
                    writer.WriteValue(XmlConvert.ToString(val));
                }
                else if ((type != typeof(Byte[])) && (value is Array))
                {
                    // Only non-byte arrays reach this branch, because byte[] was handled by the
                    // Base64 branch.
                    SerializeArray(writer, type, (Array)value);
                }

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes a type attribute only when the runtime type differs from the declared one or
        /// IncludePropertiesType is set. A null declared type therefore always gets one, and so
        /// does an int stored in an int? property. Primitives, Guid and String use the full name,
        /// for example "System.Int32", which Type.GetType resolves from the core library. Enums and
        /// all other types use the assembly-qualified name so they can be loaded from their own
        /// assembly.
        /// </summary>
        private void WritePropertyTypeNameAttribute(XmlWriter writer, Type propertyType, Type type)
        {
            if ((propertyType != type) || (Options.IncludePropertiesType))
            {
                string typeName;

                if (type.IsEnum)
                {
                    typeName = type.AssemblyQualifiedName;
                }
                else
                {
                    typeName = ((type.IsPrimitive) || (typeof(Guid) == type) || (typeof(String) == type)) ? type.FullName : type.AssemblyQualifiedName;
                }

                writer.WriteAttributeString("type", typeName);
            }
        }

        /// <summary>
        /// Reads the element at the reader into a new instance, or returns null, without moving the
        /// reader, when there is no type attribute. On success the reader ends on the element's end
        /// tag, or stays on an empty element, and the caller must Read past it.
        /// </summary>
        private WorkflowElement Deserialize(XmlReader reader, WorkflowElement owner)
        {
            WorkflowElement workflowElement = null;
            Type type = null;
            string rootElement = string.Empty;

            if (reader.MoveToAttribute("type"))
            {
                string typeName = reader.Value;

                try
                {
                    // A type that cannot be resolved throws here and lands in the outer catch,
                    // which reports it against the owner and skips the element.
                    type = ResolveType(typeName);

                    reader.MoveToElement();

                    // The result is null when the type is not a WorkflowElement or has no
                    // parameterless constructor.
                    workflowElement = CreateWorkflowElementInstance(type);

                    // For an empty element the instance is returned without Init and without the
                    // Deserialized event.
                    if (!reader.IsEmptyElement)
                    {
                        IPropertyBag bag = CreatePropertyBag(type);

                        try
                        {
                            if (workflowElement != null)
                            {
                                // rootElement identifies the end tag that stops the loop; in the
                                // catch, an empty rootElement means reading of the content had not
                                // started.
                                rootElement = reader.Name;
                                reader.Read();

                                // Each pass reads one child. The loop stops when the reader
                                // reaches a node named like the root, which is its end tag, or the
                                // end of the input.
                                do
                                {
                                    // The child's tag is the bag key. A type attribute on the
                                    // child overrides the declared type and is present for
                                    // subtypes, nullable values and when IncludePropertiesType is
                                    // set.
                                    string property = reader.Name;
                                    Type propertyType = null;

                                    if (reader.MoveToAttribute("type"))
                                    {
                                        propertyType = ResolveType(reader.Value);
                                        reader.MoveToElement();
                                    }
                                    else
                                    {
                                        // The member is found by a case-insensitive search through
                                        // the base classes, so "name" maps to a Name property. No
                                        // match throws, which aborts this element.
                                        MemberInfo member = FindPropertyOrField(type, property);
                                        if (member != null)
                                        {
                                            propertyType = (member is PropertyInfo) ? ((PropertyInfo)member).PropertyType : ((FieldInfo)member).FieldType;
                                        }
                                        else
                                        {
                                            throw ThrowUtil.PropertyNotMapped(property);
                                        }
                                    }

                                    // DeserializeProperty leaves the reader past the child, so the
                                    // loop condition sees either the next child or the root's end
                                    // tag.
                                    object propertyValue = DeserializeProperty(reader, property, propertyType, workflowElement);
                                    bag.Set(property, propertyValue);
                                }
                                while (reader.Name != rootElement && !reader.EOF);
                            }

                            // Init receives the bag only after every child has been read, so a
                            // failure in any child skips Init and the Deserialized event.
                            workflowElement.Init(bag);
                            OnWorkflowElementDeserialized(workflowElement);
                        }
                        catch (Exception ex)
                        {
                            // With a subscriber, the error is reported against the element, or
                            // against the owner when none was created, and the reader is then
                            // skipped. With no subscriber the call throws, and the outer catch
                            // reports against the owner and throws again.
                            OnWorkflowElementDeserializationError(workflowElement ?? owner, ex);
                            // If reading had not started, the reader is still on the start tag and
                            // ReadToEndElement skips from there. Otherwise it is inside the
                            // content, so it reads forward to the end tag matching both node type
                            // and name.
                            if (rootElement.Length == 0)
                            {
                                ReadToEndElement(reader);
                            }
                            else
                            {
                                while (!(reader.NodeType == XmlNodeType.EndElement && reader.Name == rootElement) && !reader.EOF)
                                    reader.Read();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure in resolving or constructing the type is reported against the
                    // owner, the element is skipped, and null is returned.
                    OnWorkflowElementDeserializationError(owner, ex);
                    ReadToEndElement(reader);
                }
            }

            return workflowElement;
        }

        /// <summary>
        /// Extension point for subclasses to supply a different bag per type; the default ignores
        /// the type.
        /// </summary>
        internal virtual IPropertyBag CreatePropertyBag(Type type)
        {
            return new PropertyBag();
        }

        /// <summary>
        /// With a subscriber, the error is raised and then swallowed so deserialization continues.
        /// With none, the exception is thrown. Id and Name are taken from the bag, and Name falls
        /// back to ToString.
        /// </summary>
        private void OnWorkflowElementDeserializationError(WorkflowElement workflowElement, Exception ex)
        {
            if (WorkflowElementDeserializationError != null)
            {
                var eventArgs = new WorkflowElementSerializerErrorEventArgs();
                eventArgs.Error = ex;

                if (workflowElement != null)
                {
                    Guid id;
                    if (workflowElement.PropertyBag.TryGet<Guid>("Id", out id))
                    {
                        eventArgs.WorkflowElementId = id;
                    }

                    string name;
                    if (workflowElement.PropertyBag.TryGet<string>("Name", out name))
                    {
                        eventArgs.WorkflowElementName = name;
                    }
                    else
                    {
                        eventArgs.WorkflowElementName = workflowElement.ToString();
                    }

                    eventArgs.WorkflowElement = workflowElement;
                }

                WorkflowElementDeserializationError(this, eventArgs);
            }
            else
            {
                throw ex;
            }
        }

        /// <summary>
        /// Accepts a parameterless instance constructor, public or not; returns null for types that
        /// are not workflow elements or that lack such a constructor.
        /// </summary>
        private WorkflowElement CreateWorkflowElementInstance(Type type)
        {
            WorkflowElement workflowElement = null;
            if (!typeof(WorkflowElement).IsAssignableFrom(type))
            {
                return workflowElement;
            }

            ConstructorInfo constructorInfo = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null,
                                                                  CallingConventions.HasThis, new Type[] { }, null);
            if (constructorInfo != null)
            {
                workflowElement = constructorInfo.Invoke(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,
                                                         null, null, null) as WorkflowElement;
            }

            return workflowElement;
        }

        /// <summary>
        /// Chooses a constructor whose parameter count matches the argument list, 2 or 3. Its first
        /// parameter must accept a string and its second a WorkflowElement. For a collection
        /// element with an equalityComparer attribute, the arguments are the property name, the
        /// owner and a new comparer instance. The result is null when no constructor fits.
        /// </summary>
        private IWorkflowElementCollection CreateWorkflowElementCollectionInstance(XmlReader reader, string property, Type type, WorkflowElement owner)
        {
            object[] parameters = null;
            IWorkflowElementCollection collection = null;
            ConstructorInfo constructorInfo = null;

            if (reader.MoveToAttribute("equalityComparer"))
            {
                // The comparer type is resolved with Type.GetType, must implement
                // IEqualityComparer or IEqualityComparer<T>, and is created with its parameterless
                // constructor.
                Type equalityComparerType = Type.GetType(reader.Value);
                if (equalityComparerType == null || !IsEqualityComparerType(equalityComparerType))
                {
                    throw new InvalidOperationException(String.Format("The type {0} is not an equality comparer.", reader.Value));
                }

                object equalityComparer = Activator.CreateInstance(equalityComparerType);
                parameters = new object[] { property, owner, equalityComparer };
                reader.MoveToElement();
            }
            else
            {
                parameters = new object[] { property, owner };
            }

            // The first matching constructor wins; the type of a third parameter is not checked.
            foreach (ConstructorInfo ctor in type.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                ParameterInfo[] parameterInfos = ctor.GetParameters();

                if (parameterInfos.Length == parameters.Length)
                {
                    if (typeof(String).IsAssignableFrom(parameterInfos[0].ParameterType))
                    {
                        if ((parameters == null) || (parameters.Length < 1) || (parameters[0] == null) || (parameterInfos[0].ParameterType.IsAssignableFrom(parameters[0].GetType())))
                        {
                            if (typeof(WorkflowElement).IsAssignableFrom(parameterInfos[1].ParameterType))
                            {
                                if ((parameters == null) || (parameters.Length < 2) || (parameters[1] == null) || (parameterInfos[1].ParameterType.IsAssignableFrom(parameters[1].GetType())))
                                {
                                    constructorInfo = ctor;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            if (constructorInfo != null)
            {
                collection = constructorInfo.Invoke(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,
                                                         null, parameters, null) as IWorkflowElementCollection;
            }

            return collection;
        }

        /// <summary>
        /// Writes the start tag with the assembly-qualified runtime type, then each non-null bag
        /// value sorted by property name, so the output order is stable. Null values are skipped,
        /// so those keys are absent from the bag when the XML is read back.
        /// </summary>
        protected void Serialize(XmlWriter writer, XmlQualifiedName name, WorkflowElement workflowElement)
        {
            Type type = workflowElement.GetType();

            try
            {
                writer.WriteStartElement(name.Name, name.Namespace);
                writer.WriteAttributeString("type", type.AssemblyQualifiedName);

                IPropertyBag bag = workflowElement.PropertyBag;

                // WfUtil.LoadWorkflowElement runs after the bag reference is taken but before any
                // value is read from it.
                PrepareWorkflowElement(workflowElement);

                foreach (string property in bag.PropertyGetters.OrderBy(s => s))
                {
                    object propertyValue = bag.Get(property);

                    if (propertyValue != null)
                    {
                        // When no property or field matches, propertyType stays null and
                        // WritePropertyTypeNameAttribute always writes a type attribute.
                        MemberInfo member = FindPropertyOrField(type, property);
                        Type propertyType = null;

                        if (member != null)
                        {
                            propertyType = (member is PropertyInfo) ? ((PropertyInfo)member).PropertyType : ((FieldInfo)member).FieldType;
                        }

                        SerializeProperty(writer, property, propertyType, propertyValue);
                    }
                }

                writer.WriteEndElement();
                // The Serialized event is raised only after the end tag has been written.
                OnWorkflowElementSerialized(workflowElement);
            }
            catch (Exception ex)
            {
                // OnWorkflowElementSerializationError always rethrows, so a single failing element
                // aborts the whole serialization.
                OnWorkflowElementSerializationError(workflowElement, ex);
            }
        }

        /// <summary>
        /// Writes the comparer attribute first, then each item through the public Serialize, so
        /// each item's tag is its short class name in NamespaceURI. With SkipNotLoadedItems set, an
        /// unloaded collection writes no items. Otherwise an unloaded collection is loaded first,
        /// which changes the collection itself.
        /// </summary>
        protected virtual void SerializeCollection(XmlWriter writer, Type type, object value)
        {
            string equalityComparerTypeName;

            if (TryGetEqualityComparer(value, out equalityComparerTypeName))
            {
                writer.WriteAttributeString("equalityComparer", equalityComparerTypeName);
            }

            IWorkflowElementCollection collection = (IWorkflowElementCollection)value;

            if (!Options.SkipNotLoadedItems || collection.IsLoaded)
            {
                if (!collection.IsLoaded)
                    collection.Load();

                foreach (WorkflowElement m in collection)
                {
                    Serialize(writer, m);
                }
            }
        }

        /// <summary>
        /// Unlike the deserialization counterpart, this rethrows even after notifying subscribers.
        /// </summary>
        private void OnWorkflowElementSerializationError(WorkflowElement workflowElement, Exception ex)
        {
            if (this.WorkflowElementSerializationError != null)
            {
                var eventArgs = new WorkflowElementSerializerErrorEventArgs();

                Guid id;
                if (workflowElement.PropertyBag.TryGet<Guid>("Id", out id))
                {
                    eventArgs.WorkflowElementId = id;
                }

                string name;
                if (workflowElement.PropertyBag.TryGet<string>("Name", out name))
                {
                    eventArgs.WorkflowElementName = name;
                }
                else
                {
                    eventArgs.WorkflowElementName = workflowElement.ToString();
                }

                eventArgs.WorkflowElement = workflowElement;

                WorkflowElementSerializationError(this, eventArgs);
            }

            throw ex;
        }

        /// <summary>
        /// Reads a non-public field named comparer on the collection's base class. It reports the
        /// comparer's assembly-qualified type unless the comparer is generic over the same first
        /// type argument as the base class. For example, a base class generic over Step with a
        /// comparer generic over Step writes nothing, while a non-generic comparer is always
        /// written.
        /// </summary>
        protected bool TryGetEqualityComparer(object value, out string equalityComparerTypeName)
        {
            equalityComparerTypeName = string.Empty;

            if (value is IWorkflowElementCollection)
            {
                Type baseType = value.GetType().BaseType;
                Type[] baseTypeInterfaces = baseType.GetGenericArguments();
                var fields = baseType.GetMember("comparer", BindingFlags.NonPublic | BindingFlags.Instance);
                if (fields.Length > 0)
                {
                    var comparer = ((FieldInfo)fields[0]).GetValue(value);
                    if (comparer != null)
                    {
                        Type[] typeInterfaces = comparer.GetType().GetGenericArguments();
                        if (typeInterfaces.Length > 0)
                        {
                            if (!baseTypeInterfaces[0].Equals(typeInterfaces[0]))
                            {
                                equalityComparerTypeName = comparer.GetType().AssemblyQualifiedName;
                                return true;
                            }
                        }
                        else
                        {
                            equalityComparerTypeName = comparer.GetType().AssemblyQualifiedName;
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The event arguments carry the bag's Id and Name, with Name falling back to ToString.
        /// </summary>
        private void OnWorkflowElementSerialized(WorkflowElement workflowElement)
        {
            if (WorkflowElementSerialized != null)
            {
                var eventArgs = new WorkflowElementSerializerEventArgs();

                Guid id;
                if (workflowElement.PropertyBag.TryGet<Guid>("Id", out id))
                {
                    eventArgs.WorkflowElementId = id;
                }

                string name;
                if (workflowElement.PropertyBag.TryGet<string>("Name", out name))
                {
                    eventArgs.WorkflowElementName = name;
                }
                else
                {
                    eventArgs.WorkflowElementName = workflowElement.ToString();
                }

                eventArgs.WorkflowElement = workflowElement;

                WorkflowElementSerialized(this, eventArgs);
            }
        }

        private void OnWorkflowElementDeserialized(WorkflowElement workflowElement)
        {
            if (WorkflowElementDeserialized != null)
            {
                var eventArgs = new WorkflowElementSerializerEventArgs();
                eventArgs.WorkflowElement = workflowElement;

                Guid id;
                if (workflowElement.PropertyBag.TryGet<Guid>("Id", out id))
                {
                    eventArgs.WorkflowElementId = id;
                }

                string name;
                if (workflowElement.PropertyBag.TryGet<string>("Name", out name))
                {
                    eventArgs.WorkflowElementName = name;
                }
                else
                {
                    eventArgs.WorkflowElementName = workflowElement.ToString();
                }

                eventArgs.WorkflowElement = workflowElement;
                WorkflowElementDeserialized(this, eventArgs);
            }
        }

        private void PrepareWorkflowElement(WorkflowElement workflowElement)
        {
            WfUtil.LoadWorkflowElement(workflowElement);
        }

        /// <summary>
        /// DeclaredOnly restricts each lookup to one level of the hierarchy, and levels are walked
        /// from most derived to least, so a member redeclared in a derived class wins. Names are
        /// matched ignoring case.
        /// </summary>
        private static MemberInfo FindPropertyOrField(Type type, string memberName)
        {
            BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;

            foreach (Type currentType in SelfAndBaseTypes(type))
            {
                var members = currentType.FindMembers(MemberTypes.Property | MemberTypes.Field, flags, Type.FilterNameIgnoreCase, memberName);
                if (members.Length > 0)
                    return members[0];
            }
            return null;
        }

        /// <summary>
        /// Interfaces have no BaseType, so for them the interface and all of its inherited
        /// interfaces are gathered instead.
        /// </summary>
        private static IEnumerable<Type> SelfAndBaseTypes(Type type)
        {
            if (type.IsInterface)
            {
                var types = new List<Type>();

                AddInterface(types, type);
                return types;
            }

            return SelfAndBaseClasses(type);
        }

        private static IEnumerable<Type> SelfAndBaseClasses(Type type)
        {
            while (type != null)
            {
                yield return type;
                type = type.BaseType;
            }
        }

        /// <summary>
        /// The Contains check stops an interface reachable by several paths from being added or
        /// walked twice.
        /// </summary>
        private static void AddInterface(List<Type> types, Type type)
        {
            if (!types.Contains(type))
            {
                types.Add(type);
                foreach (var t in type.GetInterfaces())
                {
                    AddInterface(types, t);
                }
            }
        }

        /// <summary>
        /// Replaces the extensions namespace prefix with the core namespace anywhere in the name
        /// before loading. A name that still cannot be resolved throws InvalidOperationException,
        /// which the private Deserialize catches and reports.
        /// </summary>
        internal static Type ResolveTypeInternal(string typeName)
        {
            if (typeName.Contains("SelleZo.Sequence.Extensions."))
            {
                typeName = typeName.Replace("SelleZo.Sequence.Extensions.", "SelleZo.Sequence.");
            }

            Type type = Type.GetType(typeName);
            if (type == null)
            {
                throw new InvalidOperationException(String.Format("Failed to load the type {0}.", typeName));
            }

            return type;
        }
         

        /// <summary>
        /// Virtual so that subclasses can map type names differently.
        /// </summary>
        protected virtual Type ResolveType(string typeName)
        {
            return ResolveTypeInternal(typeName);
        }

        private static bool IsEqualityComparerType(Type type)
        {
            // True for the non-generic IEqualityComparer or for any constructed
            // IEqualityComparer<T>.
            return typeof(IEqualityComparer).IsAssignableFrom(type) ||
                   type.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEqualityComparer<>));
        }

        private bool IsNullableType(Type type)
        {
            // True only for a constructed Nullable<T>, such as int?.
            return type.IsGenericType && type.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
        }

        /// <summary>
        /// Moves from an attribute back to its element, then reads until a node with the same name,
        /// which is the end tag, or until the end of the input. An empty element has no end tag and
        /// is left where it is.
        /// </summary>
        private void ReadToEndElement(XmlReader reader)
        {
            if (!reader.IsEmptyElement)
            {
                if (reader.NodeType == XmlNodeType.Attribute)
                    reader.MoveToElement();

                string name = reader.Name;
                do
                {
                    reader.Read();
                } while (reader.Name != name && !reader.EOF);
            }
        }
    }
}
