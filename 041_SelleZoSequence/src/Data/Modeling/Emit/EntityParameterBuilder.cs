using System;
using System.ComponentModel;

using SelleZo.Sequence;
using SelleZo.Sequence.Collections;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.DataAnnotations;

namespace SelleZo.Sequence.Data.Modeling.Emit
{
    /// <summary>
    /// Provides a means to define a parameter for a data query method.
    /// </summary>
    public sealed class EntityParameterBuilder : IEntityModelBuilderElement
    {
        private EntityQueryBuilder declaringQuery;
        private string name;
        private object state;
        /// <summary>
        /// All contract settings except Name and State are held on this attribute.
        /// </summary>
        private EntityParameterAttribute attribute;
        private int position;

        internal EntityParameterBuilder(EntityQueryBuilder declaringQuery, string name, EntityParameterAttribute attribute)
        {
            this.declaringQuery = declaringQuery;
            this.name = name;
            this.attribute = attribute;
        }

        /// <summary>
        /// Gets the <see cref="EntityQueryBuilder"/> instance to which the parameter builder belongs.
        /// </summary>
        [Browsable(false)]
        [IgnoreValidation]
        public EntityQueryBuilder DeclaringQuery
        {
            get { return declaringQuery; }
        }

        #region Contract Properties

        /// <summary>
        /// Gets or sets the name of the parameter.
        /// </summary>
        [Browsable(false)]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Gets or sets the name of the data column to which the parameter is mapped.
        /// </summary>
        public string DataSourceName
        {
            get
            {
                // An empty DataSourceName maps the parameter to a column with the parameter's own
                // name; for example, a parameter named "Id" with no source name maps to "Id".
                string dataSourceName = attribute.DataSourceName;
                if (string.IsNullOrEmpty(dataSourceName))
                {
                    return Name;
                }
                return dataSourceName;
            }
            // Assigning null or "" brings back the fallback to Name rather than storing an empty
            // mapping.
            set { attribute.DataSourceName = value; }
        }

        /// <summary>
        /// Gets or sets the native database type of the data column to which the parameter is mapped.
        /// </summary>
        public string DataSourceType
        {
            get { return attribute.DataSourceType; }
            set { attribute.DataSourceType = value; }
        }

        /// <summary>
        /// Gets or sets the display name for the parameter.
        /// </summary>
        public string DisplayName
        {
            get
            {
                // Like DataSourceName, an empty display name falls back to Name.
                string displayName = attribute.DisplayName;
                if (string.IsNullOrEmpty(displayName))
                {
                    return Name;
                }
                return displayName;
            }
            set { attribute.DisplayName = value; }
        }

        /// <summary>
        /// Gets or sets a string that specifies the expression for a data source
        /// to which the current member is mapped.
        /// </summary>
        [StringExpressionValidation(IsParenthesized=false)]
        public string DataSourceExpression
        {
            get { return attribute.DataSourceExpression; }
            set { attribute.DataSourceExpression = value; }
        }

        /// <summary>
        /// Gets or sets a value that defines whether the parameter is a
        /// method argument or a query result.
        /// </summary>
        public EntityParameterMask Mask
        {
            get { return attribute.Mask; }
            set { attribute.Mask = value; }
        }

        /// <summary>
        /// Gets or sets a value that defines the data type of the parameter.
        /// </summary>
		public EntityTypeKind TypeKind
		{
			get { return attribute.TypeKind; }
			set { attribute.TypeKind = value; }
		}

        /// <summary>
        /// Gets or sets a value indicating whether the parameter data type can accept nulls.
        /// </summary>
        public bool Nullable
        {
            get { return attribute.Nullable; }
            set { attribute.Nullable = value; }
        }

        /// <summary>
        /// Gets or sets an object that contains state information for the runtime.
        /// </summary>
        [Browsable(false)]
        public object State
        {
            get { return state; }
            set { state = value; }
        }        

        #endregion

        #region Internal Properties

        internal EntityParameterAttribute Attribute
        {
            get { return attribute; }
        }

        /// <summary>
        /// Gets or sets a value that designates the ordinal position of a parameter
        /// among all parameters of a data query method.
        /// </summary>
        internal int Position
        {
            get { return position; }
            set { position = value; }
        }

        #endregion

        #region IEntityModelBuilderElement Implementation
        
        /// <summary>
        /// Parameters report the query that declares them as their parent.
        /// </summary>
        IEntityModelBuilderElement IEntityModelBuilderElement.Parent
        {
            get
            {
                return DeclaringQuery;
            }
        }

        #endregion
    }
}
