/*
 * Picks a validator for an entity query based on how the query is backed: a database table, a
 * stored procedure, a service method or a file. Each validator runs inside the shared validation
 * framework, which calls PreProcessValidation, ValidateInstance and PostProcessValidation in turn.
 * Findings go into context.Errors as errors or warnings; they are not thrown. Data source
 * definitions are read from the "ModelDataSources" entry of the context state, keyed by the data
 * source name of the query's entity type. For service queries, expressions are parsed against a
 * cloned runtime context whose input is a parameters dictionary, so that query parameter
 * references resolve to their declared types.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Data.Modeling.Emit;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Dynamic.Data;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.ComponentModel
{
    /// <summary>
    /// Registered as a ValidationProvider for EntityQueryBuilder instances. It returns one of the
    /// nested validators below, chosen by the query's TypeKind.
    /// </summary>
    internal sealed class EntityQueryBuilderValidationProvider : ValidationProvider
    {
        #region ValidationProvider Members

        /// <summary>
        /// Returns null when the instance is not an EntityQueryBuilder, so callers must allow for a
        /// missing validator.
        /// </summary>
        public override Validator GetValidator(Object instance, System.IServiceProvider serviceProvider)
        {
            Validator validator = null;
            

            // A safe cast is used, so any other type of object falls through to the null result
            // and no exception is thrown.
            var type = instance as EntityQueryBuilder;

            if (type != null)
            {
                // Each of the four known kinds gets its own nested validator. Every one of them
                // shares the base class below for reaching the entity type and the data sources.
                switch (type.TypeKind)
                {
                    case EntityQueryTypeKind.Table:
                        validator = new TableQueryBuilderValidator((EntityQueryBuilder)instance);
                        break;
                    case EntityQueryTypeKind.StoredProcedure:
                        validator = new StoredProcedureQueryValidator((EntityQueryBuilder)instance);
                        break;
                    case EntityQueryTypeKind.Service:
                        validator = new ServiceQueryValidator((EntityQueryBuilder)instance);
                        break;
                    case EntityQueryTypeKind.File:
                        validator = new FileQueryBuilderValidator((EntityQueryBuilder)instance);
                        break;
                    // For kinds not listed above, validation is handed back to the framework's
                    // general lookup.
                    default:
                        {
                            validator = Validator.GetValidator(instance, serviceProvider);
                            break;
                        }
                }
            }

            // Holds either the chosen validator, the framework's fallback result, or null for a
            // non-query instance.
            return validator;
        }

        #endregion

        #region EntityQueryBuilderValidator

        /// <summary>
        /// Base for the query validators. It brings together the typed instance, the entity type
        /// the query returns, the data source lookup, and the pushing and popping of source paths.
        /// </summary>
        private abstract class EntityQueryBuilderValidator : Validator
        {
            /// <summary>
            /// Hides the base Instance with a typed view. The constructor only ever receives an
            /// EntityQueryBuilder, so the cast holds.
            /// </summary>
            protected new EntityQueryBuilder Instance
            {
                get { return (EntityQueryBuilder)base.Instance; }
            }

            /// <summary>
            /// Looks up the entity on every access. Because Single is used, it throws when no
            /// entity, or more than one, is named after the query's ElementType.
            /// </summary>
            protected EntityTypeBuilder EntityType
            {
                get
                {
                    // The lookup is an exact string comparison against Instance.ElementType, and
                    // nothing is cached between calls.
                    return Instance.Container.Entities.Single(e => e.Name == Instance.ElementType);
                }
            }

            public EntityQueryBuilderValidator(EntityQueryBuilder instance)
                : base(instance)
            {
            }

            /// <summary>
            /// The framework must have stored the collection under "ModelDataSources" in
            /// context.State before validation starts. The direct cast fails if some other type is
            /// stored there.
            /// </summary>
            protected DataSourceDefinitionCollection GetDataSources(ValidationContext context)
            {
                return (DataSourceDefinitionCollection)context.State["ModelDataSources"];
            }

            /// <summary>
            /// The query name is pushed after the base step, so context.SourceFullPath includes
            /// this query for every error reported in ValidateInstance.
            /// </summary>
            protected override void PreProcessValidation(ValidationContext context)
            {
                base.PreProcessValidation(context);
                context.Sources.Push(Instance.Name);
            }

            /// <summary>
            /// Pops the name pushed in PreProcessValidation. Pushes and pops must stay paired, or
            /// the paths of later validations would carry a stale query name.
            /// </summary>
            protected override void PostProcessValidation(ValidationContext context)
            {
                base.PostProcessValidation(context);
                context.Sources.Pop();
            }

            /// <summary>
            /// Validates the data source through whatever validator the framework returns for it.
            /// Its findings land in the same context.Errors list as the query's own.
            /// </summary>
            protected void ValidateDataSourceDefinition(DataSourceDefinition definition, ValidationContext context)
            {
                Validator validator = Validator.GetValidator(definition, context.Provider);
                validator.Validate(context);
            }
        }

        #endregion

        #region TableQueryBuilderValidator

        /// <summary>
        /// Checks a table-backed query. The data source must be a table definition, the mapped
        /// columns must exist and agree with each property, a primary key should be present, and
        /// associations must name their members.
        /// </summary>
        private class TableQueryBuilderValidator : EntityQueryBuilderValidator
        {
            public TableQueryBuilderValidator(EntityQueryBuilder instance)
                : base(instance)
            {

            }

            /// <summary>
            /// The order matters: the type check returns early, the data source itself is validated
            /// next, and columns are compared only when the table state reports that the table
            /// exists.
            /// </summary>
            protected override void ValidateInstance(ValidationContext context)
            {
                // Validate the existence of the Data Source

                var dataSourceDefinition = GetDataSources(context)[EntityType.DataSource] as DbTableDataSourceDefinition;

                // A missing entry or a data source of another kind both end up here, as an error.
                // Nothing else is checked for this query.
                if (dataSourceDefinition == null)
                {
                    var error = new ValidationError(
                        string.Format("The data source {0} of query {1} is not a table data source", EntityType.DataSource, Instance.Name),
                        ValidationErrorLevel.Error,
                        null,
                        context.SourceFullPath,
                        Instance);
                    context.Errors.Add(error);
                    return;
                }

                // Runs before the state lookup below, since that state is read from the context by
                // table full name.
                ValidateDataSourceDefinition(dataSourceDefinition, context);

                // The state is fetched by table full name. When it says the table is absent,
                // column checks are skipped, but the key and association checks still run.
                var dataSourceState = DbTableDataSourceDefinitionValidationState.GetTableDataSourceStateFromContext(context, dataSourceDefinition.TableFullName);
                if (dataSourceState.Exists)
                {
                    ValidateFieldsInDataSource(context, dataSourceDefinition);
                }

                // These two checks run whether or not the table exists, because they depend only
                // on the model.
                ValidatePrimaryKeyExists(context);
                ValidateAssociations(context);
            }

            /// <summary>
            /// Each association must name both a related display member and related key members. A
            /// missing entity is reported as an error instead of throwing.
            /// </summary>
            private void ValidateAssociations(ValidationContext context)
            {
                // FirstOrDefault is used here, unlike the Single in EntityType, so an absent
                // entity leads to the else branch.
                EntityTypeBuilder entity = Instance.Container.Entities.FirstOrDefault(e => e.Name == Instance.ElementType);
                if (entity != null)
                {
                    foreach (var association in entity.Associations)
                    {
                        // Both checks run on their own, so one association can produce two errors.
                        if (String.IsNullOrEmpty(association.RelatedDisplayMember))
                        {
                            var error = new ValidationError(
                                string.Format(RsEx.CmValEntityAssociationWithoutDisplayMember, association.Name),
                                ValidationErrorLevel.Error,
                                null,
                                context.SourceFullPath,
                                Instance);
                            context.Errors.Add(error);
                        }
                        if (String.IsNullOrEmpty(association.RelatedKeyMembers))
                        {
                            var error = new ValidationError(
                                string.Format(RsEx.CmValEntityAssociationWithoutKeyMembers, association.Name),
                                ValidationErrorLevel.Error,
                                null,
                                context.SourceFullPath,
                                Instance);
                            context.Errors.Add(error);
                        }
                    }
                }
                else
                {
                    // The message names both the element type and the query.
                    var error = new ValidationError(
                               string.Format(RsEx.CmValEntityTypeDoesNotExist, Instance.ElementType, Instance.Name),
                               ValidationErrorLevel.Error,
                               null,
                               context.SourceFullPath,
                               Instance);
                    context.Errors.Add(error);
                }
            }

            /// <summary>
            /// Only persistent properties are compared with the table schema. Columns are found by
            /// DataSourceName, not by property name.
            /// </summary>
            private void ValidateFieldsInDataSource(ValidationContext context, DbTableDataSourceDefinition tableSourceDefinition)
            {
                // Validate the existence of the fields in the data source

                if (tableSourceDefinition != null)
                {
                    var dbTableSchema = tableSourceDefinition.TableSchema;

                    // Properties with IsPersistent false are skipped entirely.
                    foreach (EntityPropertyBuilder property in EntityType.Properties)
                    {
                        if (property.IsPersistent)
                        {
                            // The column name is checked with Contains before the indexer is used,
                            // so a missing column becomes a warning.
                            if (dbTableSchema.Columns.Contains(property.DataSourceName))
                            {
                                var column = dbTableSchema.Columns[property.DataSourceName];

                                // Validate nullable columns
                                ValidateNullableFields(context, property, column);

                                // Validate type
                                ValidateFieldDbType(context, property, column);

                                // Validate if property has a dependant
                                if (!String.IsNullOrEmpty(property.DependsOn))
                                {
                                    ValidateDependantField(context, property);
                                }
                            }
                            else
                            {
                                // A missing column is only a warning. Its source path is the bare
                                // query name, and the property is the source object.
                                var error = new ValidationError(
                                    string.Format(RsEx.CmValEntityPropertyNameMapping, property.DataSourceName),
                                    ValidationErrorLevel.Warning,
                                    null,
                                    Instance.Name,
                                    property);

                                context.Errors.Add(error);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Compares the column's DbType with the DbType the converter maps from the property's
            /// TypeKind. Any difference produces a warning.
            /// </summary>
            private void ValidateFieldDbType(ValidationContext context, EntityPropertyBuilder property, DbTableColumn tableColumn)
            {
                if (tableColumn.DbType != EntityTypeKindConverter.GetDbType(property.TypeKind))
                {
                    var error = new ValidationError(
                        string.Format(RsEx.CmValEntityPropertyDataTypeMismatch, property.Name),
                        ValidationErrorLevel.Warning,
                        null,
                        context.SourceFullPath,
                        this);
                    context.Errors.Add(error);
                }
            }

            /// <summary>
            /// A warning is raised only when the property is nullable but the column does not allow
            /// nulls. The reverse case is accepted.
            /// </summary>
            private void ValidateNullableFields(ValidationContext context, EntityPropertyBuilder property, DbTableColumn tableColumn)
            {
                if (!tableColumn.AllowDbNull && property.Nullable)
                {
                    var error = new ValidationError(
                        string.Format(RsEx.CmValEntityPropertyNullableMismatch, property.Name),
                        ValidationErrorLevel.Warning,
                        null,
                        this.ToString(),
                        this);
                    context.Errors.Add(error);
                }
            }

            /// <summary>
            /// Applies when the property names a member in DependsOn. The check looks only at
            /// whether that member is an association without KeyMembers.
            /// </summary>
            private void ValidateDependantField(ValidationContext context, EntityPropertyBuilder property)
            {
                string dependantMemberName = property.DependsOn;
                // The as-cast gives null when the member is missing or is not an association, and
                // then no error is raised. SingleOrDefault throws if two members share the name.
                EntityAssociationBuilder association = EntityType.Members.SingleOrDefault(m => m.Name == dependantMemberName) as EntityAssociationBuilder;

                if (association != null && String.IsNullOrEmpty(association.KeyMembers))
                {
                    var error = new ValidationError(
                        string.Format("The field {0} depends on member {1} that does not define any key members", property.Name, association.Name),
                        ValidationErrorLevel.Error,
                        null,
                        context.SourceFullPath,
                        property);
                    context.Errors.Add(error);
                }
            }

            /// <summary>
            /// A query whose entity has no property marked IsPrimaryKey gets a warning, not an
            /// error.
            /// </summary>
            private void ValidatePrimaryKeyExists(ValidationContext context)
            {
                var hasPrimaryKey = EntityType.Properties.Any(p => p.IsPrimaryKey);
                if (!hasPrimaryKey)
                {
                    var error = new ValidationError(
                      string.Format(RsEx.CmValQueryWithNoPrimaryKey, Instance.Name),
                      ValidationErrorLevel.Warning,
                      null,
                      context.SourceFullPath,
                      Instance);

                    context.Errors.Add(error);
                }
            }
        }

        #endregion

        #region StoredProcedureQueryValidator

        /// <summary>
        /// Checks a stored-procedure query. It asks the database for the procedure's result schema
        /// and compares it with the entity's properties.
        /// </summary>
        private class StoredProcedureQueryValidator : EntityQueryBuilderValidator
        {
            public StoredProcedureQueryValidator(EntityQueryBuilder instance)
                : base(instance)
            {

            }

            /// <summary>
            /// When the data source is not a DbDataSourceDefinition, nothing is checked and nothing
            /// is reported.
            /// </summary>
            protected override void ValidateInstance(ValidationContext context)
            {
                var dataSourceDefinition = GetDataSources(context)[EntityType.DataSource] as DbDataSourceDefinition;

                if (dataSourceDefinition != null)
                {
                    // The executor and the execution context built here are used only to read the
                    // result schema.
                    var dataSourceExecutor = DbDataSourceExecutorFactory.CreateDataSourceExecutor(dataSourceDefinition);
                    var executionContext = new DataSourceExecutionContext();

                    // Each parameter is filled with the default value of its CLR type, keyed by
                    // DataSourceName, so the schema call can run without real arguments. Nullable
                    // parameters come out as null.
                    if (Instance.IsParameterizable)
                    {
                        foreach (EntityParameterBuilder parameter in Instance.Parameters)
                        {
                            executionContext.ExecutionParameters[parameter.DataSourceName] =
                                TypeUtil.GetDefaultValue(
                                    EntityTypeKindConverter.GetType(parameter.TypeKind, parameter.Nullable));
                        }
                    }

                    // Every failure inside this block, from the schema call, the row matching or
                    // the definition check, is turned into a single design-time warning.
                    try
                    {
                        var schemas = dataSourceExecutor.GetSchemaTable(executionContext).AsEnumerable();

                        foreach (EntityPropertyBuilder property in EntityType.Properties)
                        {
                            // Find the schema row that matches the property's data source name
                            var schemaRow = schemas.SingleOrDefault(r => r.Field<string>("ColumnName") == property.DataSourceName);

                            // Rows are matched by their "ColumnName" field. If two rows share a
                            // name, SingleOrDefault throws and the catch below reports it.
                            if (schemaRow != null)
                            {
                                Type schemaType = schemaRow.Field<Type>("DataType");
                                EntityTypeKind definitionType = property.TypeKind;
                                EntityTypeKind tableType = EntityTypeKindConverter.GetEntityTypeKind(schemaType);

                                // The CLR type in the "DataType" field is mapped back to a
                                // TypeKind. Comparing kinds, rather than CLR types, lets different
                                // types that share a kind match.
                                if (definitionType != tableType)
                                {
                                    var error = new ValidationError(
                                        string.Format(RsEx.CmValEntityPropertyDataTypeMismatch, property.Name),
                                        ValidationErrorLevel.Warning,
                                        null,
                                        context.SourceFullPath,
                                        this);
                                    context.Errors.Add(error);
                                }
                            }
                            else
                            {
                                var error = new ValidationError(
                                    string.Format(RsEx.CmValEntityPropertyNameMapping, property.DataSourceName),
                                    ValidationErrorLevel.Warning,
                                    null,
                                    context.SourceFullPath,
                                    this);
                                context.Errors.Add(error);
                            }
                        }

                        // Validate Data Source Definition
                        ValidateDataSourceDefinition(dataSourceDefinition, context);
                    }
                    catch
                    {
                        // The warning names the data source and carries the query as its source
                        // object. Any errors added before the exception stay in the list.
                        var error = new ValidationError(
                            string.Format(RsEx.CmValStoredProcedureQueryValidatorDesignTime, dataSourceDefinition.Name),
                            ValidationErrorLevel.Warning,
                            null,
                            context.SourceFullPath,
                            Instance);
                        context.Errors.Add(error);
                    }
                }
            }
        }

        #endregion

        #region ServiceQueryValidator

        /// <summary>
        /// Checks a service-method query by working out the CLR type that the method, or an inner
        /// member of its result, yields. Each property mapping is then parsed or resolved against
        /// that type.
        /// </summary>
        private class ServiceQueryValidator : EntityQueryBuilderValidator
        {
            public ServiceQueryValidator(EntityQueryBuilder instance)
                : base(instance)
            {
            }

            /// <summary>
            /// Sets up a parse context on the stack, resolves the data source type step by step,
            /// and always pops the context in the finally block.
            /// </summary>
            protected override void ValidateInstance(ValidationContext context)
            {
                // Only MethodDataSourceDefinition sources are checked. Other kinds are skipped
                // without any report.
                var dataSourceDefinition = GetDataSources(context)[EntityType.DataSource] as MethodDataSourceDefinition;
                Type dsType = null;

                if (dataSourceDefinition != null)
                {
                    // The shared runtime context is cloned so that setting the input and the data
                    // source here does not change it for other validations.
                    var rctx = context.ExpressionContext.RuntimeExpr.Clone();
                    // With the parameters dictionary as input, parameter references in parsed
                    // expressions are retyped by the normalizer attribute on its indexer.
                    rctx.SetInput(new EntityQueryBuilderParametersDictionary(Instance));

                    // The parse context is pushed onto the shared stack so that the
                    // ExpressionContext used below sees it. The finally block removes it even when
                    // parsing throws.
                    var pctx = ExpressionParseContext.Create(rctx);
                    context.ExpressionContextStack.Push(pctx);

                    try
                    {
                        // A proxy of the service type is created through the method's factory so
                        // the compiled method, and with it the return parameter, can be obtained.
                        DynamicProxy dynamicProxy = dataSourceDefinition.Method.Factory.CreateProxy(dataSourceDefinition.Method.TypeName);
                        var method = dataSourceDefinition.Method.GetCompiledMethod(dynamicProxy, context.ExpressionContext);

                        // Only the method's signature is used from here on; the method is never
                        // called.
                        var param = method.ReturnParameter;
                        pctx.WellKnownTypeFilters.Add(new MethodDefinitionWellKnownTypeFilter(dataSourceDefinition.Method.Factory.Reflector));
                        var returnValueWrapper = new MethodDataReturnValueWrapper(dataSourceDefinition.Method, param, null);
                        

                        // The return value wrapper becomes the runtime data source, so the
                        // expression "ds.ReturnValue" parses against the method's return type.
                        rctx.SetDataSource(returnValueWrapper);
                        var parsedDS = SqExpression.Object("ds.ReturnValue")
                            .Parse(pctx).Body;
                        pctx.PushDataSource(parsedDS);
                        
                        // This DataSourceType comes from the runtime context after the wrapper was
                        // set. The code below treats its second generic argument as the item type.
                        dsType = rctx.DataSourceType;
                        string internalDS = dataSourceDefinition.InternalDataSource;

                        // An InternalDataSource narrows the data source to an inner member. It may
                        // be a braced expression or a plain member name.
                        if (!string.IsNullOrEmpty(internalDS))
                        {
                                
                            // IsExpression is safe to call here, because the IsNullOrEmpty test
                            // above guarantees at least one character.
                            if (IsExpression(internalDS))
                            {
                              // Strips the braces. For example, "{ds.Items}" of length 10 becomes
                              // "ds.Items}" after the first Remove, and then Remove(8) drops the
                              // closing brace to give "ds.Items".
                              internalDS = internalDS.Remove(0, 1).Remove(internalDS.Length - 2);
                              try
                              {
                                  var parsedIns = SqExpression.Object(internalDS).Parse(pctx).Body;

                                  pctx.PushDataSource(parsedIns);

                                  // Only ExpressionParseException is caught. Any other exception,
                                  // such as one from GetGenericArguments, propagates after the
                                  // finally block runs.
                                  dsType = rctx.DataSourceType.GetGenericArguments()[1];
                              }
                              catch(ExpressionParseException ex)
                              {
                                  var error = new ValidationError(
                                      ex.Message,
                                      ValidationErrorLevel.Error,
                                      null,
                                      context.SourceFullPath,
                                      this.Instance);
                                  context.Errors.Add(error);
                              }
                            }
                            else
                            {

                                // A plain name is looked up as a property or field on the second
                                // generic argument. A null result means no such member exists and
                                // is reported below.
                                dsType = dsType.GetGenericArguments()[1].GetPropertyOrFieldType(internalDS);

                                if (dsType == null)
                                {
                                    var error = new ValidationError(
                                        RsUtil.Format(Rs.ExUnknownPropertyOrField, internalDS),
                                        ValidationErrorLevel.Error,
                                        null,
                                        context.SourceFullPath,
                                        this.Instance);
                                    {
                                        context.Errors.Add(error);
                                    }

                                }
                            }

                            // A collection type is reduced to its element type. A constant default
                            // value of that type is then pushed, so property expressions parse
                            // against a single item.
                            if (dsType != null)
                            {
                                if (dsType.IsEnumerable())
                                {
                                    dsType = dsType.GetEnumerableElementType();
                                }

                                pctx.PushDataSource(Expression.Constant(dsType.GetDefaultValue(), dsType));
                            }

                            // The definition is validated only when an InternalDataSource is set.
                            ValidateDataSourceDefinition(dataSourceDefinition, context);
                            
                        }

                        // If dsType is null, property checks are skipped, because the errors above
                        // already cover the failure.
                        if (dsType != null)
                        {
                            this.ValidateEntityTypeProperties(context, pctx, dsType);
                        }
                               
                    }
                    finally
                    {
                        // Pops the context pushed before the try, keeping the shared stack
                        // balanced for other validators.
                        context.ExpressionContextStack.Pop();
                    }

                }
            }

            /// <summary>
            /// Each property is checked in one of two ways. A DataSourceExpression is parsed in the
            /// given context; otherwise the DataSourceName must resolve to a member of dsType.
            /// </summary>
            private void ValidateEntityTypeProperties(ValidationContext context, ExpressionParseContext parseContext, Type dsType)
            {
                foreach (EntityPropertyBuilder property in EntityType.Properties)
                {
                    // If the DataSourceExpression is used, just try to evaluate the expression
                    if (!string.IsNullOrEmpty(property.DataSourceExpression))
                    {
                        string expression = property.DataSourceExpression;
                        // The braces are stripped only when they sit at both ends. The string is
                        // known to be non-empty, so indexing the first character is safe.
                        if (expression[0] == '{' && expression[expression.Length - 1] == '}')
                        {
                           expression = expression.Remove(0, 1).Remove(expression.Length - 2);
                        }
                        try
                        {
                            // The parsed result is not used. Success is the whole check, and a
                            // parse error becomes a validation error whose source object is the
                            // expression text.
                            var parsedExpression = SqExpression.Object(expression).Parse(parseContext).Body;
                        }
                        catch (ExpressionParseException ex)
                        {
                            var error = new ValidationError(
                                ex.Message,
                                ValidationErrorLevel.Error,
                                null,
                                context.SourceFullPath,
                                expression);

                            context.Errors.Add(error);
                        }
                    }
                    else
                    {
                        // The member is looked up on the collection's element type, on the second
                        // generic argument, or on dsType itself, tried in that order.
                        Type propertyType = null;

                        // A type that is both enumerable and generic takes this first branch, so
                        // the element type wins over the generic argument.
                        if (dsType.IsEnumerable())
                        {
                            propertyType = dsType.GetEnumerableElementType().GetPropertyOrFieldType(property.DataSourceName);
                        }
                        else if (dsType.IsGenericType)
                        {
                            propertyType = dsType.GetGenericArguments()[1].GetPropertyOrFieldType(property.DataSourceName);
                        }
                        else
                        {
                            propertyType = dsType.GetPropertyOrFieldType(property.DataSourceName);
                        }

                        // A name with no matching property or field is an error that carries the
                        // query as its source object.
                        if (propertyType == null)
                        {
                            var error = new ValidationError(
                                RsUtil.Format(Rs.ExUnknownPropertyOrField, property.DataSourceName),
                                ValidationErrorLevel.Error,
                                null,
                                context.SourceFullPath,
                                this.Instance);
                                context.Errors.Add(error);
                        }
                    }
                }
            }

            /// <summary>
            /// True when the first and last characters are braces; "{x}" qualifies. An empty string
            /// would throw, so callers check for emptiness first.
            /// </summary>
            private bool IsExpression(String value)
            {
                return (value[0] == '{' && value[value.Length - 1] == '}');
            }
        }

        #endregion

        #region FileQueryBuilderValidator

        /// <summary>
        /// Checks a file-backed query by passing its data source, whatever its type, to the
        /// framework's validator.
        /// </summary>
        private class FileQueryBuilderValidator : EntityQueryBuilderValidator
        {
            public FileQueryBuilderValidator(EntityQueryBuilder instance)
                : base(instance)
            {
            }

            protected override void ValidateInstance(ValidationContext context)
            {
                // There is no type check here, unlike the table and service validators.
                var dataSourceDefinition = GetDataSources(context)[EntityType.DataSource];

                ValidateDataSourceDefinition(dataSourceDefinition, context);
            }

        }

        #endregion

        #region EntityQueryBuilderParametersDictionary

        /// <summary>
        /// Serves as the runtime input for service-query parsing. Every member throws
        /// NotSupportedException; it only lets expressions index parameters by name, which the
        /// nested normalizer then retypes.
        /// </summary>
        internal sealed class EntityQueryBuilderParametersDictionary : IDictionary<string, object>
    {
            #region Fields

            /// <summary>
            /// The query whose parameters supply the types. The normalizer reads it through
            /// QueryType.
            /// </summary>
            private EntityQueryBuilder queryType;

            #endregion

            #region Constructors

            internal EntityQueryBuilderParametersDictionary(EntityQueryBuilder queryType)
            {
                this.queryType = queryType;
            }

            #endregion

            #region Properties

            internal EntityQueryBuilder QueryType
            {
                get { return this.queryType; }
            }

            #endregion

            #region IDictionary<string,object> Members

            /// <summary>
            /// Calling any dictionary member at run time throws. The type is only seen through the
            /// expression trees that refer to it.
            /// </summary>
            public void Add(string key, object value)
        {
            throw ThrowUtil.NotSupportedException();
        }

            public bool ContainsKey(string key)
        {
            throw ThrowUtil.NotSupportedException();
        }

            public ICollection<string> Keys
            {
                get { throw ThrowUtil.NotSupportedException(); }
        }

            public bool Remove(string key)
            {
                throw ThrowUtil.NotSupportedException();
            }

            public bool TryGetValue(string key, out object value)
        {
                throw ThrowUtil.NotSupportedException();
            }

            public ICollection<object> Values
            {
                get { throw ThrowUtil.NotSupportedException(); }
            }

            /// <summary>
            /// The getter carries the normalizer attribute, so an indexer access such as this["id"]
            /// in a parsed expression gets converted to the declared parameter type.
            /// </summary>
            public object this[string key]
            {
                [EntityQueryBuilderParameterExpressionNormalizer]
                get { throw ThrowUtil.NotSupportedException(); }
                set { throw ThrowUtil.NotSupportedException(); }
            }

        // Nested Type

            internal sealed class EntityQueryBuilderParameterExpressionNormalizerAttribute : ExpressionNormalizerAttribute
    {
            /// <summary>
            /// Returns the expression unchanged unless the runtime input is this dictionary and the
            /// parameter's declared type differs from the expression's type. In that case the
            /// expression is wrapped in a Convert.
            /// </summary>
            public override Expression Normalize(Expression expression, ExpressionParseContext context)
            {
                    var runtime = context.RuntimeExpr;

                    if (runtime != null)
                    {
                        // The runtime input is first viewed as a dictionary interface and then
                        // cast with as. Any other input leaves the expression as it is.
                        var dict = ((IDictionary<string, object>)runtime.Input) as EntityQueryBuilderParametersDictionary;

                        if (dict != null)
                        {
                            EntityQueryBuilder queryType = dict.QueryType;

                            System.Type removeSingle = this.GetParameterType(queryType, expression);

                            // The indexer is typed object, so a matched parameter such as one
                            // whose declared type is an integer type leads to Convert(expression,
                            // that type). A non-matching expression keeps its own type, and no
                            // conversion is added.
                            if (removeSingle != expression.Type)
                            {
                                return Expression.Convert(expression, removeSingle);
        }
                        }
                    }

                    return expression;
                }

                /// <summary>
                /// Starts from the expression's own type and replaces it only for a method call
                /// declared on this dictionary that takes one constant string argument.
                /// </summary>
                private System.Type GetParameterType(EntityQueryBuilder query, Expression exp)
            {
                    var rval = exp.Type;
                    var methodCall = exp as MethodCallExpression;

                    if (methodCall != null)
                    {
                        // Indexes with a computed key do not match this test and keep their
                        // original type.
                        if (methodCall.Method.DeclaringType == typeof(EntityQueryBuilderParametersDictionary) &&
                            methodCall.Arguments.Count == 1 &&
                            methodCall.Arguments[0].NodeType == ExpressionType.Constant &&
                            methodCall.Arguments[0].Type == typeof(string))
                        {
                            string name = (string)((ConstantExpression)methodCall.Arguments[0]).Value;
                            rval = this.GetParameterType(query, name);
                        }

                    }

                    return rval;
                }

            /// <summary>
            /// Parameter names are compared case-insensitively, so "ID" finds a parameter named
            /// "Id". The type comes from the parameter's kind and nullability.
            /// </summary>
            private System.Type GetParameterType(EntityQueryBuilder method, string parameterName)
            {
                    if (!method.IsParameterizable)
                    {
                        throw ThrowUtilEx.EntityQueryIsNotParameterizable(method.Name);
                    }

                    // The first match by name wins.
                    foreach (EntityParameterBuilder parameter in method.Parameters)
                    {
                        if (string.Equals(parameter.Name, parameterName, StringComparison.OrdinalIgnoreCase))
                        {
                            return EntityTypeKindConverter.GetType(parameter.TypeKind, parameter.Nullable);
                        }
                    }

                    // An unknown name throws, as does a query that is not parameterizable.
                    throw ThrowUtilEx.EntityQueryParameterDoesNotExist(method.Name, parameterName);
                }
            }

            #endregion

            #region ICollection<KeyValuePair<string,object>> Members

            public void Add(KeyValuePair<string, object> item)
            {
                throw ThrowUtil.NotSupportedException();
            }

            public void Clear()
            {
                throw ThrowUtil.NotSupportedException();
            }

            public bool Contains(KeyValuePair<string, object> item)
            {
                throw ThrowUtil.NotSupportedException();
            }

            public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
            {
                throw ThrowUtil.NotSupportedException();
            }

            public int Count
            {
                get { throw ThrowUtil.NotSupportedException(); }
            }

            public bool IsReadOnly
            {
                get { throw ThrowUtil.NotSupportedException(); }
            }

            public bool Remove(KeyValuePair<string, object> item)
            {
                throw ThrowUtil.NotSupportedException();
            }

            #endregion

            #region IEnumerable<KeyValuePair<string,object>> Members

            public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
            {
                throw ThrowUtil.NotSupportedException();
            }

            #endregion

            #region IEnumerable Members

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                throw ThrowUtil.NotSupportedException();
            }

            #endregion
        }

        #endregion
    }
}
