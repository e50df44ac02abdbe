/*
 * Resolves the value a data-bound control shows. That value is either the current value of an
 * entity property or data field on the data item, or a default. A default is computed from an
 * expression, a system value provider, or a related row loaded through an association. The static
 * GetBindingValue overloads are the entry points. When the binding context carries a
 * BindingManager, entity-property requests go through its instance methods, which cache defaults
 * until Reset and can load related rows through the data manager control. Every result is coerced
 * to the declared CLR type by CreateBindingValue, and FormatValue turns a value into display text.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Web;
using System.Web.UI;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Utility.Design;
using SelleZo.Sequence.Web.Compilation;

namespace SelleZo.Sequence.Web.UI
{
    #region BindingManager

    /// <summary>
    /// One instance serves one bound control adapter. The adapter's data source defines EntityType.
    /// The optional data manager control supplies services and data contexts; without it, defaults
    /// come only from expressions evaluated by SqExpressionBuilder.
    /// </summary>
    internal sealed class BindingManager
    {
        #region Fields

        /// <summary>
        /// Required and checked at construction; its DataSourceObject is the only input to
        /// EntityType.
        /// </summary>
        private readonly BoundControlAdapter boundControlAdapter;
        /// <summary>
        /// May be null; every use is either guarded by a null check or reached only through a path
        /// that already checked it.
        /// </summary>
        private readonly DataManagerControl dataManagerControl;
        /// <summary>
        /// Maps CalculatedValuesCacheKey to a computed default value, null included, so a default
        /// that evaluated to null is not recomputed.
        /// </summary>
        private readonly HybridDictionary calculatedValuesCache;
        /// <summary>
        /// Created on first read of State and dropped by Reset, so null here means "no state yet".
        /// </summary>
        private IDictionary state;

        #endregion

        #region Construtors

        /// <summary>
        /// Initializes a new instance of the <see cref="BindingManager"/> class.
        /// </summary>
        /// <param name="adapter">The bound control adapter.</param>
        /// <param name="dataManagerControl">The data manager control.</param>
        internal BindingManager(BoundControlAdapter adapter, DataManagerControl dataManagerControl)
        {
            // Only the adapter is validated; a null dataManagerControl is a supported mode with no
            // association loading or service lookups.
            Guard.ArgumentNotNull("adapter", adapter);

            this.boundControlAdapter = adapter;
            this.dataManagerControl = dataManagerControl;
            this.calculatedValuesCache = new HybridDictionary();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Null unless the data source implements IEntityDataSource and has a QueryType; otherwise
        /// the query's element type. Binding expressions use this to resolve data fields to entity
        /// properties.
        /// </summary>
        internal EntityType EntityType
        {
            get
            {
                EntityType entityType = null;

                IEntityDataSource entityDataSource = this.boundControlAdapter.DataSourceObject as IEntityDataSource;

                if (entityDataSource != null)
                {
                    EntityQuery entityQuery = entityDataSource.QueryType;

                    if (entityQuery != null)
                    {
                        entityType = entityQuery.ElementType;
                    }
                }

                return entityType;
            }
        }

        /// <summary>
        /// Lazily creates the Hashtable, so after Reset the next read returns a new empty
        /// dictionary rather than null.
        /// </summary>
        internal IDictionary State
        {
            get
            {
                if (state == null)
                {
                    state = new Hashtable();
                }

                return state;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Forces every cached default to be recomputed on the next request and discards all state
        /// entries.
        /// </summary>
        internal void Reset()
        {
            this.calculatedValuesCache.Clear();
            this.state = null;
        }
        
        /// <summary>
        /// Gets the binding value.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="property">The property.</param>
        /// <param name="defaultValueExpression">The default value expression.</param>
        /// <param name="bindingContext">The binding context.</param>
        internal static BindingValue GetBindingValue(Control control, EntityProperty property, string defaultValueExpression, BindingContext bindingContext)
        {
            // A null manager selects the static fallback below, which has no caching, no services
            // and no association loading.
            BindingManager manager = bindingContext.BindingManager;
            // The expression decides per control whether a default or the data item's current
            // value is wanted.
            bool useDefaultValue = bindingContext.BindingExpression.ShouldUseDefaultBindingValue(control);

            if (manager != null)
            {
                if (useDefaultValue)
                {
                    // The manager returns the cached, unconverted default.
                    var result = manager.GetDefaultBindingValue(bindingContext.DataItem, property, defaultValueExpression);

                    // Only non-null DateTime defaults are shifted through
                    // EntityTimeZoneInfo.ConvertTo, and only when the service is registered. The
                    // shift is applied on every call, not stored in the cache.
                    if (property.TypeKind == EntityTypeKind.DateTime && result.Value != null && manager.dataManagerControl != null)
                    {
                        var timeZoneInfo = manager.dataManagerControl.DataContextManager.CommonServices.GetService<EntityTimeZoneInfo>();
                        if (timeZoneInfo != null)
                        {
                            var value = timeZoneInfo.ConvertTo((DateTime)result.Value);
                            if(TypeUtil.IsNullableType(result.Type))
                            {
                                result = new BindingValue(value, result.Type, result.IsDefault);
                            }
                            else
                            {
                                result = new BindingValue(value, result.Type, result.IsDefault);
                            }
                        }
                    }

                    return result;
                }

                // Reading the current value; an association whose value is still the CLR default
                // is loaded from its related query.
                return manager.GetBindingValue(bindingContext.DataItem, property);
            }

            if (useDefaultValue)
            {
                // An explicit expression wins; a null or empty one falls back to the property's
                // own DefaultValueExpression.
                if (String.IsNullOrEmpty(defaultValueExpression))
                {
                    defaultValueExpression = property.DefaultValueExpression;
                }

                object value = null;

                if (!String.IsNullOrEmpty(defaultValueExpression))
                {
                    // Without a manager, the expression is evaluated by SqExpressionBuilder with
                    // the control and the data item as context.
                    value = GetDefaultValue(defaultValueExpression, control, bindingContext.DataItem);
                }

                return CreateBindingValue(value, property, true);
            }

            // Without a manager there is no association fallback, so an unset association yields
            // the CLR default of its type.
            return CreateBindingValue(GetValueFromComponent(bindingContext.DataItem, property), property, false);
        }

        /// <summary>
        /// Gets the binding value.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="dataField">The data field.</param>
        /// <param name="dataType">Type of the data.</param>
        /// <param name="defaultValueExpression">The default value expression.</param>
        /// <param name="bindingContext">The binding context.</param>
        internal static BindingValue GetBindingValue(Control control, string dataField, Type dataType, string defaultValueExpression, BindingContext bindingContext)
        {
            // The data-field overload has no entity metadata, so there is no fallback expression.
            // With an empty expression and dataType int, the result is 0 marked as default.
            if (bindingContext.BindingExpression.ShouldUseDefaultBindingValue(control))
            {
                object value = null;

                if (!String.IsNullOrEmpty(defaultValueExpression))
                {
                    value = GetDefaultValue(defaultValueExpression, control, bindingContext.DataItem);
                }

                return CreateBindingValue(value, dataField, dataType, true);
            }

            // A missing field or a null data item yields the default of dataType rather than an
            // exception.
            return CreateBindingValue(GetValueFromComponent(bindingContext.DataItem, dataField, dataType), dataField, dataType, false);
        }

        /// <summary>
        /// Formats the value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="bindingTarget">The binding target.</param>
        /// <param name="culture">The culture.</param>
        internal static string FormatValue(object value, IBindingTargetContainer bindingTarget, CultureInfo culture)
        {
            // A null value produces a null result, which the encoding step below leaves null.
            string result = null;

            if (value != null)
            {
                // An explicit culture argument overrides the target's Culture; both may be null.
                if (culture == null)
                {
                    culture = bindingTarget.Culture;
                }

                string formatString = bindingTarget.FormatString;
                
                if (String.IsNullOrEmpty(formatString))
                {
                    // With no format string, conversion to string is tried with the culture, and a
                    // failed conversion falls back to ToString.
                    if (!TypeUtil.TryConvertValue(value, typeof(string), culture, out value))
                    {
                        result = value.ToString();
                    }
                    else
                    {
                        result = (string)value;
                    }
                }
                else
                {
                    // The format string is a composite format. For example, "{0:N2}" with 1234.5
                    // under en-US gives "1,234.50". With no culture, String.Format uses the
                    // current culture.
                    if (culture != null)
                    {
                        result = String.Format(culture, formatString, value);
                    }
                    else
                    {
                        result = String.Format(formatString, value);
                    }
                }
            }

            // Encoding runs only on non-empty text, so null and empty results pass through
            // unchanged.
            if (bindingTarget.HtmlEncode && !String.IsNullOrEmpty(result))
            {
                result = HtmlEncode(result);
            }

            return result;
        }

        /// <summary>
        /// Gets the effective entity property.
        /// </summary>
        /// <param name="property">The entity property.</param>
        internal static EntityProperty GetEffectiveEntityProperty(EntityProperty property)
        {
            // Non-association properties are returned as is. For an association, the display
            // member is preferred, then a single key member. Zero or several key members raise an
            // exception, since neither gives one member to show.
            if (property.IsAssociation)
            {
                EntityAssociation association = property.Association;

                if (association.DisplayMember != null)
                {
                    return association.DisplayMember;
                }

                if (association.KeyMembers.Count == 1)
                {
                    return association.KeyMembers[0];
                }

                if (association.KeyMembers.Count == 0)
                {
                    throw ThrowUtilEx.WebBindingManagerEntityAssociationDataKeyNotDefined(property.Name);
                }

                if (association.KeyMembers.Count > 1)
                {
                    throw ThrowUtilEx.WebBindingManagerEntityAssociationMulitipleKeyNotSupported(property.Name);
                }
            }

            return property;
        }

        /// <summary>
        /// When the read value equals the CLR default of the property type (for example null) and
        /// the property is an association, the related row is loaded from the key members of the
        /// same data item instead.
        /// </summary>
        private BindingValue GetBindingValue(object component, EntityProperty property)
        {
            object value = GetValueFromComponent(component, property);
            if (TypeUtil.IsDefaultValue(value, property.ClrType) && property.IsAssociation)
            {
                value = GetAssociationValue(component, property, null, false);
            }
            return CreateBindingValue(value, property, false);
        }

        /// <summary>
        /// Precedence: no data manager control uses expressions only. Otherwise an association
        /// loads its row from default key values, a system property asks ISystemValueProvider, and
        /// a display member that depends on an association reads through that association's default
        /// row. Any other property evaluates an expression with IExpressionEvaluator. The key
        /// ignores the component, so one computed default serves every data item until Reset.
        /// </summary>
        private BindingValue GetDefaultBindingValue(object component, EntityProperty property, string defaultValueExpression)
        {
            object value = null;

            var key = new CalculatedValuesCacheKey(property, defaultValueExpression);

            // Contains, not a null check, so a cached null still counts as computed.
            if (!this.calculatedValuesCache.Contains(key))
            {
                // Same behavior as the static fallback, but the control passed to the expression
                // builder is null.
                if (this.dataManagerControl == null)
                {
                    if (String.IsNullOrEmpty(defaultValueExpression))
                    {
                        defaultValueExpression = property.DefaultValueExpression;
                    }

                    if (!String.IsNullOrEmpty(defaultValueExpression))
                    {
                        value = GetDefaultValue(defaultValueExpression, null, component);
                    }
                }
                else
                {
                    if (property.IsAssociation)
                    {
                        // Each key member's default is computed (and cached under its own key) and
                        // the related row is loaded by those values.
                        value = GetAssociationValue(component, property, defaultValueExpression, true);
                    }
                    else
                    {
                        // For system properties the explicit expression is ignored; with no
                        // provider, or one that does not support the property, the default is
                        // null.
                        if (property.IsSystem)
                        {
                            var systemValueProvider = this.dataManagerControl.DataContextManager.CommonServices.GetService<ISystemValueProvider>();

                            if (systemValueProvider != null)
                            {
                                if (systemValueProvider.IsSupported(property))
                                {
                                    value = systemValueProvider.GetValue(property);
                                }
                            }
                        }
                        else
                        {
                            EntityProperty dependsOn = property.DependsOn;

                            if (dependsOn != null)
                            {
                                // DependsOn is honored only when it is an association whose
                                // DisplayMember is this property; any other dependency is treated
                                // as none.
                                if (!dependsOn.IsAssociation || dependsOn.Association.DisplayMember != property)
                                {
                                    dependsOn = null;
                                }
                            }

                            if (dependsOn != null)
                            {
                                // In the dependent case, the property's own expression takes
                                // precedence and the explicit defaultValueExpression argument is
                                // not used.
                                if (!String.IsNullOrEmpty(property.DefaultValueExpression))
                                {
                                    var expressionEvaluator = this.dataManagerControl.DataContextManager.CommonServices.GetService<IExpressionEvaluator>();

                                    if (expressionEvaluator != null)
                                    {
                                        value = expressionEvaluator.Evaluate(property.DefaultValueExpression);
                                    }
                                }
                                else
                                {
                                    // Recursive call for the association's default, which yields
                                    // the related row when its keys have defaults.
                                    BindingValue bindingValue = GetDefaultBindingValue(component, dependsOn, defaultValueExpression);

                                    if (!bindingValue.IsEmpty)
                                    {
                                        // The related display member is read from the loaded row,
                                        // so the shown default matches the row the association
                                        // would select.
                                        value = this.GetBindingValue(bindingValue.Value, dependsOn.Association.RelatedDisplayMember).Value;
                                    }
                                }
                            }
                            else
                            {
                                // Ordinary property: explicit expression first, then the
                                // property's own. Both are evaluated by IExpressionEvaluator, not
                                // SqExpressionBuilder.
                                if (String.IsNullOrEmpty(defaultValueExpression))
                                {
                                    defaultValueExpression = property.DefaultValueExpression;
                                }

                                if (!String.IsNullOrEmpty(defaultValueExpression))
                                {
                                    var expressionEvaluator = this.dataManagerControl.DataContextManager.CommonServices.GetService<IExpressionEvaluator>();

                                    if (expressionEvaluator != null)
                                    {
                                        value = expressionEvaluator.Evaluate(defaultValueExpression);
                                    }
                                }
                            }
                        }
                    }
                }

                // Stored even when null, so the lookups and evaluations above run at most once per
                // key between Resets.
                this.calculatedValuesCache[key] = value;
            }
            else
            {
                value = this.calculatedValuesCache[key];
            }

            // Conversion to the CLR type happens on every call, on the cached raw value.
            return CreateBindingValue(value, property, true);
        }

        /// <summary>
        /// An instance of the declaring CLR type is read through ClrMember directly. Other objects
        /// are read by property name through TypeDescriptor, case-sensitively, and a missing name
        /// yields null. A null component yields the CLR default.
        /// </summary>
        private static object GetValueFromComponent(object component, EntityProperty property)
        {
            if (component != null)
            {
                object value = null;

                if (property.DeclaringType.ClrType.IsAssignableFrom(component.GetType()))
                {
                    value = property.ClrMember.GetValue(component);
                }
                else
                {
                    PropertyDescriptor descriptor = TypeDescriptor.GetProperties(component).Find(property.Name, false);

                    if (descriptor != null)
                    {
                        value = descriptor.GetValue(component);
                    }
                }

                return value;
            }

            return TypeUtil.GetDefaultValue(property.ClrType);
        }

        /// <summary>
        /// Lookup is by name only, case-sensitive; a missing field returns the default of dataType
        /// instead of throwing.
        /// </summary>
        private static object GetValueFromComponent(object component, string dataField, Type dataType)
        {
            if (component != null)
            {
                PropertyDescriptor descriptor = TypeDescriptor.GetProperties(component).Find(dataField, false);

                if (descriptor != null)
                {
                    return descriptor.GetValue(component);
                }
            }

            return TypeUtil.GetDefaultValue(dataType);
        }

        /// <summary>
        /// A new builder is created for each evaluation; an empty expression returns null without
        /// creating one.
        /// </summary>
        private static object GetDefaultValue(string expression, Control control, object component)
        {
            if (!String.IsNullOrEmpty(expression))
            {
                var builder = new SqExpressionBuilder();
                return builder.EvaluateExpression(expression, control, component);
            }

            return null;
        }

        /// <summary>
        /// Loads the related row only when a data manager control exists and the related query can
        /// select by key; otherwise it returns the CLR default. isDefault chooses between default
        /// key values and key values read from the component.
        /// </summary>
        private object GetAssociationValue(object component, EntityProperty property, string defaultValueExpression, bool isDefault)
        {
            EntityAssociation association = property.Association;
            var parent = association.RelatedQuery;
            
            if (this.dataManagerControl != null && CanSelectElementById(parent))
            {
                if (association.KeyMembers.Count == 0)
                {
                    throw ThrowUtilEx.WebBindingManagerEntityAssociationDataKeyNotDefined(property.Name);
                }

                // One explicit default expression cannot supply several key values, so a
                // multi-part key with an expression is rejected.
                if (isDefault && !String.IsNullOrEmpty(defaultValueExpression) && association.KeyMembers.Count > 1)
                {
                    throw ThrowUtilEx.WebBindingManagerEntityAssociationMulitipleKeyNotSupported(property.Name);
                }

                // Slots follow KeyMembers order, which becomes the parameter order passed to
                // ExecuteRow.
                var values = new BindingValue[association.KeyMembers.Count];

                for (int i = 0; i < values.Length; i++)
                {
                    if (isDefault)
                    {
                        values[i] = GetDefaultBindingValue(component, association.KeyMembers[i], defaultValueExpression);
                    }
                    else
                    {
                        EntityProperty keyMember = association.KeyMembers[i];
                        var keyMemberValue = this.GetBindingValue(component, keyMember);

                        // Non-null DateTime key values read from the component are converted back
                        // with ConvertFrom before querying, the reverse of the ConvertTo applied
                        // to displayed defaults.
                        if (keyMemberValue.Value != null && keyMember.TypeKind == EntityTypeKind.DateTime)
                        { 
                            var timeZoneInfo = this.dataManagerControl.DataContextManager.CommonServices.GetService<EntityTimeZoneInfo>();
                            if (timeZoneInfo != null)
                            {
                                var value = timeZoneInfo.ConvertFrom((DateTime)keyMemberValue.Value);
                                if (TypeUtil.IsNullableType(property.ClrType))
                                {
                                    keyMemberValue = CreateBindingValue(value, keyMember, false);
                                }
                                else
                                {
                                    keyMemberValue = CreateBindingValue(value, keyMember, false);
                                }
                            }
                        }

                        values[i] = keyMemberValue;
                    }
                }

                var parameterValues = new object[values.Length];
                bool isValuesComplete = true;

                for (int i = 0; i < values.Length; i++)
                {
                    // Empty means CLR default for default values but null or DBNull for read
                    // values. A read int key of 0 is therefore usable, while a default of 0 stops
                    // the load.
                    if (values[i].IsEmpty)
                    {
                        // A missing default key silently skips the load and returns the CLR
                        // default; a missing key on real data is an error.
                        if (isDefault)
                        {
                            isValuesComplete = false;
                            break;
                        }
                        else
                        {
                            throw ThrowUtilEx.WebBindingManagerEntityAssociationDataKeyNotCompleted(property.Name);
                        }
                    }
                    parameterValues[i] = values[i].Value;   
                }

                if (isValuesComplete)
                {
                    // This is required in order to get a proper exception when a problem occures with data
                    try
                    {
                        // Runs the related query by its local name on the data context of its
                        // model, with the key values in member order; the returned row is later
                        // converted to the property type by CreateBindingValue.
                        return this.dataManagerControl.DataContextManager.GetDataContext(parent.Container.Model.DataModel).ExecuteRow(parent.Name.LocalName, parameterValues);
                    }
                    catch
                    {
                        throw;
                    }
                }
            }
            // Reached when loading is not possible or a default key was incomplete.
            return TypeUtil.GetDefaultValue(property.ClrType);
        }

        private static BindingValue CreateBindingValue(object value, EntityProperty property, bool isDefault)
        {
            return CreateBindingValue(value, property.Name, property.ClrType, isDefault);
        }

        /// <summary>
        /// Null becomes the type's default, for example 0 for int. A different runtime type is
        /// converted: "42" for int gives 42, and a boxed int for int? is converted too, because
        /// boxing never yields a Nullable type. A failed conversion throws with the original value.
        /// </summary>
        private static BindingValue CreateBindingValue(object value, string dataField, Type dataType, bool isDefault)
        {
            if (value == null)
            {
                value = TypeUtil.GetDefaultValue(dataType);
            }
            else if (value.GetType() != dataType)
            {
                object initialValue = value;

                if (!TypeUtil.TryConvertValue(value, dataType, out value))
                {
                    throw ThrowUtilEx.WebBindingManagerCouldNotConvertValueToDataFieldType(initialValue, dataField, dataType);
                }
            }

            return new BindingValue(value, dataType, isDefault);
        }

        /// <summary>
        /// A query can load a related element when it reads a table source or has a parameter
        /// masked ItemKey1.
        /// </summary>
        private static bool CanSelectElementById(EntityQuery entityQuery)
        {
            // Query that returns all records can be associated
            if (entityQuery.DataSource.TypeKind == EntityDataSourceTypeKind.Table)
            {
                // Table sources return every record, so a row can be located without a key
                // parameter.
                return true;
            }

            // Parametrized query that have parameter with mask Key1 (first part of key) can be associated
            foreach (var parameter in entityQuery.Parameters)
            {
                // Flag test: the parameter may carry other mask bits as long as ItemKey1 is set.
                if ((parameter.Mask & EntityParameterMask.ItemKey1) == EntityParameterMask.ItemKey1)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Encodes characters such as &lt; and &amp; as HTML entities so formatted text renders as
        /// text.
        /// </summary>
        private static string HtmlEncode(string value)
        {
            return HttpUtility.HtmlEncode(value);
        }

        #endregion

        /// <summary>
        /// Names are lowercased, so names differing only in case share an entry. A null expression
        /// is normalized to empty, so null and "" share an entry. Comparisons are ordinal.
        /// </summary>
        private class CalculatedValuesCacheKey
        {
            private string property;
            private string expression;

            internal CalculatedValuesCacheKey(EntityProperty property, string expression)
            {
                this.property = property.Name.ToLower();
                this.expression = expression ?? String.Empty;
            }

            public override bool Equals(object obj)
            {
                var cacheKey = obj as CalculatedValuesCacheKey;

                if (cacheKey == null)
                {
                    return false;
                }

                if (String.CompareOrdinal(this.expression, cacheKey.expression) != 0)
                {
                    return false;
                }

                if (String.CompareOrdinal(this.property, cacheKey.property) != 0)
                {
                    return false;
                }

                return true;
            }

            public override int GetHashCode()
            {
                // Consistent with Equals because both fields are compared ordinally and string
                // hashes agree with ordinal equality.
                return property.GetHashCode() ^ expression.GetHashCode();
            }
        }
    }

    #endregion
}
