using System.Collections.Generic;
using SelleZo.Sequence.DataStreams.Utility;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    /// <summary>
    /// Represents a parameter binding for binding to all of the DataStream request parameters at once.
    /// </summary>
    internal class ContextRequestParameterBinding : RequestParameterBinding
    {
        /// <summary>
        /// Returns all the request parameters.
        /// </summary>
        /// <param name="context">An IParameterBindingContext object that provides binding context information.</param>
        /// <returns>Returns a list of parameter values.</returns>
        protected override IDictionary<string, object> GetRequestParameters(IParameterBindingContext context)
        {
            // The stream context must have been attached to the request beforehand; without it,
            // binding fails with an error naming the parameter.
            DataStreamContext streamContext = context.Request.GetProperty<DataStreamContext>(DataStreamPropertyKeys.DataStreamContext);

            if (streamContext == null)
            {
                throw ThrowUtil.ContextRequestParameterContextIsRequired(context.ParameterDescriptor.Name);
            }

            // Returns the stream request's own dictionary, so changes made by a caller are seen by
            // that request.
            return streamContext.Request.Parameters;
        }
    }
}
