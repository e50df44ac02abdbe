using System.Linq;
using System.Reflection;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Expressions.Compilation;



namespace SelleZo.Sequence.Dynamic
{
    /// <summary>
    /// Defines the behavior that configures the Dynamic Method Proxy from a method definition.
    /// </summary>
    internal sealed class MethodDefinitionBindingBehavior : IDynamicProxyBehavior
    {
        private MethodDefinition definition;
        private object[] parseContextArgs;

        /// <summary>
        /// Initializes a new instance of the <see cref="MethodDefinitionBindingBehavior"/> class.
        /// </summary>
        /// <param name="definition">The method definition.</param>
        /// <param name="parseContextArgs">The parse context arguments.</param>
        internal MethodDefinitionBindingBehavior(MethodDefinition definition, object[] parseContextArgs)
        {
            this.definition = definition;
            this.parseContextArgs = parseContextArgs;
        }

        /// <summary>
        /// Called by the <see cref="DynamicProxy" /> when the proxy is created.
        /// </summary>
        /// <param name="method">The Dynamic Proxy method description that is subject to this behavior's configuration.</param>
        public void ApplyBehavior(DynamicMethod method)
        {
            var proxy = method.Proxy;
            // Credentials are copied only when the proxy settings allow impersonation; otherwise
            // any values in the definition are ignored.
            if (proxy.Settings.SupportsImpersonation)
            {
                proxy.CredentialName = this.definition.CredentialName;
                proxy.CredentialType = this.definition.CredentialType;
            }

            if (proxy.Settings.SupportsAuthentication)
            {
                proxy.AuthenticationType = this.definition.AuthenticationType;
            }

            // The context is built once and shared: its Values become the argument array for the
            // initializer and for the inspector's compiled delegates.
            var context = ExpressionParseContext.Create(this.parseContextArgs);
            
            // A compiled instance provider takes precedence over an initializer; when neither is
            // set, the proxy keeps the provider it already had.
            var compiledMethod = this.definition.GetCompiledMethod(proxy, context);
            if (compiledMethod.InstanceProvider != null)
            {
                proxy.InstanceProvider = compiledMethod.InstanceProvider;
            }
            else if (compiledMethod.Initializer != null)
            {
                proxy.InstanceProvider = new CompiledMethodInstanceProvider(compiledMethod.Initializer, context.Values);
            }

            // The one-way flag is set before the inspector is added, so later behaviors and the
            // inspector see the final value.
            method.IsOneWay = this.definition.IsOneWay;                      
            method.Inspectors.Add(new DynamicMethodInspector(this.definition, compiledMethod, context.Values));
        }

        /// <summary>
        /// DynamicMethodInspector class definition.
        /// </summary>
        private class DynamicMethodInspector : IDynamicMethodInspector
        {
            private MethodDefinition definition;
            private object[] args;
            private CompiledMethod compiledMethod;

            /// <summary>
            /// Initializes a new instance of the <see cref="DynamicMethodInspector"/> class.
            /// </summary>
            /// <param name="definition">The method definition.</param>
            /// <param name="compiledMethod">The compiled method.</param>
            /// <param name="args">The method arguments.</param>
            internal DynamicMethodInspector(MethodDefinition definition, CompiledMethod compiledMethod, object[] args)
            {
                this.definition = definition;
                this.compiledMethod = compiledMethod;
                this.args = args;
            }

            /// <summary>
            /// This method is called before the inputs are passed to the target method.
            /// </summary>
            /// <param name="instance">The object instance.</param>
            /// <param name="inputs">The serialized inputs.</param>
            public void OnBeforeInvoke(object instance, ref object[] inputs)
            {
                // ParameterDirection is a flag set, so In and Out can both hold; each side is
                // checked on its own bit.
                if ((this.definition.ParameterDirection & ParameterDirection.In) != 0)
                {
                    // The proxy's serialized inputs are replaced entirely by values computed from
                    // the compiled parameter delegates.
                    inputs = InvokeParameters(this.compiledMethod, this.args);
                    // Headers are written onto the proxy instance as fields or properties, so they
                    // must be set before the call goes out.
                    InvokeHeaders(instance, this.compiledMethod, this.args);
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
                if ((this.definition.ParameterDirection & ParameterDirection.Out) != 0)
                {
                    if (this.compiledMethod.ReturnValue != null)
                    {
                        if (DiagnosticUtility.Runtime.ShouldTraceInformation)
                        {
                            DiagnosticUtility.Runtime.TraceInformationEvent(Rs.TraceDynamicMethodInspectorInvokingReturnValue);
                        }

                        // The return value delegate runs before the out parameters and headers,
                        // and its result replaces the proxy's result.
                        result = this.compiledMethod.ReturnValue(this.args);
                    }

                    // For Out, the same parameter delegates fill the outputs array and the headers
                    // are written onto the instance again.
                    outputs = InvokeParameters(this.compiledMethod, this.args);
                    InvokeHeaders(instance, this.compiledMethod, this.args);
                }
            }

            private static object[] InvokeParameters(CompiledMethod compiledMethod, object[] args)
            {
                // The output array has one slot per compiled parameter, in enumeration order; for
                // example three parameters give indexes 0, 1 and 2.
                var outputs = new object[compiledMethod.Parameters.Count];
                int i = 0;

                foreach (var p in compiledMethod.Parameters)
                {
                    if (DiagnosticUtility.Runtime.ShouldTraceInformation)
                    {
                        DiagnosticUtility.Runtime.TraceInformationEvent(Rs.TraceDynamicMethodInspectorInvokingParameter, p.Key.Name);
                    }

                    outputs[i++] = p.Value(args);
                }

                return outputs;
            }

            private static void InvokeHeaders(object instance, CompiledMethod compiledMethod, object[] args)
            {
                foreach (var h in compiledMethod.Headers)
                {
                    // Unlike the parameter trace, this trace call is not guarded by
                    // ShouldTraceInformation.
                    DiagnosticUtility.Runtime.TraceInformationEvent(Rs.TraceDynamicMethodInspectorInvokingHeader, h.Key.Name);
                    var headerValue = h.Value(args);
                    // Each header key is either a FieldInfo or a PropertyInfo; any other
                    // MemberInfo would fail the property cast.
                    if (h.Key is FieldInfo)
                    {
                        ((FieldInfo)h.Key).SetValue(instance, headerValue);
                    }
                    else
                    {
                        ((PropertyInfo)h.Key).SetValue(instance, headerValue, null);
                    }
                }
            }
        }
    }
}
