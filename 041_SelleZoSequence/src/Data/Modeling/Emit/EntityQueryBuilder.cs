/*
 * Describes one named query of an entity container: its settings, cache policy and an ordered set
 * of parameters. Name, parameterizability and State are kept on the builder, while type kind, data
 * source, element type and display name live in the EntityQueryAttribute passed in by the
 * container. Parameters are keyed case-insensitively and numbered from 1 in the order they are
 * defined. The cache policy builder is created on first read over the same attribute.
 */
namespace SelleZo.Sequence.Data.Modeling.Emit
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Collections;
    using SelleZo.Sequence.DataAnnotations;
    
    [ValidationProvider(typeof(EntityQueryBuilderValidationProvider))]
    public sealed class EntityQueryBuilder : IEntityModelBuilderElement
    {
        /// <summary>
        /// Counts parameters defined so far; each new parameter takes the next value as its
        /// Position, starting at 1.
        /// </summary>
        private int lastDefinedParameterPosition;
        private EntityContainerBuilder container;
        private String name;
        private Boolean isParameterizable;
        private OrderedDictionary<String, EntityParameterBuilder> parameters;
        private EntityQueryCachePolicyBuilder cachePolicy;
        /// <summary>
        /// Opaque value for callers; nothing in this class reads it.
        /// </summary>
        private Object state;
        private EntityQueryAttribute attribute;

        internal EntityQueryBuilder(EntityContainerBuilder container, String name, bool isParameterizable, EntityQueryAttribute attribute)
        {
            this.container = container;
            this.name = name;
            this.isParameterizable = isParameterizable;
            // OrdinalIgnoreCase makes "Id" and "ID" the same parameter name for lookup, definition
            // and removal.
            this.parameters = new OrderedDictionary<string, EntityParameterBuilder>(StringComparer.OrdinalIgnoreCase);
            this.attribute = attribute;
            this.lastDefinedParameterPosition = 0;
        }

        internal EntityQueryBuilder(EntityContainerBuilder container, String name, EntityQueryResultKind resultKind, bool isParameterizable, EntityQueryAttribute attribute)
        {
            this.container = container;
            this.name = name;
            this.isParameterizable = isParameterizable;
            this.parameters = new OrderedDictionary<string, EntityParameterBuilder>(StringComparer.OrdinalIgnoreCase);
            this.attribute = attribute;
            this.lastDefinedParameterPosition = 0;
        }

        [Browsable(false)]
        [IgnoreValidation]
        public EntityContainerBuilder Container
        {
            get
            {
                return this.container;
            }
        }

        /// <summary>
        /// The name is held on the builder only, so renaming leaves the attribute untouched.
        /// </summary>
        [EntityQueryNameValidator]
        [Category("General")]
        [DisplayName("(Name)")]
        [BasicUIBrowsable(true)]
        public String Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        [Browsable(false)]
        [IgnoreValidation]
        [DisplayName("Type")]
        [ReadOnly(true)]
        public EntityQueryTypeKind TypeKind
        {
            get
            {
                return this.attribute.TypeKind;
            }
            set
            {
                this.attribute.TypeKind = value;
            }
        }

        [Browsable(false)]
        [IgnoreValidation]
        public String DataSource
        {
            get
            {
                return this.attribute.DataSource;
            }
            set
            {
                this.attribute.DataSource = value;
            }
        }

        [Browsable(false)]
        [IgnoreValidation]
        public String ElementType
        {
            get
            {
                return this.attribute.ElementType;
            }
            set
            {
                this.attribute.ElementType = value;
            }
        }

        [Browsable(false)]
        public Boolean IsParameterizable
        {
            get
            {
                return this.isParameterizable;
            }
            set
            {
                this.isParameterizable = value;
            }
        }

        [Browsable(false)]
        public ReadOnlyCollection<EntityParameterBuilder> Parameters
        {
            get
            {
                // A copy of the current parameters; later definitions or removals do not show up
                // in a collection already returned.
                return new ReadOnlyCollection<EntityParameterBuilder>(this.parameters.Values.ToList());
            }
        }

        [BasicUIBrowsable(true)]
        [Category("General")]
        [DisplayName("Display Name")]
        public String DisplayName
        {
            get
            {
                String retval = this.attribute.DisplayName;
                // An unset or empty display name reads as the query name, for example "Orders"
                // when only the name is set.
                if (String.IsNullOrEmpty(retval))
                {
                    return Name;
                }
                return retval;
            }
            set
            {
                this.attribute.DisplayName = value;
            }
        }

        [Browsable(false)]
        public EntityQueryCachePolicyBuilder CachePolicy
        {
            get
            {
                // Created on the first read and reused after that, so every caller gets the same
                // builder over this query's attribute.
                if (this.cachePolicy == null)
                {
                    this.cachePolicy = new EntityQueryCachePolicyBuilder(this.attribute);
                }
                return this.cachePolicy;
            }
        }

        [Browsable(false)]
        [IgnoreValidation]
        public Object State
        {
            get
            {
                return this.state;
            }
            set
            {
                this.state = value;
            }
        }

        internal EntityQueryAttribute Attribute
        {
            get
            {
                return this.attribute;
            }
        }

        public EntityParameterBuilder GetParameter(String parameterName)
        {
            EntityParameterBuilder retVal;
            // An unknown name leaves retVal null, so the method returns null rather than throwing.
            this.parameters.TryGetValue(parameterName, out retVal);
            return retVal;
        }

        public EntityParameterBuilder DefineParameter(String parameterName)
        {
            return DefineParameter(parameterName, new EntityParameterAttribute());
        }

        /// <summary>
        /// Removal does not renumber: define A and B (positions 1 and 2), remove A, and B stays at
        /// 2.
        /// </summary>
        public void RemoveParameter(String parameterName)
        {
            this.parameters.Remove(parameterName);
        }

        /// <summary>
        /// Only the dictionary is emptied; the position counter keeps its value, so the next
        /// defined parameter continues from the last number used.
        /// </summary>
        public void ClearParameters()
        {
            this.parameters.Clear();
        }

        internal EntityParameterBuilder DefineParameter(String parameterName, EntityParameterAttribute parameterAttribute)
        {
            EntityParameterBuilder retVal = new EntityParameterBuilder(this, parameterName, parameterAttribute);
            // Unlike the import and annotation Define methods of the model builder, this adds
            // without first looking for an entry under the same name.
            this.parameters.Add(parameterName, retVal);
            // The counter moves only after Add returns, so a failed Add leaves it unchanged; the
            // first parameter gets 1 and the second gets 2.
            retVal.Position = ++this.lastDefinedParameterPosition;
            return retVal;
        }

        #region IModelBuilderElement Members

        /// <summary>
        /// The container is this query's parent in the tree of model builder elements.
        /// </summary>
        IEntityModelBuilderElement IEntityModelBuilderElement.Parent
        {
            get { return this.Container; }
        }

        #endregion
    }
}
