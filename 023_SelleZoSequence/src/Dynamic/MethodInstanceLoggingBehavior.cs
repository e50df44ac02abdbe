using System.Text;
using System.Xml;



namespace SelleZo.Sequence.Dynamic
{
    /// <summary>
    /// Defines the behavior that configures the Dynamic Method Proxy which saves the values involved in just have been called, for further inspection purposes.
    /// </summary>
    internal sealed class MethodInstanceLoggingBehavior : IDynamicProxyBehavior
    {
        private MethodInstanceLoggingInspector inspector;

        /// <summary>
        /// Initializes a new instance of the <see cref="MethodInstanceLoggingBehavior"/> class.
        /// </summary>
        internal MethodInstanceLoggingBehavior()
        {
        }

        /// <summary>
        /// Gets the MethodInstance instance.
        /// </summary>
        internal MethodInstance MethodInstance
        {
            // Returns null until ApplyBehavior has run.
            get { return inspector == null ? null : inspector.MethodInstance; }
        }

        /// <summary>
        /// Called by the <see cref="DynamicProxy" /> when the proxy is created.
        /// </summary>
        /// <param name="method">The Dynamic Proxy method description that is subject to this behavior's configuration.</param>
        public void ApplyBehavior(DynamicMethod method)
        {
            this.inspector = new MethodInstanceLoggingInspector(method);
            method.Inspectors.Add(inspector);
        }

        /// <summary>
        /// MethodInstanceLoggingInspector class definition
        /// </summary>
        private class MethodInstanceLoggingInspector : IDynamicMethodInspector
        {
            private DynamicMethod method;
            private MethodInstance methodInstance;

            /// <summary>
            /// Initializes a new instance of the <see cref="MethodInstanceLoggingInspector"/> class.
            /// </summary>
            /// <param name="method">The dynamic method.</param>
            internal MethodInstanceLoggingInspector(DynamicMethod method)
            {
                this.method = method;
                this.methodInstance = new MethodInstance(method.MethodInfo);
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
                // The inputs are recorded even when there is no request formatter, so InArray is
                // always set.
                this.methodInstance.InArray = inputs;
                if (this.method.RequestFormatter != null)
                {
                    var builder = new StringBuilder();
                    using (var writer = CreateWriter(builder))
                    {
                        this.method.RequestFormatter.Serialize(writer, instance, inputs);
                    }

                    this.methodInstance.RequestXml = builder.ToString();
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
                // One-way calls get no response, so neither the return value nor the outputs are
                // recorded.
                if (!this.method.IsOneWay)
                {
                    this.methodInstance.ReturnValue = result;
                    this.methodInstance.OutArray = outputs;
                    if (this.method.ResponseFormatter != null)
                    {
                        var builder = new StringBuilder();
                        using (var writer = CreateWriter(builder))
                        {
                            this.method.ResponseFormatter.Serialize(writer, instance, result, outputs);
                        }

                        this.methodInstance.ResponseXml = builder.ToString();
                    }
                }
            }

            private static XmlWriter CreateWriter(StringBuilder sb)
            {
                var settings = new XmlWriterSettings();
                // Character checking is turned off so that values with characters invalid in XML
                // can still be logged instead of throwing.
                settings.CheckCharacters = false;

                return XmlWriter.Create(sb, settings);
            }
        }
    }
}
