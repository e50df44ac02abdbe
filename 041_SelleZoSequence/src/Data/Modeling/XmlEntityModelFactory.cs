using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Text;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.DataAnnotations;
using SelleZo.Sequence.Data.Modeling.Emit;
using System.Reflection;
using System.Xml.Serialization;

namespace SelleZo.Sequence.Data.Modeling
{
	public sealed class XmlEntityModelFactory : EntityModelFactory
	{
		private static readonly XNamespace Ns = "http://pmnsoft.com/sequence/2010/11/data/modeling";

		private static readonly string EmptyModelFragment = "<EntityModelFragment Version=\"1.0\" xmlns=\"http://pmnsoft.com/sequence/2010/11/data/modeling\" />";

		private static readonly string Version = "1.0";

		private IList<IEntityModelInspector> inspectors;
		private EntityModelBuilder builder;

		private XmlEntityModelFactory(EntityModelBuilder builder)
            : this(builder, null)
		{
		}

        private XmlEntityModelFactory(EntityModelBuilder builder, IList<IEntityModelInspector> inspectors)
		{
			this.builder = builder;
            this.inspectors = inspectors;

            if (this.inspectors != null)
                foreach (var inspector in this.inspectors)
                    inspector.OnAfterLoaded(this.builder);
		}

        internal EntityModelBuilder Builder { get { return builder; } }

		public static EntityModelFactory FromStream(Stream stream)
		{
			return FromReader(XmlReader.Create(stream, GetXmlReaderSettings()));
		}

		public static EntityModelFactory FromReader(XmlReader reader)
		{
            return FromReader(reader, null);
		}

		public static EntityModelFactory FromUrl(string uri)
		{
			using (var reader = XmlReader.Create(uri, GetXmlReaderSettings()))
			{
                return FromReader(reader, null);
			}
		}

		public static EntityModelFactory FromXml(string xml)
		{
			return FromXml(xml, null);
		}

        internal static EntityModelFactory FromReader(XmlReader reader, IList<IEntityModelInspector> inspectors)
        {
            return FromBuilder(XmlEntityModelReader.ReadFrom(reader), inspectors);
        }

        internal static EntityModelFactory FromXml(string xml, IList<IEntityModelInspector> inspectors)
        {
            xml = xml.Trim();

            if (String.IsNullOrEmpty(xml))
                xml = EmptyModelFragment;

            using (var textReader = new StringReader(xml))
            using (var reader = XmlReader.Create(textReader, GetXmlReaderSettings()))
            {
                return FromReader(reader, inspectors);
            }
        }

		internal static XmlEntityModelFactory FromBuilder(EntityModelBuilder builder)
		{
            return FromBuilder(builder, null);
		}

        internal static XmlEntityModelFactory FromBuilder(EntityModelBuilder builder, IList<IEntityModelInspector> inspectors)
        {
            return new XmlEntityModelFactory(builder, inspectors);
        }

        internal void WriteTo(XmlWriter writer)
        {
            if (this.inspectors != null)
                foreach (var inspector in this.inspectors)
                    inspector.OnBeforeSave(this.builder);

            new XmlEntityModelWriter(builder).WriteTo(writer);
        }

		protected internal override EntityModelBuilder CreateBuilder()
		{
			return builder;
		}

		private static XmlReaderSettings GetXmlReaderSettings()
		{
			return new XmlReaderSettings()
			{
				IgnoreWhitespace = true,
				DtdProcessing = DtdProcessing.Prohibit,
				MaxCharactersFromEntities = 10000000,
				XmlResolver = null
			};
		}

        private class XmlEntityModelReader
        {
            private XmlEntityModelReader()
            {
            }

            internal static EntityModelBuilder ReadFrom(XmlReader reader)
            {
                var model = new EntityModelBuilder();
                var document = XDocument.Load(reader);

                DefineImports(document.Root, model);
                DefineContainer(document.Root, model);
                DefineAnnotations(document.Root, model);

                return model;
            }

            private static void DefineImports(XElement modelElement, EntityModelBuilder model)
            {
                foreach (var element in modelElement.Elements(Ns + "EntityImport"))
                    DefineImport(element, model);
            }

            private static void DefineImport(XElement importElement, EntityModelBuilder model)
            {
                var import = ParseAttribute<EntityImportAttribute>(importElement);

                model.DefineImport(import);
            }

            private static void DefineAnnotations(XElement modelElement, EntityModelBuilder model)
            {
                foreach (var element in modelElement.Elements())
                    if (IsEntityAnnotationElement(element))
                        DefineAnnotation(element, model);
            }

            private static void DefineAnnotation(XElement annotationElement, EntityModelBuilder model)
            {
                var annotation = new EntityAnnotationAttribute(annotationElement.Name.LocalName, annotationElement.Name.NamespaceName);

                using (var reader = annotationElement.CreateReader())
                {
                    reader.MoveToContent();
                    annotation.RawContent = reader.ReadOuterXml();
                }

                model.DefineAnnotation(annotation);
            }

            private static void DefineContainer(XElement modelElement, EntityModelBuilder model)
            {
                var containerElement = modelElement.Element(Ns + "EntityContainer");

                if (containerElement != null)
                {
                    var container = model.DefineContainer(ParseAttribute<EntityContainerAttribute>(containerElement));

                    DefineContainerContent(containerElement, container);
                }
            }

            private static void DefineContainerContent(XElement containerElement, EntityContainerBuilder container)
            {
                DefineDataSources(containerElement, container);
                DefineEntities(containerElement, container);
                DefineQueries(containerElement, container);
            }

            private static void DefineQueries(XElement containerElement, EntityContainerBuilder container)
            {
                foreach (var query in containerElement.Elements(Ns + "EntityQuery"))
                {
                    var referencePath = GetValueAsString(query.Attribute("ReferencePath"));

                    if (String.IsNullOrEmpty(referencePath))
                        DefineQuery(query, container);
                    else
                        DefineQueryReference(query, container);
                }
            }

            private static void DefineQueryParameters(XElement queryElement, EntityQueryBuilder query)
            {
                foreach (var containerElement in queryElement.Elements())
                {
                    var name = GetValueAsString(containerElement.Attribute("Name"));
                    var parameter = ParseAttribute<EntityParameterAttribute>(containerElement);

                    query.DefineParameter(name, parameter);
                }
            }

            private static void DefineQueryReference(XElement query, EntityContainerBuilder container)
            {
                var name = GetValueAsString(query.Attribute("Name"));
                var resultKind = GetValueAsString(query.Attribute("ResultKind"));
                var queryRef = ParseAttribute<EntityQueryAttribute>(query);

                container.DefineQueryReference(name, queryRef);
            }

            private static void DefineQuery(XElement query, EntityContainerBuilder container)
            {
                var name = GetValueAsString(query.Attribute("Name"));
                var resultKind = GetValueAsString(query.Attribute("ResultKind"));
                var isParameterizable = GetValueAsBool(query.Attribute("IsParameterizable"));
                var queryAttr = ParseAttribute<EntityQueryAttribute>(query);
                var result = container.DefineQuery(name, resultKind == null ? EntityQueryResultKind.Table : (EntityQueryResultKind)Enum.Parse(typeof(EntityQueryResultKind), resultKind), isParameterizable, queryAttr);

                if (isParameterizable)
                    DefineQueryParameters(query, result);
            }

            private static void DefineDataSources(XElement containerElement, EntityContainerBuilder container)
            {
                foreach (var dataSource in containerElement.Elements(Ns + "EntityDataSource"))
                    DefineDataSource(dataSource, container);
            }

            private static void DefineDataSource(XElement dataSourceElement, EntityContainerBuilder container)
            {
                var name = GetValueAsString(dataSourceElement.Attribute("Name"));
                var dataSource = ParseAttribute<EntityDataSourceAttribute>(dataSourceElement);

                container.DefineDataSource(name, dataSource);
            }

            private static void DefineEntities(XElement containerElement, EntityContainerBuilder container)
            {
                foreach (var entityElement in containerElement.Elements(Ns + "EntityType"))
                    DefineEntity(entityElement, container);
            }

            private static void DefineEntity(XElement entityElement, EntityContainerBuilder container)
            {
                var name = GetValueAsString(entityElement.Attribute("Name"));
                var entity = ParseAttribute<EntityTypeAttribute>(entityElement);
                var result = container.DefineEntity(name, entity);

                DefineEntityMembers(entityElement, result);
            }

            private static void DefineEntityMembers(XElement entityElement, EntityTypeBuilder entity)
            {
                foreach (var memberElement in entityElement.Elements())
                {
                    if (memberElement.Name == (Ns + "EntityProperty"))
                    {
                        var name = GetValueAsString(memberElement.Attribute("Name"));
                        var property = ParseAttribute<EntityPropertyAttribute>(memberElement);

                        entity.DefineProperty(name, property);
                    }
                    else if (memberElement.Name == (Ns + "EntityAssociation"))
                    {
                        var name = GetValueAsString(memberElement.Attribute("Name"));
                        var isMany = GetValueAsBool(memberElement.Attribute("IsMany"));
                        var association = ParseAttribute<EntityAssociationAttribute>(memberElement);

                        entity.DefineAssociation(name, isMany, association);
                    }
                }
            }

            private static T ParseAttribute<T>(XElement element)
            {
                var type = typeof(T);
                var value = (T)Activator.CreateInstance(type);

                foreach (var attr in element.Attributes())
                {
                    var p = type.GetProperty(attr.Name.LocalName);

                    if (p != null)
                    {
                        if (p.PropertyType == typeof(Type))
                            p.SetValue(value, FindType(attr.Value), null);
                        else if (p.PropertyType.IsEnum)
                            p.SetValue(value, Enum.Parse(p.PropertyType, attr.Value), null);
                        else
                            p.SetValue(value, Convert.ChangeType(attr.Value, p.PropertyType), null);
                    }
                }

                return value;
            }

            private static Type FindType(string name)
            {
                if (!String.IsNullOrEmpty(name))
                {
                    var assemblies = AppDomain.CurrentDomain.GetAssemblies();

                    foreach (var assembly in assemblies)
                    {
                        var match = assembly.GetType(name);

                        if (match != null)
                            return match;
                    }
                }

                return null;
            }

            private static string GetValueAsString(XAttribute attr)
            {
                if (attr == null)
                    return null;

                return (string)attr;
            }

            private static bool GetValueAsBool(XAttribute attr)
            {
                if (attr == null)
                    return false;

                var value = (bool?)attr;

                return value.HasValue ? value.Value : false;
            }

            private static bool IsEntityAnnotationElement(XElement element)
            {
                return (XNamespace)element.Name.NamespaceName != Ns;
            }
        }

        private class XmlEntityModelWriter
        {
            private EntityModelBuilder model;

            internal XmlEntityModelWriter(EntityModelBuilder model)
            {
                this.model = model;
            }

            internal void WriteTo(XmlWriter writer)
            {
                var document = new XDocument();
                WriteModel(document, model);
                document.WriteTo(writer);
            }

            internal static void WriteModel(XDocument document, EntityModelBuilder model)
            {
                var comment = new StringBuilder();
                comment.Append("\n-------------------------------------------------\n");
                comment.Append(" <auto-generated>\n");
                comment.Append("     This code was generated by a tool.\n");
                comment.AppendFormat("     Version: {0}\n", Version);
                comment.Append("     Changes to this file may cause incorrect behavior and will be lost if\n");
                comment.Append("     the code is regenerated.\n");
                comment.Append(" </auto-generated>\n");
                comment.Append("-------------------------------------------------\n");
                var modelElement = new XElement(Ns + "EntityModelFragment",
                    new XAttribute("Version", Version),
                    new XComment(comment.ToString()));

                WriteImports(modelElement, model);
                WriteContainer(modelElement, model.Container);
                WriteAnnotations(modelElement, model);

                document.Add(modelElement);
            }

            private static void WriteImports(XElement modelElement, EntityModelBuilder model)
            {
                var namespaces = new List<EntityNamespace>();

                foreach (var queryRef in model.Container.QueryReferences)
                {
                    var ns = new EntityName(queryRef.Name).Namespace;

                    if (!namespaces.Contains(ns))
                        namespaces.Add(ns);
                }
                foreach (var import in model.Imports)
                {
                    WriteImport(modelElement, import);
                }
            }

            private static void WriteImport(XElement modelElement, EntityImportBuilder import)
            {
                var element = new XElement(Ns + "EntityImport");
                WriteAttribute<EntityImportAttribute>(element, import.Attribute);
                modelElement.Add(element);
            }

            private static void WriteAnnotations(XElement modelElement, EntityModelBuilder model)
            {
                foreach (var annotation in model.Annotations)
                    WriteAnnotation(modelElement, annotation);
            }

            private static void WriteAnnotation(XElement modelElement, EntityAnnotationBuilder annotation)
            {
                XElement annotationElement = null;
                var content = annotation.Content;

                if (content != null)
                {
                    var element = content as XElement;

                    if (element != null)
                    {
                        annotationElement = element;
                    }
                    else
                    {
                        var xmlSerializable = content as IXmlSerializable;

                        if (xmlSerializable != null)
                        {
                            annotationElement = new XElement(XName.Get(annotation.Name, annotation.Namespace));

                            using (var writer = annotationElement.CreateWriter())
                            {
                                xmlSerializable.WriteXml(writer);
                            }
                        }
                    }
                }

                if (annotationElement == null)
                {
                    var rawContent = annotation.RawContent;

                    if (!String.IsNullOrEmpty(rawContent))
                        annotationElement = XElement.Parse(rawContent);
                }

                if (annotationElement != null)
                    modelElement.Add(annotationElement);
            }

            private static void WriteContainer(XElement modelElement, EntityContainerBuilder container)
            {
                if (container != null)
                {
                    var containerElement = new XElement(Ns + "EntityContainer");
                    WriteAttribute<EntityContainerAttribute>(containerElement, container.Attribute);
                    WriteContainerContent(containerElement, container);
                    modelElement.Add(containerElement);
                }
            }

            private static void WriteContainerContent(XElement containerElement, EntityContainerBuilder container)
            {
                WriteQueries(containerElement, container);
                WriteDataSources(containerElement, container);
                WriteEntities(containerElement, container);
            }

            private static void WriteQueries(XElement containerElement, EntityContainerBuilder container)
            {
                foreach (var query in container.Queries)
                    WriteQuery(containerElement, query);
                foreach (var queryRef in container.QueryReferences)
                    WriteQueryReference(containerElement, queryRef);
            }

            private static void WriteQuery(XElement containerElement, EntityQueryBuilder query)
            {
                var queryElement = new XElement(Ns + "EntityQuery");

                if (!String.IsNullOrEmpty(query.Name))
                    queryElement.Add(new XAttribute("Name", query.Name));

                WriteAttribute<EntityQueryAttribute>(queryElement, query.Attribute);

                if (query.IsParameterizable)
                {
                    queryElement.Add(new XAttribute("IsParameterizable", query.IsParameterizable));
                    WriteQueryParameters(queryElement, query);
                }

                containerElement.Add(queryElement);
            }

            private static void WriteQueryParameters(XElement queryElement, EntityQueryBuilder query)
            {
                foreach (var parameter in query.Parameters.OrderBy(m => m.Position))
                {
                    XElement parameterElement = null;

                    parameterElement = new XElement(Ns + "EntityParameter");

                    if (!String.IsNullOrEmpty(parameter.Name))
                        parameterElement.Add(new XAttribute("Name", parameter.Name));

                    WriteAttribute<EntityParameterAttribute>(parameterElement, parameter.Attribute, p =>
                    {
                        if (p.Name == "Nullable" && parameter.Attribute.NullableSpecified)
                        {
                            parameterElement.Add(new XAttribute("Nullable", parameter.Nullable));
                            return true;
                        }

                        return false;
                    });

                    queryElement.Add(parameterElement);
                }
            }

            private static void WriteQueryReference(XElement containerElement, EntityQueryReferenceBuilder queryRef)
            {
                var queryElement = new XElement(Ns + "EntityQuery");

                if (!String.IsNullOrEmpty(queryRef.Name))
                    queryElement.Add(new XAttribute("Name", queryRef.Name));

                WriteAttribute<EntityQueryAttribute>(queryElement, queryRef.Attribute);
                containerElement.Add(queryElement);
            }

            private static void WriteDataSources(XElement containerElement, EntityContainerBuilder container)
            {
                foreach (var dataSource in container.DataSources)
                    WriteDataSource(containerElement, dataSource);
            }

            private static void WriteDataSource(XElement containerElement, EntityDataSourceBuilder dataSource)
            {
                var dataSourceElement = new XElement(Ns + "EntityDataSource");

                if (!String.IsNullOrEmpty(dataSource.Name))
                    dataSourceElement.Add(new XAttribute("Name", dataSource.Name));

                WriteAttribute<EntityDataSourceAttribute>(dataSourceElement, dataSource.Attribute);
                containerElement.Add(dataSourceElement);
            }

            private static void WriteEntities(XElement containerElement, EntityContainerBuilder container)
            {
                foreach (var entity in container.Entities)
                    WriteEntity(containerElement, entity);
            }

            private static void WriteEntity(XElement containerElement, EntityTypeBuilder entity)
            {
                var entityElement = new XElement(Ns + "EntityType");

                if (!String.IsNullOrEmpty(entity.Name))
                    entityElement.Add(new XAttribute("Name", entity.Name));

                WriteAttribute<EntityTypeAttribute>(entityElement, entity.Attribute);
                WriteEntityMembers(entityElement, entity);
                containerElement.Add(entityElement);
            }

            private static void WriteEntityMembers(XElement entityElement, EntityTypeBuilder entity)
            {
                foreach (var member in entity.Members.OrderBy(m => m.Position))
                {
                    XElement memberElement = null;

                    if (member is EntityPropertyBuilder)
                    {
                        var property = (EntityPropertyBuilder)member;

                        memberElement = new XElement(Ns + "EntityProperty");

                        if (!String.IsNullOrEmpty(property.Name))
                            memberElement.Add(new XAttribute("Name", property.Name));

                        WriteAttribute<EntityPropertyAttribute>(memberElement, property.Attribute, m =>
                        {
                            if (m.Name == "Nullable" && property.Attribute.NullableSpecified)
                            {
                                memberElement.Add(new XAttribute("Nullable", property.Nullable));
                                return true;
                            }

                            return false;
                        });
                    }
                    else
                    {
                        var association = (EntityAssociationBuilder)member;

                        memberElement = new XElement(Ns + "EntityAssociation");

                        if (!String.IsNullOrEmpty(association.Name))
                            memberElement.Add(new XAttribute("Name", association.Name));

                        WriteAttribute<EntityAssociationAttribute>(memberElement, association.Attribute);
                        if (association.IsMany)
                            memberElement.Add(new XAttribute("IsMany", association.IsMany));
                    }

                    entityElement.Add(memberElement);
                }
            }

            private static void WriteAttribute<T>(XElement element, System.Attribute attribute)
            {
                WriteAttribute<T>(element, attribute, null);
            }

            private static void WriteAttribute<T>(XElement element, System.Attribute attribute, Func<MemberInfo, bool> handlerCallback)
            {
                for (var type = typeof(T); type != typeof(System.Attribute); type = type.BaseType)
                {
                    foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    {
                        if (handlerCallback == null || !handlerCallback(property))
                            WriteAttribute(element, property, attribute);
                    }
                }
            }

            private static void WriteAttribute(XElement element, PropertyInfo property, object instance)
            {
                var value = property.GetValue(instance, null);
                var defaultValue = TypeUtilEx.GetDefault(property);

                if (value != null && !value.Equals(defaultValue))
                    element.Add(new XAttribute(property.Name, value));
            }
        }
	}
}
