/*
 * Configuration element that keeps every web HTTP binding setting but reports JsonpWebHttpBinding
 * as its binding type; both constructors only forward to the base.
 */
namespace SelleZo.Sequence.Flowtime.Services
{
    using System;
    using System.ServiceModel.Configuration;
    using System.ServiceModel.Channels;

    public sealed class JsonpWebHttpBindingElement : WebHttpBindingElement
    {
        public JsonpWebHttpBindingElement() : base()
        { }

        public JsonpWebHttpBindingElement(String name) : base(name)
        { }

        /// <summary>
        /// WCF configuration builds a binding of the type reported here.
        /// </summary>
        protected override Type BindingElementType => typeof(JsonpWebHttpBinding);
    }
}
