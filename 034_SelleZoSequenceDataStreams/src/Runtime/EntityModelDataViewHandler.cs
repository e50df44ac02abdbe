/*
 * Handles a data-view request by binding its where and order-by parameter values, running the
 * view's named entity query in a data context, and returning the materialized rows in a response.
 * ProcessRequestAsync gathers values through each parameter descriptor's binding, lazily creates
 * one data context manager that carries the request's RuntimeExpression, and passes everything to
 * EntityModelDataViewExecutor. The executor chooses between two paths. Parameterizable queries
 * receive where values as positional arguments, while other queries are filtered, grouped,
 * projected and sorted afterwards through dynamic LINQ strings. When a Where string refers to
 * dashboard filter parameters, a chain of expression visitors rewrites the parsed predicate
 * comparison by comparison before it is applied.
 */
namespace SelleZo.Sequence.DataStreams.Runtime
{
    using System;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Text;
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Data.Modeling;
    using SelleZo.Sequence.DataStreams.Contracts;
    using SelleZo.Sequence.DataStreams.Utility;
    using SelleZo.Sequence.Expressions;
    using SelleZo.Sequence.Linq;

    /// <summary>
    /// Request handler for one data view; the descriptor lists fixed at construction decide which
    /// where and order-by values every request yields, and the data context manager it creates is
    /// shared by all requests it serves.
    /// </summary>
    internal sealed class EntityModelDataViewHandler
        : IRequestHandler, IDisposable
    {
        private EntityDataModel dataModel;
        private IServiceProvider serviceProvider;
        private EntityModelDataView dataView;
        /// <summary>
        /// Null until the first CreateDataContext call, then reused; released only through the
        /// explicit IDisposable.Dispose below.
        /// </summary>
        private DataContextManager dataContextManager;
        /// <summary>
        /// Each descriptor's binding writes its entries into the shared where-values dictionary, in
        /// list order, so a later binding can overwrite an earlier key.
        /// </summary>
        private IList<ParameterDescriptor> whereParameterDescriptors;
        private IList<ParameterDescriptor> orderByParameterDescriptors;

        internal EntityModelDataViewHandler(EntityDataModel dataModel, IServiceProvider serviceProvider, EntityModelDataView dataView, IList<ParameterDescriptor> whereParameterBindings, IList<ParameterDescriptor> orderByParameterBindings)
        {
            this.dataModel = dataModel;
            this.serviceProvider = serviceProvider;
            this.dataView = dataView;
            this.whereParameterDescriptors = whereParameterBindings;
            this.orderByParameterDescriptors = orderByParameterBindings;
        }

        public async Task<IResponse> ProcessRequestAsync(IRequest request, CancellationToken cancellationToken)
        {
            // Yielding first makes the caller get a pending task back at once, so the remaining
            // work runs asynchronously even when every binding completes synchronously.
            await Task.Yield();

            // Registered before any binding runs, so the request can dispose this handler, and
            // with it the data context manager, even if a later step throws.
            request.RegisterForDispose(this);
            // Direct cast: any request that is not a DataViewRequest throws InvalidCastException
            // here.
            DataViewRequest dataViewRequest = (DataViewRequest)request;
            DataViewResponse response = new DataViewResponse();
            // Name and Id are copied from the request so the caller can match the response to the
            // request that produced it.
            response.Name = dataViewRequest.Name;
            response.Id = dataViewRequest.Id;
            IDictionary<String, Object> whereParametersValues = await GetWhereParameterValuesAsync(dataViewRequest).ConfigureAwait(false);
            IOrderedDictionary orderByParameters = await GetOrderByParameterValuesAsync(dataViewRequest).ConfigureAwait(false);

            // The query is materialized with ToList inside this using block, so rows are read
            // while the data context is still open.
            using (DataContext dataContext = CreateDataContext(dataViewRequest))
            {
                // An unknown query name is handled in Execute, which throws through ThrowUtil when
                // queryType is null.
                EntityQuery queryType = dataContext.EntityModel.GetQuery(dataView.QueryName);

                EntityModelDataViewExecutor executor = new EntityModelDataViewExecutor(dataView, dataModel);
                IQueryable query = executor.Execute(dataContext, queryType, whereParametersValues, orderByParameters);
                // Cancellation is checked once, after the query is composed and before rows are
                // read; parameter binding and materialization do not observe the token.
                cancellationToken.ThrowIfCancellationRequested();

                response.Status = (int)ResponseStatusCode.OK;
                // Decided by the runtime type of the query object. IDataRow results are wrapped so
                // that only non-association members of the query's element type are written.
                if (typeof(IQueryable<IDataRow>).IsAssignableFrom(query.GetType()))
                {
                    response.Data = new DataRowCollection(queryType.ElementType, ((IQueryable<IDataRow>)query).ToList());
                }
                else
                {
                    // Any other element type is returned as a plain list; OfType<Object> drops
                    // null elements.
                    response.Data = query.OfType<Object>().ToList();
                }
            }

            return response;
        }

        /// <summary>
        /// Lazily creates the manager from the first request only; later requests on the same
        /// handler reuse it, so their RuntimeExpression property is never read.
        /// </summary>
        private DataContext CreateDataContext(DataViewRequest request)
        {
            if (this.dataContextManager == null)
            {
                this.dataContextManager = new DataStreamDataContextManager(this.dataModel, this.serviceProvider, request.GetProperty<RuntimeExpression>(DataStreamPropertyKeys.RuntimeExpression));
            }

            return this.dataContextManager.GetDataContext();
        }

        private async Task<IDictionary<String, Object>> GetWhereParameterValuesAsync(DataViewRequest request)
        {
            // Case-insensitive keys, so bindings that write "Region" and "region" target the same
            // entry.
            Dictionary<String, Object> result = new Dictionary<String, Object>(StringComparer.OrdinalIgnoreCase);

            foreach (var descriptor in this.whereParameterDescriptors)
            {
                await descriptor.Binding.ExecuteBindingAsync(result, new ParameterBindingContext(request, descriptor)).ConfigureAwait(false);
            }

            return result;
        }

        private async Task<OrderedDictionary> GetOrderByParameterValuesAsync(DataViewRequest request)
        {
            Dictionary<String, Object> result = new Dictionary<String, Object>(StringComparer.OrdinalIgnoreCase);

            foreach (var descriptor in this.orderByParameterDescriptors)
            {
                await descriptor.Binding.ExecuteBindingAsync(result, new ParameterBindingContext(request, descriptor)).ConfigureAwait(false);
            }

            OrderedDictionary orderedResult = new OrderedDictionary(StringComparer.OrdinalIgnoreCase);
            foreach (KeyValuePair<String, Object> pair in result)
            {
                orderedResult.Add(pair.Key, pair.Value);
            }

            return orderedResult;
        }

        private IDictionary<String, Object> EscapeParameterKeys(IDictionary<String, Object> parameters)
        {
            Dictionary<String, Object> result = new Dictionary<String, Object>(parameters.Count, StringComparer.OrdinalIgnoreCase);
            foreach (var pair in parameters)
            {
                String key = pair.Key;
                if (String.IsNullOrEmpty(key) == false)
                {
                    result.Add("@" + key, pair.Value);
                }
            }

            return result;
        }

        /// <summary>
        /// Explicit implementation, reached through the disposal registered in ProcessRequestAsync;
        /// does nothing when no data context was ever requested.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (this.dataContextManager != null)
            {
                this.dataContextManager.Dispose();
            }
        }

        /// <summary>
        /// Data context manager that adds the request's RuntimeExpression to the common services of
        /// the contexts it creates.
        /// </summary>
        private class DataStreamDataContextManager : DataContextManager
        {
            private RuntimeExpression rt;

            public DataStreamDataContextManager(DataModel primaryModel, IServiceProvider serviceProvider, RuntimeExpression rt)
                : base(primaryModel, serviceProvider)
            {
                this.rt = rt;
            }

            protected override DataContextCommonServices CreateCommonServices()
            {
                // Starts from the base services and adds the RuntimeExpression on top, so every
                // base service stays available.
                DataContextCommonServices commonServices = new DataContextCommonServices(base.CreateCommonServices());
                commonServices.AddService<RuntimeExpression>(this.rt);
                return commonServices;
            }
        }

        /// <summary>
        /// Raw output for IDataRow results: WriteTo emits an array with one object per row and one
        /// property per non-association member of the entity type, read from the row by member
        /// name.
        /// </summary>
        private class DataRowCollection
            : IRawObject
        {
            private EntityType entityType;
            private IEnumerable<IDataRow> rows;

            public DataRowCollection(EntityType entityType, IEnumerable<IDataRow> rows)
            {
                this.entityType = entityType;
                this.rows = rows;
            }

            public void WriteTo(IRawObjectWriter writer)
            {
                writer.WriteStartArray();
                foreach (var row in rows)
                {
                    writer.WriteStartObject();
                    // Members are iterated in the entity type's order, so every row object has the
                    // same property sequence.
                    foreach (EntityProperty member in entityType.Members)
                    {
                        if (member.IsAssociation == false)
                        {
                            writer.WritePropertyName(member.Name);
                            writer.WriteValue(row[member.Name]);
                        }
                    }
                    writer.WriteEndObject();
                }

                writer.WriteEndArray();
            }
        }

        /// <summary>
        /// Turns an entity query plus bound where and order-by values into an IQueryable by
        /// applying the view's Where, GroupBy, Select and OrderBy settings.
        /// </summary>
        internal class EntityModelDataViewExecutor
        {
            private EntityModelDataView dataView;
            private EntityDataModel dataModel;

            internal EntityModelDataViewExecutor(EntityModelDataView dataView, EntityDataModel dataModel)
            {
                this.dataView = dataView;
                this.dataModel = dataModel;
            }


            /// <summary>
            /// Validates that the query exists, then dispatches on IsParameterizable. Where values
            /// are used on both paths, order-by values only on the non-parameterizable path.
            /// </summary>
            internal IQueryable Execute(DataContext dataContext, EntityQuery queryType, IDictionary<String, Object> whereParametersValues, IOrderedDictionary orderByParametersValues)
            {
                if (queryType == null)
                {
                    throw ThrowUtil.EntityModelDataQueryDoesNotExist(dataView.QueryName, dataModel.EntityModelNamespace);
                }

                IQueryable result;
                Object[] executeParameters = null;

                if (queryType.IsParameterizable)
                {
                    result = ExecuteParameterizableQuery(dataContext, queryType, whereParametersValues);
                }
                else
                {
                    result = ExecuteNonParameterizableQuery(dataContext, queryType, whereParametersValues, orderByParametersValues, executeParameters);
                }

                return result;
            }

            /// <summary>
            /// Steps run in a fixed order: Where on the raw query result, then GroupBy, then
            /// Select, then OrderBy. As a result, the OrderBy string is resolved against the shape
            /// produced by GroupBy and Select.
            /// </summary>
            private IQueryable ExecuteNonParameterizableQuery(DataContext dataContext, EntityQuery queryType, IDictionary<String, Object> whereParametersValues, IOrderedDictionary orderByParametersValues, Object[] executeParameters)
            {
                IQueryable result = dataContext.ExecuteDataQuery(dataView.QueryName, executeParameters).AsQueryable();

                result = this.ExecuteWhereExpressions(result, queryType, whereParametersValues);

                if (string.IsNullOrEmpty(dataView.GroupBy) == false)
                {
                    result = this.ExecuteGroupByExpression(result, queryType);
                }

                if (string.IsNullOrEmpty(dataView.Select) == false)
                {
                    result = this.ExecuteSelectExpression(result, queryType);
                }

                result = this.ExecuteOrderByExpressions(result, queryType, orderByParametersValues);

                return result;
            }

            /// <summary>
            /// Fills positional arguments for the query's declared parameters from the view's where
            /// parameters, then runs the query and applies only GroupBy and Select.
            /// </summary>
            private IQueryable ExecuteParameterizableQuery(DataContext dataContext, EntityQuery queryType, IDictionary<String, Object> whereParametersValues)
            {
                IQueryable result;
                // One slot per declared query parameter; slots for parameters without the In mask
                // are left null.
                Object[] executeParameters = new Object[queryType.Parameters.Count];

                // Builds "@Name" entries for every where parameter the view declares. A received
                // value is used when present. An unbound DashboardFilterParameter gets its data
                // type's default, e.g. an Int32 filter "Year" becomes "@Year" = 0, and any other
                // unbound parameter maps to its Parameter object.
                IDictionary<String, Object> whereParameters = new WhereParametersWithValues(dataView.WhereParameters, whereParametersValues.ToDictionary(k => "@" + k.Key, v => v.Value), p =>
                {
                    DashboardFilterParameter dfp = p as DashboardFilterParameter;
                    if (dfp != null)
                    {
                        return WhereQueryParametersModifier.GetDefaultValue(dfp.DataType);
                    }

                    return p;
                });

                if (whereParameters != null && whereParameters.Count > 0)
                {
                    // Each In parameter is looked up as "@" + its name, e.g. query parameter
                    // "Region" reads "@Region"; a missing entry throws
                    // ThrowUtil.EntityModelDataQueryParameterIsNotProvided.
                    for (int i = 0; i < queryType.Parameters.Count; i++)
                    {
                        var parameter = queryType.Parameters[i];
                        if ((parameter.Mask & EntityParameterMask.In) == EntityParameterMask.In)
                        {
                            Object value;
                            if (whereParameters.TryGetValue("@" + parameter.Name, out value) == false)
                            {
                                throw ThrowUtil.EntityModelDataQueryParameterIsNotProvided(dataView.QueryName, parameter.Name);
                            }

                            executeParameters[i] = value;
                        }
                    }
                }

                foreach (var wp in whereParameters)
                {
                    // Substring(1) strips the "@" prefix to test the original, unprefixed key in
                    // the received values.
                    if (!whereParametersValues.ContainsKey(wp.Key.Substring(1)))
                    {
                        if (((wp.Value as ParameterValue))?.Parameter is DashboardFilterParameter)
                        {
                            Object value = WhereQueryParametersModifier.GetDefaultValue((((wp.Value as ParameterValue))?.Parameter).DataType);
                            int index = whereParameters.ToList().IndexOf(wp);
                            executeParameters[index] = value;
                        }
                    }
                }

                result = dataContext.ExecuteDataQuery(dataView.QueryName, executeParameters).AsQueryable();
                // On this path, Where and OrderBy are not applied as LINQ. GroupBy is applied
                // only when set, and then Select only when set.
                if (string.IsNullOrEmpty(dataView.GroupBy) == false)
                {
                    result = this.ExecuteGroupByExpression(result, queryType);
                }
                result = this.ExecuteSelectExpression(result, queryType);
                return result;
            }

            /// <summary>
            /// Projects through the view's Select string, parsed against the declared query type;
            /// an empty string leaves the query unchanged.
            /// </summary>
            private IQueryable ExecuteSelectExpression(IQueryable query, EntityQuery declaredQueryType)
            {
                String selectExpression = dataView.Select;
                if (String.IsNullOrEmpty(selectExpression) == false)
                {
                    query = query.Select(declaredQueryType, selectExpression, null);
                }

                return query;
            }

            /// <summary>
            /// Callers invoke this only when GroupBy is non-empty, so the grouping string is always
            /// set here.
            /// </summary>
            private IQueryable ExecuteGroupByExpression(IQueryable query, EntityQuery declaredQueryType)
            {
                String groupByExpression = dataView.GroupBy;
                query = query.GroupBy(declaredQueryType, groupByExpression, null);

                return query;
            }

            private IQueryable ExecuteWhereExpressions(IQueryable query, EntityQuery declaredQueryType, IDictionary<String, Object> whereValues)
            {
                String whereExpression = null;
                IDictionary<String, Object> boundParameters = null;

                if (dataView.AutoGenerateWhereClause)
                {
                    if (String.IsNullOrEmpty(dataView.Where) == false)
                    {
                        throw ThrowUtil.EntityModelDataSourceDoesNotSupportWhereWhenAutoGenerateWhereClauseIsTrue(dataView.Name);
                    }

                    if (whereValues != null && whereValues.Count> 0)
                    {
                        boundParameters = new Dictionary<String, Object>(whereValues.Count);
                        StringBuilder whereExpressionBuilder = new StringBuilder();

                        Int32 parameterIndex = 0;
                        foreach (KeyValuePair<String, Object> whereValue in whereValues)
                        {
                            String propertyName = whereValue.Key;
                            // The string form is used only to skip null or empty values; the
                            // original object is what gets bound.
                            String value = whereValue.Value == null ? null : whereValue.Value.ToString();

                            if (String.IsNullOrEmpty(propertyName) == false &&
                                String.IsNullOrEmpty(value) == false)
                            {
                                String parameterName = "@p" + (parameterIndex++);
                                if (whereExpressionBuilder.Length > 0)
                                {
                                    whereExpressionBuilder.Append(" AND ");
                                }

                                whereExpressionBuilder.Append(propertyName);
                                whereExpressionBuilder.Append(" == ");
                                whereExpressionBuilder.Append(parameterName);

                                boundParameters.Add(parameterName, whereValue.Value);
                            }
                        }

                        // Empty when every value was skipped, in which case no filter is applied
                        // below.
                        whereExpression = whereExpressionBuilder.ToString();
                    }
                }
                else
                {
                    whereExpression = dataView.Where;
                    // Every received value is bound as "@" + key, case-insensitively, so the Where
                    // string refers to them as @Name.
                    boundParameters = whereValues.ToDictionary(k => "@" + k.Key, v => v.Value, StringComparer.OrdinalIgnoreCase);
                }

                if (String.IsNullOrEmpty(whereExpression) == false)
                {
                    // Unbound dashboard filters are wrapped in ParameterValue so the parsed
                    // predicate still contains them and the modifier can find them. Other unbound
                    // parameters pass through as their Parameter objects.
                    WhereParametersWithValues whereParameters = new WhereParametersWithValues(dataView.WhereParameters, boundParameters, p =>
                    {
                        if ((p is DashboardFilterParameter) == false)
                        {
                            return p;
                        }

                        return new ParameterValue(p);
                    });
                    // When the view declares where parameters, the predicate is parsed with them
                    // and then rewritten; without declared parameters the plain bound values are
                    // used directly.
                    if (whereParameters.Count > 0)
                    {
                        LambdaExpression whereLambda;

                        Expression whereExpressionResult = query.Where(declaredQueryType, whereExpression, whereParameters).Expression;
                        whereLambda = WhereParametersExpressionModifier.Modify(whereExpressionResult, query.ElementType, boundParameters);

                        // Builds a fresh Queryable.Where call on the original query expression
                        // with the rewritten lambda. Quote is needed because Queryable.Where takes
                        // an Expression<Func<T, bool>> argument, not a delegate.
                        query = query.Provider.CreateQuery(Expression.Call(
                            typeof(Queryable),
                            "Where",
                            new Type[] { query.ElementType },
                            query.Expression, Expression.Quote(whereLambda))
                            );
                    }
                    else
                    {
                        query = query.Where(declaredQueryType, whereExpression, boundParameters);
                    }
                }

                return query;
            }

            /// <summary>
            /// Auto mode joins the non-empty values, not the keys, as the sort list, e.g. Sort1 =
            /// "Name", Sort2 = "", Sort3 = "Date DESC" gives "Name, Date DESC". A non-string value
            /// makes the cast throw InvalidCastException. Otherwise the view's OrderBy string is
            /// used with "@"-prefixed values.
            /// </summary>
            private IQueryable ExecuteOrderByExpressions(IQueryable query, EntityQuery declaredQueryType, IOrderedDictionary orderByParameters)
            {
                String orderByExpression = null;
                IDictionary<String, Object> boundParameters = null;

                if (dataView.AutoGenerateOrderByClause)
                {
                    if (String.IsNullOrEmpty(dataView.OrderBy) == false)
                    {
                        throw ThrowUtil.EntityModelDataSourceDoesNotSupportOrderByWhenAutoGenerateOrderByClauseIsTrue(dataView.Name);
                    }

                    if (orderByParameters != null && orderByParameters.Count > 0)
                    {
                        StringBuilder orderByExpressionBuilder = new StringBuilder();

                        foreach (DictionaryEntry orderByParameter in orderByParameters)
                        {
                            String columnName = (String)orderByParameter.Value;

                            if (String.IsNullOrEmpty(columnName) == false)
                            {
                                if (orderByExpressionBuilder.Length > 0)
                                {
                                    orderByExpressionBuilder.Append(", ");
                                }

                                orderByExpressionBuilder.Append(columnName);
                            }
                        }

                        orderByExpression = orderByExpressionBuilder.ToString();
                    }
                }
                else
                {
                    orderByExpression = dataView.OrderBy;
                    // Copies the ordered entries into a case-insensitive dictionary, then re-keys
                    // them with "@" so the OrderBy string can refer to @Name.
                    boundParameters = new Func<IDictionary<String, Object>>(() =>
                    {
                        Dictionary<String, Object> d = new Dictionary<String, Object>(orderByParameters.Count, StringComparer.OrdinalIgnoreCase);
                        foreach (DictionaryEntry valuePair in orderByParameters)
                        {
                            d[(String)valuePair.Key] = valuePair.Value;
                        }

                        return d;
                    }).Invoke().ToDictionary(k => "@" + k.Key, v => v.Value, StringComparer.OrdinalIgnoreCase);
                }

                // Nothing is sorted when the resulting string is null or empty; in auto mode
                // boundParameters stays null.
                if (String.IsNullOrEmpty(orderByExpression) == false)
                {
                    query = query.OrderBy(declaredQueryType, orderByExpression, boundParameters);
                }

                return query;
            }

            private class WhereParametersWithValues
                : IDictionary<String, Object>
            {
                private Dictionary<String, Object> innerDictionary;

                internal WhereParametersWithValues(ParameterCollection parameters, IDictionary<string, object> receivedParameters, Func<Parameter, Object> missingParameterValueGenerator)
                {
                    // The inner dictionary uses the default, case-sensitive comparer. Only the
                    // lookup into receivedParameters follows that dictionary's own comparer.
                    this.innerDictionary = parameters.ToDictionary(k => "@" + k.Name, v =>
                    {
                        Object value;
                        return receivedParameters.TryGetValue("@" + v.Name, out value)
                            ? value
                            : missingParameterValueGenerator.Invoke(v);
                    });
                }

                public object this[string key]
                {
                    get
                    {
                        return this.innerDictionary[key];
                    }
                    set
                    {
                        throw new InvalidOperationException("This dictionary does not support setting items");
                    }
                }

                public ICollection<string> Keys
                {
                    get { return this.innerDictionary.Keys; }
                }

                public ICollection<object> Values
                {
                    // Returns a new list copy on each call, so changes to it do not reach the
                    // inner dictionary.
                    get { return this.innerDictionary.Values.Cast<Object>().ToList(); }
                }

                public int Count
                {
                    get { return this.innerDictionary.Count; }
                }

                public bool IsReadOnly
                {
                    get { return true; }
                }

                public void Add(string key, object value)
                {
                    throw new InvalidOperationException("This dictionary does not support adding new items");
                }

                public void Add(KeyValuePair<string, object> item)
                {
                    throw new InvalidOperationException("This dictionary does not support adding new items");
                }

                public void Clear()
                {
                    throw new InvalidOperationException("This dictionary does not support Clear method.");
                }

                public bool Contains(KeyValuePair<string, object> item)
                {
                    return this.innerDictionary.Contains(item);
                }

                public bool ContainsKey(string key)
                {
                    return this.innerDictionary.ContainsKey(key);
                }

                public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
                {
                    ((ICollection<KeyValuePair<String, Object>>)this.innerDictionary).CopyTo(array, arrayIndex);
                }

                public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
                {
                    return this.innerDictionary.GetEnumerator();
                }

                public bool Remove(string key)
                {
                    throw new InvalidOperationException("This dictionary does not support Remove method");
                }

                public bool Remove(KeyValuePair<string, object> item)
                {
                    throw new InvalidOperationException("This dictionary does not support Remove method");
                }

                public bool TryGetValue(string key, out object value)
                {
                    return this.innerDictionary.TryGetValue(key, out value);
                }

                IEnumerator IEnumerable.GetEnumerator()
                {
                    return this.innerDictionary.GetEnumerator();
                }
            }

            /// <summary>
            /// Rewrites one comparison that mentions a dashboard filter value. Modify creates a
            /// fresh instance per comparison, so the modified and found flags never carry over
            /// between comparisons.
            /// </summary>
            private class WhereParametersExpressionModifier
                : ExpressionVisitor
            {
                private IDictionary<String, Object> boundParameters;
                private bool modified;
                private bool foundParameterValue;
                private Expression modifiedExpression;

                private WhereParametersExpressionModifier(IDictionary<String, Object> parameters)
                {
                    this.boundParameters = parameters;
                }

                /// <summary>
                /// Finds row comparisons in the parsed Where call, rewrites each one, and splices
                /// the results back into the predicate's lambda body. The new lambda reuses the
                /// original IDataRow parameter so existing references stay bound.
                /// </summary>
                internal static LambdaExpression Modify(Expression whereExpression, Type queryElementType, IDictionary<String, Object> boundParameters)
                {
                    // Only comparisons that touch the row parameter are rewritten, and each one is
                    // put back in its own place in the predicate, so AndAlso and OrElse are kept.
                    ICollection<Expression> whereExpressions = WherePredicateParametersExpressionFinder.Find(whereExpression);
                    List<Expression> modifiedExpressions = new List<Expression>();
                    foreach (Expression expression in whereExpressions)
                    {
                        WhereParametersExpressionModifier modifier = new WhereParametersExpressionModifier(boundParameters);
                        modifiedExpressions.Add(modifier.Visit(expression));
                    }

                    if (modifiedExpressions.Count == 0)
                    {
                        // With no row comparisons, the predicate becomes an always-true lambda
                        // over a new parameter of the query's element type.
                        return Expression.Lambda(Expression.Constant(true), Expression.Parameter(queryElementType));
                    }
                    else
                    {
                        // Keyed by the original node instances, which use reference equality, so
                        // each comparison maps to its own rewrite even when two are structurally
                        // identical.
                        Dictionary<Expression, Expression> replacements = new Dictionary<Expression, Expression>();
                        Int32 index = 0;
                        foreach (Expression expression in whereExpressions)
                        {
                            replacements[expression] = modifiedExpressions[index++];
                        }

                        return Expression.Lambda(
                            ComparisonReplacer.ReplaceInPredicate(whereExpression, replacements),
                            WhereDataRowParameterExpressionFinder.Find(whereExpression)
                            );
                    }
                }

                /// <summary>
                /// Resets the flag, visits the expression, and reports whether a Convert.ChangeType
                /// conversion was met during the visit.
                /// </summary>
                private Boolean TryModifyWhereExpression(Expression expression, out Expression modifiedExpression)
                {
                    this.modified = false;
                    modifiedExpression = this.Visit(expression);

                    return this.modified;
                }

                /// <summary>
                /// Children are descended into only once a DashboardFilterParameter value has been
                /// seen in this node or an earlier one; otherwise the node is returned untouched.
                /// </summary>
                public override Expression Visit(Expression node)
                {
                    if (this.foundParameterValue || ParameterValueSearcher.IsFound<DashboardFilterParameter>(node))
                    {
                        this.foundParameterValue = true;
                        return base.Visit(node);
                    }

                    return node;
                }

                /// <summary>
                /// Both operands are visited for their side effect on the modified flag. If either
                /// held a ChangeType conversion, the whole binary node is replaced by the
                /// expression VisitUnary recorded.
                /// </summary>
                protected override Expression VisitBinary(BinaryExpression node)
                {
                    base.Visit(node.Left);
                    base.Visit(node.Right);

                    if (this.modified)
                    {
                        return this.modifiedExpression;
                    }
                    else
                    {
                        return base.VisitBinary(node);
                    }
                }

                /// <summary>
                /// Looks for a conversion wrapped around Convert.ChangeType, which is how a
                /// ParameterValue's value appears in the parsed predicate.
                /// </summary>
                protected override Expression VisitUnary(UnaryExpression node)
                {
                    MethodCallExpression operand = node.Operand as MethodCallExpression;
                    if (operand != null &&
                        operand.Method.DeclaringType == typeof(Convert) &&
                        operand.Method.Name == "ChangeType")
                    {
                        //We have found Convert.ChangeType(((ParameterValue)constant.Value).Value, type)

                        MethodCallExpression newExpression = null;
                        if (ParameterValueUpdater.TryUpdate(operand, this.boundParameters, out newExpression))
                        {
                            this.modifiedExpression = node.Update(newExpression);
                        }
                        else
                        {
                            // An unresolved parameter turns the comparison into constant true,
                            // which removes its filtering effect from an AND chain.
                            this.modifiedExpression = Expression.Constant(true, typeof(Boolean));
                        }
                        this.modified = true;
                    }

                    return base.VisitUnary(node);
                }
            }

            /// <summary>
            /// This replaces mapped nodes and returns the body of the last lambda visited that has
            /// an IDataRow parameter.
            /// </summary>
            private class ComparisonReplacer
                : ExpressionVisitor
            {
                private IDictionary<Expression, Expression> replacements;
                private Expression predicateBody;

                private ComparisonReplacer(IDictionary<Expression, Expression> replacements)
                {
                    this.replacements = replacements;
                }

                /// <summary>
                /// Returns the collected body, or null when no lambda with an IDataRow parameter
                /// was visited.
                /// </summary>
                internal static Expression ReplaceInPredicate(Expression expression, IDictionary<Expression, Expression> replacements)
                {
                    ComparisonReplacer replacer = new ComparisonReplacer(replacements);
                    replacer.Visit(expression);

                    return replacer.predicateBody;
                }

                public override Expression Visit(Expression node)
                {
                    Expression replacement;
                    // A mapped node is returned as is, without visiting its children.
                    if (node != null && this.replacements.TryGetValue(node, out replacement))
                    {
                        return replacement;
                    }

                    return base.Visit(node);
                }

                protected override Expression VisitLambda<T>(Expression<T> node)
                {
                    Expression body = this.Visit(node.Body);
                    // Matched by simple type name, not type identity. Because the body is visited
                    // first, an enclosing lambda finishes last and its body wins over nested ones.
                    if (node.Parameters.Any(p => p.Type.Name == "IDataRow"))
                    {
                        this.predicateBody = body;
                    }

                    return node.Update(body, node.Parameters);
                }
            }

            /// <summary>
            /// Replaces a ParameterValue read inside Convert.ChangeType with a typed constant taken
            /// from the bound values.
            /// </summary>
            private class ParameterValueUpdater
                : ExpressionVisitor
            {
                private IDictionary<String, Object> boundParameters;
                private bool updated;

                private ParameterValueUpdater(IDictionary<String, Object> boundParameters)
                {
                    this.boundParameters = boundParameters;
                }

                internal static bool TryUpdate(MethodCallExpression expression, IDictionary<String, Object> boundParameters, out MethodCallExpression updatedExpression)
                {
                    ParameterValueUpdater updater = new ParameterValueUpdater(boundParameters);
                    updatedExpression = (MethodCallExpression)updater.Visit(expression);

                    return updater.updated;
                }

                protected override Expression VisitMethodCall(MethodCallExpression node)
                {
                    // Assumes the call's first argument is a member access on a constant and the
                    // second is a constant Type; any other shape throws InvalidCastException.
                    ParameterValue pValue = ((ConstantExpression)((MemberExpression)node.Arguments[0]).Expression).Value as ParameterValue;
                    Object value;
                    if (pValue != null && this.boundParameters.TryGetValue(pValue.Name, out value))
                    {
                        Type type = (Type)((ConstantExpression)node.Arguments[1]).Value;

                        // The constant is typed with the requested conversion type, taken from the
                        // call's second argument.
                        return Expression.Constant(value, type);
                    }

                    return base.VisitMethodCall(node);
                }
            }

            private static class WhereQueryParametersModifier
            {
                /// <summary>
                /// Returns false, an empty Guid, boxed Int32 0 for every numeric kind (including
                /// Int64 and Decimal), 1970-01-01 for the date and time kinds, and an empty string
                /// for any other type.
                /// </summary>
                internal static object GetDefaultValue(ParameterDataType parameterDataType)
                {
                    switch (parameterDataType)
                    {
                        case ParameterDataType.Boolean:
                            return false;
                        case ParameterDataType.Guid:
                            return new Guid();
                        case ParameterDataType.SByte:
                        case ParameterDataType.Byte:
                        case ParameterDataType.Int16:
                        case ParameterDataType.UInt16:
                        case ParameterDataType.Int32:
                        case ParameterDataType.UInt32:
                        case ParameterDataType.Int64:
                        case ParameterDataType.UInt64:
                        case ParameterDataType.Single:
                        case ParameterDataType.Double:
                        case ParameterDataType.Decimal:
                        case ParameterDataType.Currency:
                            return 0;
                        case ParameterDataType.DateTime:
                        case ParameterDataType.Date:
                        case ParameterDataType.Time:
                            return new DateTime(1970, 1, 1);
                    }

                    return string.Empty;
                }
            }

            /// <summary>
            /// Returns the IDataRow-named parameter of the last lambda visited that has one, or
            /// null when none does. Visiting is pre-order, so an inner lambda overrides its
            /// enclosing one.
            /// </summary>
            private class WhereDataRowParameterExpressionFinder
                : ExpressionVisitor
            {
                private ParameterExpression dataRowParameterExpression;

                private WhereDataRowParameterExpressionFinder()
                {
                }

                internal static ParameterExpression Find(Expression expression)
                {
                    WhereDataRowParameterExpressionFinder finder = new WhereDataRowParameterExpressionFinder();
                    finder.Visit(expression);

                    return finder.dataRowParameterExpression;
                }

                protected override Expression VisitLambda<T>(Expression<T> node)
                {
                    foreach (ParameterExpression param in node.Parameters)
                    {
                        if (param.Type.Name == "IDataRow")
                        {
                            this.dataRowParameterExpression = param;
                            break;
                        }
                    }

                    return base.VisitLambda(node);
                }
            }

            /// <summary>
            /// Collects ==, !=, &lt;, &lt;=, &gt; and &gt;= nodes that mention an IDataRow
            /// parameter. A matched node is not descended into, while AndAlso, OrElse and other
            /// nodes are traversed. For example, r["A"] == x &amp;&amp; r["B"] &gt; y yields two
            /// entries.
            /// </summary>
            private class WherePredicateParametersExpressionFinder
                : ExpressionVisitor
            {
                internal readonly Collection<Expression> Expressions;

                private WherePredicateParametersExpressionFinder()
                {
                    this.Expressions = new Collection<Expression>();
                }

                internal static ICollection<Expression> Find(Expression expression)
                {
                    var finder = new WherePredicateParametersExpressionFinder();
                    finder.Visit(expression);

                    return finder.Expressions;
                }

                protected override Expression VisitBinary(BinaryExpression node)
                {
                    if (node.NodeType == ExpressionType.Equal ||
                        node.NodeType == ExpressionType.GreaterThan ||
                        node.NodeType == ExpressionType.GreaterThanOrEqual ||
                        node.NodeType == ExpressionType.NotEqual ||
                        node.NodeType == ExpressionType.LessThan ||
                        node.NodeType == ExpressionType.LessThanOrEqual)
                    {
                        if (DataRowSearcher.IsFound(node))
                        {
                            this.Expressions.Add(node);
                            return node;
                        }
                    }

                    return base.VisitBinary(node);
                }
            }

            /// <summary>
            /// Reports whether any member access reads from a constant ParameterValue whose
            /// Parameter is assignable to the target type; the default target is Parameter itself.
            /// </summary>
            private class ParameterValueSearcher
                : ExpressionVisitor
            {
                private bool found;
                private Type parameterType;

                private ParameterValueSearcher()
                {
                    this.parameterType = typeof(Parameter);
                }

                private ParameterValueSearcher(Type parameterType)
                {
                    this.parameterType = parameterType;
                }

                internal static bool IsFound(Expression expression)
                {
                    ParameterValueSearcher searcher = new ParameterValueSearcher();
                    searcher.Visit(expression);

                    return searcher.found;
                }

                internal static bool IsFound<T>(Expression expression)
                    where T : Parameter
                {
                    ParameterValueSearcher searcher = new ParameterValueSearcher(typeof(T));
                    searcher.Visit(expression);

                    return searcher.found;
                }

                public override Expression Visit(Expression node)
                {
                    // Short-circuits: after the first match, the rest of the tree is not visited.
                    if (this.found)
                    {
                        return node;
                    }

                    return base.Visit(node);
                }

                protected override Expression VisitMember(MemberExpression node)
                {
                    if (node.Expression.Type == typeof(ParameterValue))
                    {
                        ConstantExpression constant = node.Expression as ConstantExpression;
                        if (constant != null && parameterType.IsAssignableFrom(((ParameterValue)constant.Value).Parameter.GetType()))
                        {
                            this.found = true;
                        }
                    }

                    return base.VisitMember(node);
                }
            }

            /// <summary>
            /// Reports whether any parameter node in the tree has a type simply named IDataRow; it
            /// stops visiting after the first match.
            /// </summary>
            private class DataRowSearcher
                : ExpressionVisitor
            {
                private bool found;

                internal static bool IsFound(Expression expression)
                {
                    DataRowSearcher searcher = new DataRowSearcher();
                    searcher.Visit(expression);

                    return searcher.found;
                }

                public override Expression Visit(Expression node)
                {
                    if (this.found)
                    {
                        return node;
                    }

                    return base.Visit(node);
                }

                protected override Expression VisitParameter(ParameterExpression node)
                {
                    if (node.Type.Name == "IDataRow")
                    {
                        this.found = true;
                    }

                    return base.VisitParameter(node);
                }
            }
        }
    }
}
