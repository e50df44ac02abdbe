using System.IO;
using System.Xml;



namespace SelleZo.Sequence.Dynamic
{
    /// <summary>
    /// Defines the behavior that configures the Dynamic Method Proxy that uses direct invoke (SOAP or XML).
    /// </summary>
    internal sealed class MethodInstanceBehavior : IDynamicProxyBehavior
    {
        private MethodInstanceInspector inspector;
        private string requestXml;
        private string responseXml;

        /// <summary>
        /// Initializes a new instance of the <see cref="MethodInstanceBehavior"/> class.
        /// </summary>
        /// <param name="requestXml">The request xml.</param>
        /// <param name="responseXml">The response xml.</param>
        internal MethodInstanceBehavior(string requestXml, string responseXml)
        {
            this.requestXml = requestXml;
            this.responseXml = responseXml;
        }

        /// <summary>
        /// Gets the MethodInstance instance.
        /// </summary>
        internal MethodInstance MethodInstance
        {
            // Returns null until ApplyBehavior has run, because the inspector is created there.
            get { return inspector == null ? null : inspector.MethodInstance; }
        }

        /// <summary>
        /// Called by the <see cref="DynamicProxy" /> when the proxy is created.
        /// </summary>
        /// <param name="method">The Dynamic Proxy method description that is subject to this behavior's configuration.</param>
        public void ApplyBehavior(DynamicMethod method)
        {
            // Existing inspectors are removed, so this behavior replaces any other inspectors
            // added earlier.
            method.Inspectors.Clear();

            // overriding the method invoker (do nothing)
            method.Invoker = new DynamicMethodEmptyInvoker(method.IsAsync);

            // adding the new behavior
            inspector = new MethodInstanceInspector(method, this.requestXml, this.responseXml);
            // The inspector is kept so that MethodInstance can return the replayed values after
            // the call.
            method.Inspectors.Add(inspector);
        }

        /// <summary>
        /// MethodInstanceInspector class definition
        /// </summary>
        internal class MethodInstanceInspector : IDynamicMethodInspector
        {
            private DynamicMethod method;
            private MethodInstance methodInstance;

            /// <summary>
            /// Initializes a new instance of the <see cref="MethodInstanceInspector"/> class.
            /// </summary>
            /// <param name="method">The dynamic method.</param>
            /// <param name="requestXml">The request xml.</param>
            /// <param name="responseXml">The response xml.</param>
            internal MethodInstanceInspector(DynamicMethod method, string requestXml, string responseXml)
            {
                this.methodInstance = new MethodInstance(method.MethodInfo);
                this.methodInstance.RequestXml = requestXml;
                this.methodInstance.ResponseXml = responseXml;
                this.method = method;
            }

            /// <summary>
            /// Gets the MethodInstance object instance.
            /// </summary>
            internal MethodInstance MethodInstance
            {
                get { return this.methodInstance; }
            }

            /// <summary>
            /// This method is called before the inputs are passed to the target method.
            /// </summary>
            /// <param name="instance">The object instance.</param>
            /// <param name="inputs">The serialized inputs.</param>
            public void OnBeforeInvoke(object instance, ref object[] inputs)
            {
                // When there is no request formatter, the inputs the proxy supplied are left
                // unchanged.
                if (this.method.RequestFormatter != null)
                {
                    var requestXml = this.methodInstance.RequestXml;
                    // A null or empty request string skips deserialization, and InArray then stays
                    // unset.
                    if (!string.IsNullOrEmpty(requestXml))
                    {
                        using (var reader = XmlReader.Create(new StringReader(requestXml)))
                        {
                            // The inputs are replaced by the values parsed from the stored request
                            // XML, and the same array is recorded in InArray.
                            this.method.RequestFormatter.Deserialize(reader, instance, out inputs);
                            this.methodInstance.InArray = inputs;
                        }
                    }
                }
            }

            /// <summary>
            /// This method is called after the target method is called.
            /// </summary>
            /// <param name="instance">The object instance.</param>
            /// <param name="result">The serialized return value.</param>
            /// <param name="outputs">The serialized output values.</param>
            public void OnAfterInvoke(object instance, ref object result, ref object[] outputs)
            {
                // This replays the stored response in place of a real reply; with no formatter or
                // an empty string, the result and outputs are left as they were.
                if (this.method.ResponseFormatter != null)
                {
                    var responseXml = this.methodInstance.ResponseXml;
                    if (!string.IsNullOrEmpty(responseXml))
                    {
                        using (var reader = XmlReader.Create(new StringReader(responseXml)))
                        {
                            result = this.method.ResponseFormatter.Deserialize(reader, instance, out outputs);
                            // For void methods the result is not recorded, so ReturnValue keeps
                            // its earlier value.
                            if (!this.method.IsVoid)
                            {
                                this.methodInstance.ReturnValue = result;
                            }

                            this.methodInstance.OutArray = outputs;
                        }
                    }
                }
            }
        }
    }
}
