/*
 * Builds and returns, without throwing, InvalidOperationException instances for data-stream error
 * cases, so a caller writes throw ThrowUtil.X(...) and the throw stays visible at the call site.
 * Messages come from three sources: literal text, resource strings on Rs, and resource format
 * strings filled with a name under the invariant culture.
 */
using SelleZo.Sequence.ComponentModel;
using System;

namespace SelleZo.Sequence.DataStreams.Utility
{
    internal static class ThrowUtil
    {
        internal static Exception DataStreamRuntimeAlreadyCreated()
        {
            // Each call returns a new exception whose message is the literal text as written, not
            // a looked-up resource.
            return new InvalidOperationException("ExDataStreamRuntimeAlreadyCreated");
        }

        internal static Exception RequestParameterIsRequired(String parameterName)
        {
            return new InvalidOperationException("ExRequestParameterRequired");
        }

        internal static Exception ContextRequestParameterContextIsRequired(String parameterName)
        {
            return new InvalidOperationException("ExContextRequestParameterContextIsRequired");
        }

        internal static Exception ExpressionParameterRuntimeExpressionIsRequired(String parameterName)
        {
            return new InvalidOperationException("ExExpressionParameterRuntimeExpressionIsRequired");
        }

        internal static Exception DataSourceDoesNotExist(String dataSource)
        {
            return new InvalidOperationException("ExDataSourceDoesNotExist");
        }

        internal static Exception DataSourceMustBeOfType(Type type)
        {
            return new InvalidOperationException("ExDataSourceMustBeOfType");
        }

        internal static Exception CannotDeleteNonPersistedDataStream()
        {
            // The message comes from the Rs resource property, so it reads whatever that resource
            // holds.
            return new InvalidOperationException(Rs.ExCannotDeleteNotPersistedDataStream);
        }
        
        internal static Exception CannotDuplicateNonPersistedDataStream()
        {
            return new InvalidOperationException(Rs.ExCannotDuplicateNotPersistedDataStream);
        }

        internal static Exception DataViewHandlerFactoryTypeCannotBeResolved(Type dataViewType)
        {
            return new InvalidOperationException("ExDataViewHandlerFactoryTypeCanotBeResolved");
        }

        internal static Exception EntityModelDataQueryDoesNotExist(String queryName, String entityModelNamespace)
        {
            return new InvalidOperationException("ExEntityModelDataQueryDoesNotExist");
        }

        internal static Exception EntityModelDataQueryParameterIsNotProvided(String queryName, String parameterName)
        {
            // The only message built by concatenation: queryName "Orders" and parameterName "id"
            // give "The query 'Orders' expects a parameter 'id'.", and null names concatenate as
            // empty.
            return new InvalidOperationException("The query '" + queryName + "' expects a parameter '" +  parameterName + "'.");
        }

        internal static Exception ParameterBindingTypeCannotBeResolved(Type parameterType)
        {
            return new InvalidOperationException("ExParameterBindingTypeCanotBeResolved");
        }

        internal static Exception TypeHasNoParameterlessConstructor(Type type)
        {
            return new InvalidOperationException("ExTypeHasNoParameterlessConstructor");
        }

        internal static Exception TypeMustImplementParameterBindingType(Type type)
        {
            return new InvalidOperationException("ExTypeMustImplementParameterBindingType");
        }

        internal static Exception DataStreamAlreadyExists(DataStream dataStream)
        {
            return new InvalidOperationException(Rs.ExDataStreamAlreadyExists);
        }

        internal static Exception CannotCreateEditContextForNotPersistedWorkflowElement()
        {
            return new InvalidOperationException(Rs.ExCannotCreateEditContextForNotPersistedDataStream);
        }

        internal static Exception CannotCreateEditContextForWorkflowElementType(Type workflowElementType)
        {
            return new InvalidOperationException(Rs.ExCannotCreateEditContextForWorkflowElementType);
        }

        internal static Exception EntityModelDataSourceDoesNotSupportWhereWhenAutoGenerateWhereClauseIsTrue(String sourceName)
        {
            // String.Format inserts sourceName at the resource pattern's first placeholder, using
            // the invariant culture. A malformed pattern makes String.Format throw FormatException
            // while the exception is being built.
            return new InvalidOperationException(String.Format(System.Globalization.CultureInfo.InvariantCulture, Rs.ExDataSourceDoesNotSupportWhereWhenAutoGenerateWhereClauseIsTrue, sourceName));
        }
        internal static Exception EntityModelDataSourceDoesNotSupportOrderByWhenAutoGenerateOrderByClauseIsTrue(String sourceName)
        {
            // Same formatting as the WHERE case above, for the ORDER BY counterpart.
            return new InvalidOperationException(String.Format(System.Globalization.CultureInfo.InvariantCulture, Rs.ExDataSourceDoesNotSupportOrderByWhenAutoGenerateOrderByClauseIsTrue, sourceName));
        }

    }
}
