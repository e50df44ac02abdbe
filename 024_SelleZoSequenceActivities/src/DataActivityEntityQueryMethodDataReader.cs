/*
 * Presents query results as a forward-only row reader for data activities and supplies the
 * expression support that gives each row a concrete type. The reader wraps either an enumerable or
 * a single object in an enumerator and records the element type. When an expression is normalized
 * with this reader as its data source, the attribute on Item either registers the reader's
 * EntityQuery in the parse scope or registers a filter. That filter treats types from the element
 * type's assembly as well known, and the expression is then converted to the element type.
 */
namespace SelleZo.Sequence.Activities
{
    using System;
    using System.Collections;
    using DynamicData = SelleZo.Sequence.Dynamic.Data;
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Data.Modeling;
    using SelleZo.Sequence.Expressions;
    using SelleZo.Sequence.Expressions.Compilation;
    using SelleZo.Sequence.Utility;

    sealed class DataActivityEntityQueryMethodDataReader : DynamicData.IMethodDataReader
    {
        IEnumerator enumerator;
        Type elementType;
        EntityQuery entityQuery;
        DataActivityEntityQueryWellKnownTypeFilter entityQueryWellKnownTypeFilter;

        /// <summary>
        /// An enumerable such as a list of rows is enumerated as is, with the element type taken
        /// from its type. Any other object becomes a one-element sequence typed by its runtime
        /// type.
        /// </summary>
        internal DataActivityEntityQueryMethodDataReader(object rows, EntityQuery entityQuery)
        {
            IEnumerable enumerable = rows as IEnumerable;

            if (enumerable != null)
            {
                enumerator = enumerable.GetEnumerator();
                elementType = TypeUtil.GetEnumerableElementType(rows.GetType());
            }
            else
            {
                enumerator = new object[] { rows }.GetEnumerator();
                elementType = rows.GetType();
            }

            this.entityQuery = entityQuery;
        }


        /// <summary>
        /// Sets only the element type and query and leaves the enumerator unset, so this instance
        /// serves for type information rather than for reading rows.
        /// </summary>
        internal DataActivityEntityQueryMethodDataReader(Type elementType, EntityQuery entityQuery)
        {
            this.elementType = elementType;
            this.entityQuery = entityQuery;
        }

        internal Type ElementType { get { return elementType; } }

        internal EntityQuery EntityQuery { get { return entityQuery; } }

        internal DataActivityEntityQueryWellKnownTypeFilter EntityQueryWellKnownTypeFilter
        {
            get
            {
                // Creates the filter once and then returns the same instance. Because the filter
                // does not override equality, the normalizer's Contains check compares by
                // reference and therefore depends on getting this cached instance back.
                if (entityQueryWellKnownTypeFilter == null)
                {
                    entityQueryWellKnownTypeFilter = new DataActivityEntityQueryWellKnownTypeFilter(elementType);
                }
                return entityQueryWellKnownTypeFilter;
            }
        }

        [DataActivityEntityQueryMethodDataReaderExpressionNormalizer]
        public object Item { get { return enumerator.Current; } }

        /// <summary>
        /// Advances the underlying enumerator. Item is only meaningful after this has returned
        /// true.
        /// </summary>
        public bool MoveNext()
        {
            return enumerator.MoveNext();
        }

        #region IMethodDataReader Members
        /// <summary>
        /// Owner, MoveTo and GetMemberValue throw NotSupportedException, so callers through the
        /// interface can only read Item.
        /// </summary>
        object DynamicData.IMethodDataReader.Owner
        {
            get { throw new System.NotSupportedException(); }
        }

        object DynamicData.IMethodDataReader.Item
        {
            get { return this.Item; }
        }

        void DynamicData.IMethodDataReader.MoveTo(int index)
        {
            throw new System.NotSupportedException();
        }

        object DynamicData.IMethodDataReader.GetMemberValue(string expression)
        {
            throw new System.NotSupportedException();
        }
        #endregion
    }

    sealed class DataActivityEntityQueryMethodDataReaderExpressionNormalizerAttribute : ExpressionNormalizerAttribute
    {
        public override System.Linq.Expressions.Expression Normalize(System.Linq.Expressions.Expression expression, ExpressionParseContext context)
        {
            DataActivityEntityQueryMethodDataReader dataReader = context.RuntimeExpr.DataSource as DataActivityEntityQueryMethodDataReader;

            // Readers typed as object are left unchanged, since there is no narrower type to
            // convert to.
            if (dataReader != null && dataReader.ElementType != typeof(object))
            {
                // A known query goes into the scope keyed by the expression. Without one, the type
                // filter is added, at most once per context.
                if (dataReader.EntityQuery != null)
                {
                    context.Scope.Add(expression, typeof(EntityQuery), dataReader.EntityQuery);
                }
                else if (!context.WellKnownTypeFilters.Contains(dataReader.EntityQueryWellKnownTypeFilter))
                {
                    context.WellKnownTypeFilters.Add(dataReader.EntityQueryWellKnownTypeFilter);
                }
                return System.Linq.Expressions.Expression.Convert(expression, dataReader.ElementType);
            }

            return expression;
        }
    }

    sealed class DataActivityEntityQueryWellKnownTypeFilter : IWellKnownTypeFilter
    {
        System.Reflection.Assembly assembly;

        internal DataActivityEntityQueryWellKnownTypeFilter(Type elementType) { this.assembly = elementType.Assembly; }

        /// <summary>
        /// A type counts as well known only when it comes from the same assembly as the element
        /// type.
        /// </summary>
        bool IWellKnownTypeFilter.IsWellKnownType(Type type)
        {
            return this.assembly == type.Assembly;
        }
    }
}
