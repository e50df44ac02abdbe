/*
 * Copies one dashboard filter value from the data stream request into the bound parameters. It
 * looks up the filter's RequestParameterName without regard to case, then stores the converted
 * value under the parameter's own Name.
 */
namespace SelleZo.Sequence.DataStreams.Runtime
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Utility;

    internal sealed class DashboardFilterParameterBinding : RequestParameterBinding
    {
        public override Task ExecuteBindingAsync(IDictionary<string, object> parameters, IParameterBindingContext context)
        {
            // Assumes the descriptor carries a DashboardFilterParameter; any other parameter type
            // fails the cast.
            DashboardFilterParameter parameter = (DashboardFilterParameter)context.ParameterDescriptor.Parameter;
            string requestParameterName = parameter.RequestParameterName;
            object parameterValue;

            // When the request lacks the name, parameters is left untouched and no default is
            // written.
            if (this.GetRequestParameters(context).TryGetValue(requestParameterName, ignoreCase: true, value: out parameterValue))
            {
                parameters[parameter.Name] = this.Convert(parameterValue, parameter);
            } 

            // Completes synchronously with a finished task.
            return Task.FromResult<object>(null);
        }

        protected override IDictionary<string, object> GetRequestParameters(IParameterBindingContext context)
        {
            var dataStreamContext = context.Request.GetProperty<DataStreamContext>(DataStreamPropertyKeys.DataStreamContext);

            // Binding requires a DataStreamContext on the request; without one the ThrowUtil
            // exception is thrown.
            if (dataStreamContext == null)
            {
                throw ThrowUtil.ContextRequestParameterContextIsRequired(context.ParameterDescriptor.Name);
            }

            return dataStreamContext.Request.Parameters;
        }
    }
}
