/*
 * Builds an editable description of an entity model from imports, annotations and one container,
 * then turns it into an EntityModel. Create starts either empty or, given a non-empty XML
 * fragment, parses the fragment through XmlEntityModelFactory and lets that factory produce the
 * filled builder. Imports share one dictionary: plain imports are keyed by namespace and aliased
 * ones by "ref:" plus the alias. Annotations are keyed by qualified name, and each Define method
 * returns the entry already stored under a key instead of adding a second one. CreateModel passes
 * the builder to an untyped or typed context type builder and wraps the built result in an
 * AttributedEntityModel.
 */
namespace SelleZo.Sequence.Data.Modeling.Emit
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Xml;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Collections;
    using SelleZo.Sequence.DataAnnotations;

    [ValidationProvider(typeof(EntityModelBuilderValidationProvider))]
    public sealed class EntityModelBuilder
    {
        /// <summary>
        /// Holds plain and aliased imports together: an import with alias "crm" sits under the key
        /// "ref:crm", while a plain import of namespace Sales sits under "Sales".
        /// </summary>
        private OrderedDictionary<string, EntityImportBuilder> imports;
        /// <summary>
        /// Null until a DefineContainer overload runs; the builder keeps at most one container at a
        /// time.
        /// </summary>
        private EntityContainerBuilder container;
        private OrderedDictionary<XmlQualifiedName, EntityAnnotationBuilder> annotations;

        internal EntityModelBuilder()
        {
            this.imports = new OrderedDictionary<string, EntityImportBuilder>();
            this.annotations = new OrderedDictionary<XmlQualifiedName, EntityAnnotationBuilder>();
            this.container = null;
        }

        [IgnoreValidation]
        public ReadOnlyCollection<EntityImportBuilder> Imports
        {
            get
            {
                // ToList copies the values, so a collection already returned does not reflect
                // imports defined or removed later.
                return new ReadOnlyCollection<EntityImportBuilder>(this.imports.Values.ToList());
            }
        }

        public EntityContainerBuilder Container
        {
            get
            {
                return this.container;
            }
        }

        [IgnoreValidation]
        public ReadOnlyCollection<EntityAnnotationBuilder> Annotations
        {
            get
            {
                return new ReadOnlyCollection<EntityAnnotationBuilder>(this.annotations.Values.ToList());
            }
        }

        public static EntityModelBuilder Create()
        {
            return new EntityModelBuilder();
        }

        public static EntityModelBuilder Create(string modelFragment)
        {
            // A null or empty fragment gives an empty builder and is never handed to the XML
            // parser.
            if (!String.IsNullOrEmpty(modelFragment))
            {
                return Create(XmlEntityModelFactory.FromXml(modelFragment));
            }
            return Create();
        }

        public static EntityModelBuilder Create(EntityModelFactory modelFactory)
        {
            return modelFactory.CreateBuilder();
        }

        public EntityImportBuilder GetImport(string ns)
        {
            EntityImportBuilder retval;
            // TryGetValue leaves retval null when the key is absent, so an unknown namespace
            // returns null rather than throwing.
            this.imports.TryGetValue(ns, out retval);
            return retval;
        }

        public EntityImportBuilder GetAliasedImport(string alias)
        {
            EntityImportBuilder retval;
            // Aliased imports are stored under the "ref:" prefix, so the alias is prefixed here to
            // match the key DefineImport used.
            this.imports.TryGetValue("ref:" + alias, out retval);
            return retval;
        }

        public EntityAnnotationBuilder GetAnnotation(string name, string ns)
        {
            EntityAnnotationBuilder retval;
            this.annotations.TryGetValue(new XmlQualifiedName(name, ns), out retval);
            return retval;
        }

        public EntityImportBuilder DefineImport(string ns)
        {
            return DefineImport(new EntityImportAttribute(ns));
        }

        public EntityImportBuilder DefineAliasedImport(string alias, string importNamespace)
        {
            return DefineImport(new EntityImportAttribute(alias, importNamespace));
        }

        public void RemoveImport(string importNamespace)
        {
            this.imports.Remove(importNamespace);
        }

        public void RemoveAliasedImport(string alias)
        {
            this.imports.Remove("ref:" + alias);
        }

        public EntityContainerBuilder DefineContainer()
        {
            // Each call replaces any earlier container with a new one, and whatever the old
            // container held is no longer reachable from this builder.
            this.container = new EntityContainerBuilder(this, new EntityContainerAttribute((string)EntityNamespace.Self));
            return this.container;
        }

        public EntityAnnotationBuilder DefineAnnotation(string name, string ns)
        {
            return DefineAnnotation(new EntityAnnotationAttribute(name, ns));
        }

        public void RemoveAnnotation(string name, string ns)
        {
            this.annotations.Remove(new XmlQualifiedName(name, ns));
        }

        internal void ClearAliasedImports()
        {
            // Keys are gathered first and removed in a second loop, so the dictionary is not
            // changed while it is being enumerated.
            List<string> removeKeyList = new List<string>();
            foreach (var pair in this.imports)
            {
                if (pair.Key.StartsWith("ref:"))
                {
                    removeKeyList.Add(pair.Key);
                }
            }
            // remove out keys
            foreach (string key in removeKeyList)
            {
                this.imports.Remove(key);
            }
        }

        internal EntityContainerBuilder DefineContainer(EntityContainerAttribute containerAttribute)
        {
            this.container = new EntityContainerBuilder(this, containerAttribute);
            return this.container;
        }

        internal EntityImportBuilder DefineImport(EntityImportAttribute importAttr)
        {
            // The alias decides the key: alias "crm" with namespace Sales gives "ref:crm", while
            // an empty or null alias gives "Sales".
            var key = String.IsNullOrEmpty(importAttr.Alias) ? importAttr.Namespace : "ref:" + importAttr.Alias;
            EntityImportBuilder retval = null;
            // Defining a key that already exists returns the stored builder and ignores the new
            // attribute, so repeated definitions add nothing.
            if (!this.imports.TryGetValue(key, out retval))
            {
                retval = new EntityImportBuilder(this, importAttr);
                this.imports.Add(key, retval);
            }
            return retval;
        }

        internal EntityAnnotationBuilder DefineAnnotation(EntityAnnotationAttribute annotationAttr)
        {
            // Name and namespace together form the key, so the same name in two namespaces gives
            // two separate annotations.
            var key = new XmlQualifiedName(annotationAttr.Name, annotationAttr.Namespace);
            EntityAnnotationBuilder retval = null;
            if (!this.annotations.TryGetValue(key, out retval))
            {
                retval = new EntityAnnotationBuilder(this, annotationAttr);
                this.annotations.Add(key, retval);
            }
            return retval;
        }

        internal EntityModel CreateModel(IEntityModelWorkspace workspace)
        {
            // With no CLR context type, an untyped context type builder describes the model from
            // this builder alone.
            return this.CreateModel(new UntypedContextTypeBuilder(this, workspace), workspace);
        }

        internal EntityModel CreateModel(Type contextType, IEntityModelWorkspace workspace)
        {
            return this.CreateModel(new TypedContextTypeBuilder(this, workspace, contextType), workspace);
        }

        /// <summary>
        /// Both CreateModel overloads end here; the context type builder produces the type that
        /// AttributedEntityModel is built over, together with the workspace.
        /// </summary>
        private EntityModel CreateModel(ContextTypeBuilder contextTypeBuilder, IEntityModelWorkspace workspace)
        {
            return new AttributedEntityModel(contextTypeBuilder.Build(), workspace);
        }
    }
}
