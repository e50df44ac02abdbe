using System;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// A parameter whose value is read from the request's parameters, under RequestParameterName
    /// or else under the parameter's own name, and converted to its data type.
    /// </summary>
    [Serializable]
    [ComponentController(typeof(RequestParameterBinding), typeof(IParameterBinding))]
    public class RequestParameter : Parameter
    {
        public RequestParameter() { }

        public string RequestParameterName
        {
            get { return Get<string>("RequestParameterName"); }
            set { Set<string>("RequestParameterName", value); }
        }

        /// <summary>
        /// A required parameter missing from the request fails the request.
        /// </summary>
        public bool IsRequired
        {
            get { return Get<bool>("IsRequired"); }
            set { Set<bool>("IsRequired", value); }
        }
    }
}
