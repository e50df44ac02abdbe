/*
 * Narrows table-backed queries to rows whose system key fields equal values from an
 * ISystemValueProvider service. For each query over a table, GetSelectKeyProperties maps the LINQ
 * data source's key field names to system members the provider supports. Each member with a
 * non-default value becomes an equality test, and the tests are joined with AndAlso. The resulting
 * Where lambda over IEnumerable of IDataRow is passed to the provider's load options for that
 * query, and subclasses can change the members or fields used through the two virtual methods.
 */
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace SelleZo.Sequence.Linq
{
    public class EntityLoadOptionsBehavior : IEntityLoadOptionsBehavior
    {
        #region Constructors

        public EntityLoadOptionsBehavior()
        {
        }

        #endregion

        #region IEntityLoadOptionsBehavior Members

        /// <summary>
        /// Does nothing when no system value provider is registered, and a query that yields no
        /// usable key property gets no filter.
        /// </summary>
        public void ApplyBehavior(IEntityProvider provider, EntityContainer container)
        {
            ISystemValueProvider systemValueProvider;

            systemValueProvider = provider.CommonServices.GetService<ISystemValueProvider>();
            if (systemValueProvider == null)
            {
                // There are no system value providers
                return;
            }

            // NOTE:
            // ----------------------------------------------------------------
            //	Calculate a generic lambda expression:
            //	
            //	Expression<Func<IEnumerable<TRow>, IEnumerable<TRow>>> predicate = p1 =>
            //		from p2 in p1
            //		where 
            //			(((p2.Field("q_CompanyID") == 0) && p2.Field("q_CostCenterID")) == 0)
            //		select p2

            foreach (EntityQuery query in container.Queries)
            {
                // Only table (LINQ) sources can take an in-memory Where over IDataRow.
                if (query.DataSource.TypeKind != EntityDataSourceTypeKind.Table)
                {
                    // NOTE: We cannot apply primary key filtering behavior to other collections
                    //	other than IQueryable or IEnumerable.
                    continue;
                }

                // IEnumerable<TRow> p1
                ParameterExpression p1 = Expression.Parameter(typeof(IEnumerable<IDataRow>), "p1");

                // TRow p2
                ParameterExpression p2 = Expression.Parameter(typeof(IDataRow), "p2");


                // Fetch property key fields to be applied to the equation
                List<Expression> equalityLeftOperandExpressions = new List<Expression>();
                foreach (var selectKeyProperty in GetSelectKeyProperties(query, systemValueProvider))
                {
                    object defaultValue = systemValueProvider.GetValue(selectKeyProperty);
                    // For example, if a key member is int and the provider returns 0 or null, that
                    // field adds no condition, so an unset system value never restricts rows.
                    if (defaultValue == null || Object.Equals(defaultValue, TypeUtil.GetDefaultValue(selectKeyProperty.ClrType)))
                    {
                        // Skip if default value
                        continue;
                    }

                    // p2.Field("q_CompanyID")
                    MethodCallExpression equalityLeftExpression = Expression.Call(
                        p2,
                        // NOTE: Field<T> extension method, because system fields should not be sensitive normalized
                        TypeUtilEx.GetEntityDataRowFieldGenericMethod(selectKeyProperty.ClrType),
                        new Expression[] { Expression.Constant(selectKeyProperty.Name) });

                    // 0
                    Expression equalityRightExpression = Expression.Constant(defaultValue, selectKeyProperty.ClrType);

                    // p2.Field("q_CompanyID")) == 0
                    Expression equalityComparisonExpression = Expression.Equal(equalityLeftExpression, equalityRightExpression);

                    // Each test compares the row's typed field with a constant typed as the
                    // member's CLR type, so both operands of Expression.Equal have the same type.
                    equalityLeftOperandExpressions.Add(equalityComparisonExpression);
                }

                if (equalityLeftOperandExpressions.Count > 0)
                {
                    Expression andLeftOperandExpression = null;
                    // Folds from the left: tests A, B and C become ((A && B) && C), so evaluation
                    // stops at the first field that does not match.
                    foreach (var equalityLeftOperandExpression in equalityLeftOperandExpressions)
                    {
                        if (andLeftOperandExpression == null)
                        {
                            andLeftOperandExpression = equalityLeftOperandExpression;
                            continue;
                        }

                        // (((p2.Field("q_CompanyID") == 0) && p2.Field("q_CostCenterID")) == 0)
                        andLeftOperandExpression = Expression.AndAlso(andLeftOperandExpression, equalityLeftOperandExpression);
                    }

                    // p1 => from p2 in p1 where (((p2.Field("q_CompanyID") == 0) && p2.Field("q_CostCenterID")) == 0) select p2
                    Expression<Func<IEnumerable<IDataRow>, IEnumerable<IDataRow>>> predicate = Expression.Lambda<Func<IEnumerable<IDataRow>, IEnumerable<IDataRow>>>(
                            Expression.Call(
                                typeof(Enumerable),
                                "Where",
                                new Type[] { typeof(IDataRow) },
                                p1,
                                Expression.Lambda<Func<IDataRow, bool>>(
                                    andLeftOperandExpression,
                                    p2
                            )
                        ),
                        p1
                    );

                    // The lambda is built and applied once per query; it takes the whole row
                    // sequence and returns the filtered one.
                    provider.LoadOptions.Apply(query, predicate);
                }
            }
        }
        /// <summary>
        /// Returns an empty list when the underlying source is not a LinqDataSourceDefinition or
        /// declares no key fields.
        /// </summary>
        protected virtual IEnumerable<EntityProperty> GetSelectKeyProperties(EntityQuery query, ISystemValueProvider systemValueProvider)
        {
            List<EntityProperty> keyProperties = new List<EntityProperty>();

            var ds = query.DataSource.UnderlinedDataSource as LinqDataSourceDefinition;
            if (ds != null)
            {
                var keyFields = GetSelectKeyDataFields(ds);

                if (keyFields != null)
                {
                    foreach (var fieldName in keyFields)
                    {
                        // Adds every member whose data source name matches the key field, ignoring
                        // case, and that is a system member the provider supports. A field named
                        // twice adds its member twice.
                        foreach (var member in query.ElementType.Members)
                        {
                            if (string.Equals(fieldName, member.DataSourceName, StringComparison.OrdinalIgnoreCase) &&
                                member.IsSystem && systemValueProvider.IsSupported(member))
                            {
                                keyProperties.Add(member);
                            }
                        }
                    }
                }
            }

            return keyProperties;
        }
        /// <summary>
        /// Override point for supplying key field names other than those the data source declares.
        /// </summary>
        protected virtual string[] GetSelectKeyDataFields(LinqDataSourceDefinition ds)
        {
            return ds.KeyFields;
        }
        #endregion

    }
}
