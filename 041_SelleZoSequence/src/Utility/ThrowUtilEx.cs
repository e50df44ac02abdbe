/*
 * Builds the exceptions that the data-context, query, web binding, data-source, workflow-operation
 * and workflow-stage code raises. Each member creates a new exception from its arguments and, in
 * most cases, returns it so the caller can write its own throw. A group of query-related members
 * throws the exception itself instead of returning it. Messages come either from RsEx resource
 * strings or from inline English text, formatted with String.Format, RsUtil.Format or
 * ThrowUtil.ItemDoesNotExist. No state is kept, so the members can be called in any order and from
 * any thread.
 */
using SelleZo.Sequence.Dynamic;
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Operations;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.UI.Controls;
using SelleZo.Sequence.Operations.Models;

namespace SelleZo.Sequence.Utility
{
    /// <summary>
    /// Static and internal, so only code in this assembly can use these factories, and every call
    /// creates a new exception object.
    /// </summary>
    static internal class ThrowUtilEx
    {
        /// <summary>
        /// Passes the RsEx format and the container namespace to ThrowUtil.ItemDoesNotExist. The
        /// exception type and message layout are whatever that helper produces.
        /// </summary>
        internal static Exception EntityContainerDoesNotExist(string containerNs)
        {
            return ThrowUtil.ItemDoesNotExist(RsEx.ExEntityContainerDoesNotExist, containerNs);
        }

        /// <summary>
        /// Follows the same ItemDoesNotExist pattern as the container factory above, keyed on a
        /// query name.
        /// </summary>
        internal static Exception EntityQueryDoesNotExist(string queryName)
        {
            return ThrowUtil.ItemDoesNotExist(RsEx.ExEntityQueryDoesNotExist, queryName);
        }

        /// <summary>
        /// Uses the same ItemDoesNotExist pattern with the query name as the only format argument.
        /// </summary>
        internal static Exception EntityQueryDataSourceDoesNotExist(string queryName)
        {
            return ThrowUtil.ItemDoesNotExist(RsEx.ExEntityQueryDataSourceDoesNotExist, queryName);
        }

        /// <summary>
        /// Builds an InvalidOperationException directly instead of going through ThrowUtil. No
        /// format provider is passed, so the current culture formats the query name.
        /// </summary>
        internal static Exception EntityQueryDoesNotSupportLinq(string queryName)
        {
            return new InvalidOperationException(String.Format(RsEx.ExEntityQueryDoesNotSupportLinq, queryName));
        }

        /// <summary>
        /// Passes two format arguments in order, query name then property name, to match the
        /// placeholders of the resource string.
        /// </summary>
        internal static Exception EntityPropertyDoesNotExist(string queryName, string propertyName)
        {
            return ThrowUtil.ItemDoesNotExist(RsEx.ExEntityPropertyDoesNotExist, queryName, propertyName);
        }

        /// <summary>
        /// Passes two format arguments, the query name first and then the data field name.
        /// </summary>
        internal static Exception EntityPropertyDataSourceNameDoesNotExist(string queryName, string dataFieldName)
        {
            return ThrowUtil.ItemDoesNotExist(RsEx.ExEntityPropertyDataSourceNameDoesNotExist, queryName, dataFieldName);
        }

        /// <summary>
        /// Throws the InvalidOperationException here rather than returning it. A caller written as
        /// throw UntypedContextTypeBuilderMemberCanNotBeDefinedTwice(name) therefore raises the
        /// exception from inside this method, and its own throw is never reached.
        /// </summary>
        internal static Exception UntypedContextTypeBuilderMemberCanNotBeDefinedTwice(string memberName)
        {
            throw new InvalidOperationException(String.Format(@"The member '{0}' already defined on the data context.",
                memberName));
        }

        /// <summary>
        /// Throws directly, like the member above. The message names only the query.
        /// </summary>
        internal static Exception EntityQueryKeyParametersCountMismatch(string queryName)
        {
            throw new InvalidOperationException(
                String.Format(@"The query '{0}' key parameters count mismatch.",
                queryName));
        }

        /// <summary>
        /// Throws directly. Its message text is the same as the one EntityQueryIsNotParameterizable
        /// builds.
        /// </summary>
        internal static Exception EntityQueryDoesNotSupportParameters(string queryName)
        {
            throw new InvalidOperationException(
                String.Format(@"The query '{0}' does not support parameters.",
                queryName));
        }

        /// <summary>
        /// Concatenates the name into the message instead of formatting it, so a null
        /// connectionName appears as empty quotes. This member throws instead of returning.
        /// </summary>
        internal static Exception ConnectionDoesNotExists(string connectionName)
        {
            throw new InvalidOperationException(
                @"The connection '" + connectionName + "' is not defined in the system.");
        }

        /// <summary>
        /// Throws directly, with the query name in the message.
        /// </summary>
        internal static Exception EntityQueryParametersCountMismatch(string queryName)
        {
            throw new InvalidOperationException(
                String.Format(@"The query '{0}' parameter count mismatch.", queryName));
        }

        /// <summary>
        /// Throws directly. The message uses the query name for {0} and the parameter name for {1}.
        /// </summary>
        internal static Exception EntityQueryParameterValueIsInvalid(string queryName, string parameterName)
        {
            throw new InvalidOperationException(
                String.Format(@"The query '{0}' parameter '{1}' value is invalid.", queryName, parameterName));
        }

        /// <summary>
        /// Throws directly. The message is built from queryName and propertyName only.
        /// </summary>
        internal static Exception EntityQueryPropertyValueIsInvalid(string queryName, string propertyName, Type propertyType, object value)
        {
            throw new InvalidOperationException(
                String.Format(@"The query '{0}' key property '{1}' value is invalid.", queryName, propertyName));
        }

        /// <summary>
        /// Throws directly. It names both the query and the missing parameter.
        /// </summary>
        internal static Exception EntityQueryParameterDoesNotExist(string queryName, string parameterName)
        {
            throw new InvalidOperationException(
                String.Format(@"The query '{0}' does not contain a parameter with the name '{1}'.", queryName, parameterName));
        }

        /// <summary>
        /// Throws directly, with the same text as EntityQueryDoesNotSupportParameters.
        /// </summary>
        internal static Exception EntityQueryIsNotParameterizable(string queryName)
        {
            throw new InvalidOperationException(
                String.Format(@"The query '{0}' does not support parameters.", queryName));
        }

        /// <summary>
        /// This is the last member that throws instead of returning. The message names the CLR type
        /// name and the missing property.
        /// </summary>
        internal static Exception EntityQueryViewRawDataPropertyDoesNotExist(string typeName, string propertyName)
        {
            throw new InvalidOperationException(
                String.Format(@"The type '{0}' does not contain a property with the name '{1}'.", typeName, propertyName));
        }



        /// <summary>
        /// Returns the exception and formats the RsEx text through RsUtil.Format with the namespace
        /// as its only argument.
        /// </summary>
        internal static Exception DataContextDoesNotBelongToDataContextManager(string ns)
        {
            return new InvalidOperationException(
                RsUtil.Format(RsEx.ExDataContextDoesNotBelongToDataContextManager, ns));
        }

        /// <summary>
        /// Takes no arguments and carries fixed text that points the developer to an ASP.NET
        /// request context.
        /// </summary>
        internal static Exception WebCommonPageCannotBeNull()
        {
            return new InvalidOperationException(
                @"Page cannot be null. Please ensure that this operation is being performed in the context of an ASP.NET request.");
        }

        /// <summary>
        /// Formats with the invariant culture, so the control ID is inserted the same way whatever
        /// the request culture is.
        /// </summary>
        internal static Exception WebCommonScriptManagerRequired(string controlID)
        {
            return new InvalidOperationException(
                String.Format(CultureInfo.InvariantCulture,
                @"The control with ID '{0}' requires a ScriptManager on the page. The ScriptManager must appear before any controls that need it.",
                controlID));
        }

        /// <summary>
        /// Formats with the invariant culture, like the ScriptManager variant above.
        /// </summary>
        internal static Exception WebCommonDataManagerControlRequired(string controlID)
        {
            return new InvalidOperationException(
                String.Format(CultureInfo.InvariantCulture,
                @"The control with ID '{0}' requires a DataManagerControl on the page.",
                controlID));
        }

        /// <summary>
        /// Returns a System.Net.WebException, not an InvalidOperationException. A catch block for
        /// InvalidOperationException does not receive it.
        /// </summary>
        internal static Exception WebDataManagerControlDataContextManagerRequired()
        {
            return new WebException(
                @"Unable to resolve the DataContextManager object associated with the DataManagerControl control.");
        }

        /// <summary>
        /// A WebException with fixed text and no arguments.
        /// </summary>
        internal static Exception WebDataManagerControlOnlyOneInstanceAllowed()
        {
            return new WebException(
                @"Only one instance of the DataManagerControl can be added to the page.");
        }


        /// <summary>
        /// The message reports that the TargetControlID of the named control is null or empty.
        /// </summary>
        internal static Exception WebDataControlExtenderTargetControlIDCanNotBeEmpty(string controlID)
        {
            return new WebException(
                 String.Format(
                    @"The TargetControlID of '{0}' is not valid. The value cannot be null or empty.",
                    controlID));
        }

        /// <summary>
        /// Takes the extender's own ID and the target ID it failed to find, in that order.
        /// </summary>
        internal static Exception WebDataControlExtenderTargetControlNotFound(string controlID, string targetControlID)
        {
            return new WebException(
                String.Format(
                    @"The TargetControlID of '{0}' is not valid. A control with ID '{1}' could not be found.",
                    controlID,
                    targetControlID));
        }

        /// <summary>
        /// Calls ToString on the type, so a null dataControlExtenderType raises
        /// NullReferenceException here instead of producing the WebException.
        /// </summary>
        internal static Exception WebDataControlExtenderDoesNotAllowChildControls(Type dataControlExtenderType)
        {
            return new WebException(
                   String.Format(
                    @"'{0}' does not allow child controls.",
                    dataControlExtenderType.ToString()));
        }

        /// <summary>
        /// Passes inline text through RsUtil.Format instead of a resource name. Both types must be
        /// non-null because their FullName values are read.
        /// </summary>
        internal static Exception WebDataControlAdapterFactoryNoApplicableConstructor(Type adapterType, Type controlType)
        {
            return new WebException(
                   RsUtil.Format(
                    "Cannot instantiate type '{0}' because there is no public constructor with a parameter that is assignable from type {1}.",
                    adapterType.FullName,
                    controlType.FullName));
        }


        /// <summary>
        /// The message names the association property that is missing a data key.
        /// </summary>
        internal static Exception WebBindingManagerEntityAssociationDataKeyNotDefined(string propertyName)
        {
            return new WebException(
                String.Format(
                @"The data key must be defined on the association '{0}'.",
                propertyName));
        }


        /// <summary>
        /// The message names the association property whose multiple data keys are rejected.
        /// </summary>
        internal static Exception WebBindingManagerEntityAssociationMulitipleKeyNotSupported(string propertyName)
        {
            return new WebException(
                String.Format(
                @"Unable to use the property '{0}'. The multiple data keys are not supported.",
                propertyName));
        }


        /// <summary>
        /// The message names the property whose association key could not be built.
        /// </summary>
        internal static Exception WebBindingManagerEntityAssociationDataKeyNotCompleted(string propertyName)
        {
            return new WebException(
                String.Format(
                @"Unable to use the property '{0}'. Failed to construct the association data key.",
                propertyName));
        }


        /// <summary>
        /// Substitutes the literal NULL when value is null, so the message still shows what failed
        /// to convert. propertyType must be non-null because its FullName is read.
        /// </summary>
        internal static Exception WebBindingManagerCouldNotConvertValueToDataFieldType(object value,
            string propertyName, Type propertyType)
        {
            return new WebException(
                    RsUtil.Format(
                    @"Could not convert the value '{0}' to the data field '{1}' of type '{2}'.",
                    value ?? "NULL",
                    propertyName,
                    propertyType.FullName));
        }


        /// <summary>
        /// The message reports that the DataField of the named control is null or empty.
        /// </summary>
        internal static Exception WebSourceBindingDataFieldCanNotBeEmpty(string ownerControlID)
        {
            return new WebException(
                String.Format(
                    @"The DataField of '{0}' is not valid. The value cannot be null or empty.",
                    ownerControlID));
        }



        /// <summary>
        /// Takes the owning control's ID and the data field name it failed to find.
        /// </summary>
        internal static Exception WebSourceBindingDataFieldNotFound(string ownerControlID, string dataField)
        {
            return new WebException(
                String.Format(
                  @"The DataField of '{0}' is not valid. A field with name '{1}' could not be found.",
                  ownerControlID,
                  dataField));
        }


        /// <summary>
        /// Uses the same NULL substitution and FullName rule as the binding-manager conversion
        /// factory.
        /// </summary>
        internal static Exception WebSourceBindingCouldNotConvertValueToDataFieldType(object value,
            string dataField, Type dataType)
        {
            return new WebException(
                    RsUtil.Format(
                    @"Could not convert the value '{0}' to the data field '{1}' of type '{2}'.",
                    value ?? "NULL",
                    dataField,
                    dataType.FullName));
        }


        /// <summary>
        /// The message reports that the ControlID of the named control is null or empty.
        /// </summary>
        internal static Exception WebTargetBindingControlIDCanNotBeEmpty(string ownerControlID)
        {
            return new WebException(
                String.Format(
                    @"The ControlID of '{0}' is not valid. The value cannot be null or empty.",
                    ownerControlID));
        }


        /// <summary>
        /// Takes the owner's ID and the control ID it failed to find, in that order.
        /// </summary>
        internal static Exception WebTargetBindingControlNotFound(string ownerControlID, string controlID)
        {
            return new WebException(
                String.Format(
                    @"The ControlID of '{0}' is not valid. A control with ID '{1}' could not be found.",
                    ownerControlID,
                    controlID));
        }

        /// <summary>
        /// The format fills {0} with controlProperty and {1} with controlID.
        /// </summary>
        internal static Exception WebTargetBindingControlPropertyNotBindable(string ownerControlID, string controlID, string controlProperty)
        {
            return new WebException(
                String.Format(
                    @"ControlProperty '{0}' is not bindable. It must be set to a valid bindable property name of the control named '{1}'.",
                    controlProperty,
                    controlID));
        }


        /// <summary>
        /// Uses the same argument order as the not-bindable variant above, with different wording.
        /// </summary>
        internal static Exception WebTargetBindingControlPropertyNotFound(string ownerControlID, string controlID, string controlProperty)
        {
            return new WebException(
                String.Format(
                    @"ControlProperty '{0}' is not valid. It must be set to a valid property name of the control named '{1}'.",
                    controlProperty,
                    controlID));
        }


        /// <summary>
        /// Null values are shown as NULL. The target type is named by its FullName, so type must be
        /// non-null.
        /// </summary>
        internal static Exception WebTargetBindingCouldNotConvertValueToPropertyType(object value,
            string controlProperty, Type type)
        {
            return new WebException(
                    RsUtil.Format(
                    @"Could not convert the value '{0}' of the control property '{1}' to the type '{2}'.",
                    value ?? "NULL",
                    controlProperty,
                    type.FullName));
        }


        /// <summary>
        /// Names the rejected type by its assembly-qualified name, which tells apart same-named
        /// types from different assemblies.
        /// </summary>
        internal static Exception WebBoundControlTargetControlTypeIsNotSupported(string controlID, Type targetControlType)
        {
            return new WebException(
                String.Format(
                  @"The TargetControlID of '{0}' is not valid. A control type '{1}' is not supported.",
                  controlID,
                  targetControlType.AssemblyQualifiedName));
        }


        /// <summary>
        /// The message names the control that is not inside an INamingContainer.
        /// </summary>
        internal static Exception WebBindingControlDoesNotHaveBindingContainer(string controlID)
        {
            return new WebException(
                   String.Format(
                   @"A control '{0}' must be within an INamingContainer",
                   controlID));
        }


        /// <summary>
        /// Produces the same text as WebBoundControlTargetControlTypeIsNotSupported, but is kept as
        /// a separate factory for the bindable-control path.
        /// </summary>
        internal static Exception WebBindableControlTargetControlTypeIsNotSupported(string controlID, Type targetControlType)
        {
            return new WebException(
                String.Format(
                  @"The TargetControlID of '{0}' is not valid. A control type '{1}' is not supported.",
                  controlID,
                  targetControlType.AssemblyQualifiedName));
        }


        /// <summary>
        /// Describes a conversion from a data field value to a control-side type. This is the
        /// reverse of the member that follows.
        /// </summary>
        internal static Exception WebBindableControlAdapterCouldNotConvertDataFieldValueToType(object value,
         string dataField, Type type)
        {
            return new WebException(
                    RsUtil.Format(
                    @"Could not convert the value '{0}' of the data field '{1}' to the type '{2}'.",
                    value ?? "NULL",
                    dataField,
                    type.FullName));
        }

        /// <summary>
        /// Picks one of two templates depending on whether a data field name was supplied, so the
        /// message never shows an empty field name.
        /// </summary>
        internal static Exception WebBindableControlAdapterCouldNotConvertValueToDataFieldType(object value,
            string dataField, Type dataType)
        {
            // A non-empty dataField selects the three-argument template that names value, field
            // and type.
            if (!String.IsNullOrEmpty(dataField))
            {
                return new WebException(
                    RsUtil.Format(
                    @"Could not convert the value '{0}' to the data field '{1}' of type '{2}'.",
                    value ?? "NULL",
                    dataField,
                    dataType.FullName));
            }
            else
            {
                // A null or empty dataField falls back to the two-argument template that names
                // only the value and the type.
                return new WebException(
                    RsUtil.Format(
                    @"Could not convert the value '{0}' to the type '{1}'.",
                    value ?? "NULL",
                    dataType.FullName));
            }
        }


        /// <summary>
        /// Produces the same text as the binding-manager data-key factory, but is raised from the
        /// list-control adapter path.
        /// </summary>
        internal static Exception WebListControlAdapterEntityAssociationDataKeyNotDefined(string propertyName)
        {
            return new WebException(
                String.Format(
                @"The data key must be defined on the association '{0}'.",
                propertyName));
        }


        /// <summary>
        /// Produces the same text as the binding-manager multiple-key factory.
        /// </summary>
        internal static Exception WebListControlAdapterEntityAssociationMulitipleKeyNotSupported(string propertyName)
        {
            return new WebException(
                String.Format(
                @"Unable to use the property '{0}'. The multiple data keys are not supported.",
                propertyName));
        }

        /// <summary>
        /// Webs the bindings could not convert value to type.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        internal static Exception WebBindingsCouldNotConvertValueToType(object value, Type type)
        {
            // Null values are shown as NULL, and type must be non-null because its FullName is
            // read.
            return new WebException(
                    RsUtil.Format(
                    @"Could not convert the value '{0}' to the type '{1}'.",
                    value ?? "NULL",
                    type.FullName));
        }


        /// <summary>
        /// Returns an InvalidOperationException rather than the WebException its neighbours use, so
        /// catch blocks must allow for either type.
        /// </summary>
        internal static Exception FileUploadAdapterPropertyMustBeAttachment(string property)
        {
            return new InvalidOperationException(
                    String.Format(
                    @"The property '{0}' must be attachment.",
                    property));
        }

        /// <summary>
        /// Sets the ArgumentException's ParamName to parameterName. The message is formatted from
        /// controlID and defaultViewName only.
        /// </summary>
        internal static Exception EntityDataSourceInvalidViewNameParameter(string controlID, string defaultViewName, string parameterName)
        {
            return new ArgumentException(
                String.Format(RsEx.ExEntityDataSourceInvalidViewNameParameter, controlID, defaultViewName),
                parameterName);
        }

        /// <summary>
        /// Takes no arguments and uses the RsEx text unchanged.
        /// </summary>
        internal static Exception EntityDataSourceViewQueryNameMustBeSet()
        {
            return new InvalidOperationException(RsEx.ExEntityDataSourceViewQueryNameMustBeSet);
        }

        /// <summary>
        /// The resource format receives the query name first and then the control ID.
        /// </summary>
        internal static Exception EntityDataSourceQueryDoesNotExist(string queryName, string controlID)
        {
            return new InvalidOperationException(
                String.Format(RsEx.ExEntityDataSourceQueryDoesNotExist, queryName, controlID));
        }

        /// <summary>
        /// Formats with the current culture because no provider is passed.
        /// </summary>
        internal static Exception EntityDataSourceDataContextExpected(string controlID)
        {
            return new InvalidOperationException(String.Format(RsEx.ExEntityDataSourceDataContextExpected, controlID));
        }


        /// <summary>
        /// Uses the current culture, unlike the invariant-culture members that follow.
        /// </summary>
        internal static Exception EntityDataSourceGroupByNotSupported(string controlID)
        {
            return new InvalidOperationException(
                String.Format(RsEx.ExEntityDataSourceGroupByNotSupported, controlID));
        }

        /// <summary>
        /// Entities the data source does not support where when auto generate where clause is true.
        /// </summary>
        /// <param name="controlID">The control ID.</param>
        /// <returns></returns>
        internal static Exception EntityDataSourceDoesNotSupportWhereWhenAutoGenerateWhereClauseIsTrue(string controlID)
        {
            // Formats with the invariant culture, so the message does not depend on the request
            // culture.
            return new InvalidOperationException(
                String.Format(
                    CultureInfo.InvariantCulture,
                    RsEx.ExEntityDataSourceDoesNotSupportWhereWhenAutoGenerateWhereClauseIsTrue,
                    controlID));
        }

        /// <summary>
        /// Entities the data source does not support order by when auto generate order by clause is true.
        /// </summary>
        /// <param name="controlID">The control identifier.</param>
        /// <returns></returns>
        internal static Exception EntityDataSourceDoesNotSupportOrderByWhenAutoGenerateOrderByClauseIsTrue(string controlID)
        {
            return new InvalidOperationException(
                String.Format(
                    CultureInfo.InvariantCulture,
                    RsEx.ExEntityDataSourceDoesNotSupportOrderByWhenAutoGenerateOrderByClauseIsTrue,
                    controlID));
        }

        internal static Exception EntityDataSourceAutoPageIsDisabled(string controlID)
        {
            return new InvalidOperationException(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        RsEx.ExEntityDataSourceAutoPageIsDisabled,
                        controlID));
        }

        /// <summary>
        /// Entities the data source could not find query.
        /// </summary>
        /// <param name="queryName">Name of the query.</param>
        /// <param name="controlID">The control ID.</param>
        /// <returns></returns>
        internal static Exception EntityDataSourceCouldNotFindQuery(string queryName, string controlID)
        {
            return new InvalidOperationException(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        RsEx.ExEntityDataSourceCouldNotFindQuery,
                        queryName,
                        controlID));
        }

        /// <summary>
        /// Entities the data source group by not supported on edit.
        /// </summary>
        /// <param name="controlID">The control ID.</param>
        /// <returns></returns>
        internal static Exception EntityDataSourceGroupByNotSupportedOnEdit(string controlID)
        {
            return new InvalidOperationException(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        RsEx.ExEntityDataSourceGroupByNotSupportedOnEdit,
                        controlID));
        }

        /// <summary>
        /// Entities the data source select not supported on edit.
        /// </summary>
        /// <param name="controlID">The control ID.</param>
        /// <returns></returns>
        internal static Exception EntityDataSourceSelectNotSupportedOnEdit(string controlID)
        {
            return new InvalidOperationException(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        RsEx.ExEntityDataSourceSelectNotSupportedOnEdit,
                        controlID));
        }

        /// <summary>
        /// Entities the data source insert not supported when enable insert is false.
        /// </summary>
        /// <param name="controlID">The control ID.</param>
        /// <returns></returns>
        internal static Exception EntityDataSourceInsertNotSupportedWhenEnableInsertIsFalse(string controlID)
        {
            return new InvalidOperationException(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        RsEx.ExEntityDataSourceInsertNotSupportedWhenEnableInsertIsFalse,
                        controlID));
        }

        /// <summary>
        /// Entities the data source update not supported when enable update is false.
        /// </summary>
        /// <param name="controlID">The control ID.</param>
        /// <returns></returns>
        internal static Exception EntityDataSourceUpdateNotSupportedWhenEnableUpdateIsFalse(string controlID)
        {
            return new InvalidOperationException(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        RsEx.ExEntityDataSourceUpdateNotSupportedWhenEnableUpdateIsFalse,
                        controlID));
        }

        /// <summary>
        /// Entities the data source delete not supported when enable delete is false.
        /// </summary>
        /// <param name="controlID">The control ID.</param>
        /// <returns></returns>
        internal static Exception EntityDataSourceDeleteNotSupportedWhenEnableDeleteIsFalse(string controlID)
        {
            return new InvalidOperationException(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        RsEx.ExEntityDataSourceDeleteNotSupportedWhenEnableDeleteIsFalse,
                        controlID));
        }

        /// <summary>
        /// Formats with the invariant culture and names only the control.
        /// </summary>
        internal static Exception EntityDataSourceParametersMustBeNamed(string controlID)
        {
            return new InvalidOperationException(
                        String.Format(
                        CultureInfo.InvariantCulture,
                        RsEx.ExEntityDataSourceParametersMustBeNamed,
                        controlID));
        }

        /// <summary>
        /// destinationType must be a generic type such as Nullable&lt;int&gt;. Its first generic
        /// argument is rendered as Nullable&lt;System.Int32&gt;. A non-generic type has no generic
        /// arguments, so indexing raises IndexOutOfRangeException.
        /// </summary>
        internal static Exception EntityDataSourceCannotConvertValueOfParameterFromNullable(string parameterName, Type parameterValueType, Type destinationType)
        {
            return new InvalidOperationException(
                        String.Format(
                        CultureInfo.InvariantCulture,
                        RsEx.ExEntityDataSourceCannotConvertValueOfParameterFromNullable,
                        parameterName,
                        parameterValueType.FullName,
                        String.Format(CultureInfo.InvariantCulture, "Nullable<{0}>", destinationType.GetGenericArguments()[0].FullName)));
        }

        /// <summary>
        /// Takes no arguments and uses the RsEx text unchanged.
        /// </summary>
        internal static Exception EntityDataSourceOriginalValuesNotFound()
        {
            return new InvalidOperationException(RsEx.ExEntityDataSourceOriginalValuesNotFound);
        }

        /// <summary>
        /// Both types are shown by FullName, so neither may be null.
        /// </summary>
        internal static Exception EntityDataSourceCannotConvertValueParameter(string parameterName, Type fromType, Type toType)
        {
            return new InvalidOperationException(
                        String.Format(
                        CultureInfo.InvariantCulture,
                        RsEx.ExEntityDataSourceCannotConvertValueParameter,
                        parameterName,
                        fromType.FullName,
                        toType.FullName));
        }

        /// <summary>
        /// Formats with the current culture, and the closing parenthesis is split across lines only
        /// for layout.
        /// </summary>
        internal static Exception EntityDataSourceParameterTypeNotSupported(string parameterName)
        {
            return new InvalidOperationException(
                    String.Format(
                        RsEx.ExEntityDataSourceParameterTypeNotSupported, parameterName)
                    );
        }

        /// <summary>
        /// Names the DataManagerControl property that must not be null or empty.
        /// </summary>
        internal static Exception ODataEntityDataSourceODataServiceUrlFormatStringCanNotBeEmpty()
        {
            return new InvalidOperationException(
                @"The ODataServiceUrlFormatString property of DataManagerControl is not valid. The value cannot be null or empty.");
        }

        /// <summary>
        /// Tells the developer that the DataModelPath of the named control must be an absolute
        /// path.
        /// </summary>
        internal static Exception ODataEntityDataSourceDataModelPathIsNotValid(string controlID)
        {
            return new InvalidOperationException(
                                String.Format(
                                    CultureInfo.InvariantCulture,
                                    "The DataModelPath property of '{0}' is not valid in this context. The value must be an absolute path.",
                                    controlID)
                                );
        }

        /// <summary>
        /// Takes the control's ID and the UpdatePanelID that could not be found.
        /// </summary>
        internal static Exception WebScriptControlUpdatePanelNotFound(string controlID, string updatePanelID)
        {
            return new WebException(
                        String.Format(
                      @"The UpdatePanelID of '{0}' is not valid. A control with ID '{1}' could not be found.",
                      controlID,
                      updatePanelID));
        }

        /// <summary>
        /// Names the TemplateControlParameter whose PropertyName is empty.
        /// </summary>
        internal static Exception WebTemplateControlParameterPropertyNameCanNotBeEmpty(string parameterName)
        {
            return new WebException(
                String.Format(
                @"PropertyName must be set to a valid property name in TemplateControlParameter '{0}'.",
                parameterName));
        }

        /// <summary>
        /// Returns an exception that is already an OperationInvocationException, or a subclass of
        /// it, unchanged. Wrapping at several layers therefore leaves a single level, and any other
        /// exception becomes the inner exception of a new one.
        /// </summary>
        internal static Exception OperationInvocationException(Exception ex)
        {
            // The is check also matches subclasses, so a derived invocation exception keeps its
            // own type.
            if (ex is Operations.OperationInvocationException)
                return ex;
            return new Operations.OperationInvocationException(RsEx.ExOperationInvocationException, ex);
        }

        /// <summary>
        /// Uses the same pass-through-or-wrap rule as OperationInvocationException, applied to
        /// access failures.
        /// </summary>
        internal static Exception OperationAccessException(Exception ex)
        {
            if (ex is Operations.OperationAccessException)
                return ex;
            return new Operations.OperationAccessException(RsEx.ExOperationAccessException, ex);
        }

        /// <summary>
        /// The unauthorized-access factories for workflow, activity and task instances take no
        /// arguments and differ only in their RsEx message.
        /// </summary>
        internal static Exception OperationOnWorkflowInstanceUnauthorizedAccess()
        {
            return new InvalidOperationException(
                RsEx.ExOperationOnWorkflowInstanceUnauthorizedAccess);
        }

        internal static Exception OperationOnActivityInstanceUnauthorizedAccess()
        {
            return new InvalidOperationException(
                RsEx.ExOperationOnActivityInstanceUnauthorizedAccess);
        }

        internal static Exception OperationOnTaskInstanceUnauthorizedAccess()
        {
            return new InvalidOperationException(
                RsEx.ExOperationOnTaskInstanceUnauthorizedAccess);
        }

        /// <summary>
        /// The completed, aborted and disabled-message factories report that the target's state
        /// rejects the operation, each with fixed resource text.
        /// </summary>
        internal static Exception OperationOnCompletedActivityInstance()
        {
            return new InvalidOperationException(
                RsEx.ExOperationOnCompletedActivityInstance);
        }

        internal static Exception OperationOnCompletedWorkflowInstance()
        {
            return new InvalidOperationException(
                RsEx.ExOperationOnCompletedWorkflowInstance);
        }

        internal static Exception OperationOnAbortedWorkflowInstance()
        {
            return new InvalidOperationException(
                RsEx.ExOperationOnAbortedWorkflowInstance);
        }

        internal static Exception OperationOnDisabledMessage()
        {
            return new InvalidOperationException(
                RsEx.ExOperationOnDisabledMessage);
        }

        internal static Exception OperationOnMessageIsNotAllowed()
        {

            return new InvalidOperationException(
                RsEx.ExOperationOnMessageIsNotAllowed);
        }

        /// <summary>
        /// The recall and reassign factories both return an InvalidOperationException carrying
        /// their own resource message.
        /// </summary>
        internal static Exception MessageRecallOperationIsNotSupported()
        {

            return new InvalidOperationException(
                RsEx.ExMessageRecallOperationIsNotSupported);
        }

        internal static Exception MessageReassignOperationIsNotSupported()
        {

            return new InvalidOperationException(
                RsEx.ExMessageReassignOperationIsNotSupported);
        }

        /// <summary>
        /// The fetch and return factories from here on report fetch/return state of activities and
        /// tasks, using fixed messages except for the non-task variant.
        /// </summary>
        internal static Exception OperationOnActivityInstanceIsNotAllowedWhenFetched()
        {
            return new InvalidOperationException(
                RsEx.ExOperationOnActivityInstanceIsNotAllowedWhenFetched);
        }

        internal static Exception FetchOperationOnTaskWithoutQueue()
        {
            return new InvalidOperationException(
                RsEx.ExFetchOperationOnTaskWithoutQueue);
        }

        /// <summary>
        /// Passes the Type object itself to RsUtil.Format, so the message relies on the type's
        /// string form.
        /// </summary>
        internal static Exception FetchOperationOnNonTaskActivity(Type type)
        {
            return new InvalidOperationException(
                   RsUtil.Format(RsEx.ExFetchOperationOnNonTaskActivity,
                   type));
        }

        internal static Exception TaskAlreadyFetched()
        {
            return new InvalidOperationException(
                RsEx.ExTaskAlreadyFetched);
        }

        internal static Exception ReturnOperationOnTaskWithoutQueue()
        {
            return new InvalidOperationException(
                RsEx.ExReturnOperationOnTaskWithoutQueue);
        }

        internal static Exception ReturnOperationOnTaskWithoutFetch()
        {
            return new InvalidOperationException(
                RsEx.ExReturnOperationOnTaskWithoutFetch);
        }

        internal static Exception ReturnOperationOnActivityWithoutFetch()
        {
            return new InvalidOperationException(
                RsEx.ExReturnOperationOnActivityWithoutFetch);
        }




        /// <summary>
        /// Reads workflow.Name, so a null workflow raises NullReferenceException instead of this
        /// exception.
        /// </summary>
        internal static Exception WorkflowDoesNotSupportStages(Workflow workflow)
        {
            return new InvalidOperationException(
                RsUtil.Format(RsEx.ExWorkflowDoesNotSupportStages,
                         workflow.Name));
        }

        /// <summary>
        /// Goes through ThrowUtil.ItemDoesNotExist with the stage item set name as the argument.
        /// </summary>
        internal static Exception WorkflowStageItemSetDoesNotExist(string stageItemSet)
        {
            return ThrowUtil.ItemDoesNotExist(RsEx.ExWorkflowStageItemSetDoesNotExist,
                stageItemSet);
        }

        /// <summary>
        /// The message receives the stage name first and then the name of the stage item set it was
        /// looked up in.
        /// </summary>
        internal static Exception UnknownWorkflowStage(string stage, string stageItemSetName)
        {
            return new InvalidOperationException(
                RsUtil.Format(RsEx.ExUnknownWorkflowStage,
                         stage, stageItemSetName));
        }
    }
}
