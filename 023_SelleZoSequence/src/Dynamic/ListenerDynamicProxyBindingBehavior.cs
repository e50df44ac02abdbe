using System;



namespace SelleZo.Sequence.Dynamic
{
    /// <summary>
    /// Defines the behavior that provides the instance to use for processing in the Sequence Worklist Listener.
    /// </summary>
    internal sealed class ListenerDynamicProxyBindingBehavior : IDynamicProxyBehavior
    {
        private object instance;
        private object[] inputs;

        /// <summary>
        /// Initializes a new instance of the <see cref="ListenerDynamicProxyBindingBehavior"/> class.
        /// </summary>
        /// <param name="instance">The instance created by the SWL.</param>
        /// <param name="inputs">The input parameters of the target method.</param>
        internal ListenerDynamicProxyBindingBehavior(object instance, object[] inputs)
        {
            this.instance = instance;
            this.inputs = inputs;
        }

        /// <summary>
        /// Called by the <see cref="DynamicProxy" /> when the proxy is created.
        /// </summary>
        /// <param name="method">The Dynamic Proxy method description that is subject to this behavior's configuration.</param>
        public void ApplyBehavior(DynamicMethod method)
        {
            // The proxy gets back this same instance on every call, and no release is done, so the
            // caller keeps ownership of the instance it passed in.
            method.Proxy.InstanceProvider = new DynamicProxyInstanceProvider(this.instance);
            // The invoker never calls the target method, so any work comes only from the inspector
            // below replacing the inputs.
            method.Invoker = new DynamicMethodInvoker();
            // The inspector holds the same instance and inputs that were passed to the
            // constructor, so every call through this proxy sees those values.
            method.Inspectors.Add(new DynamicMethodInspector(this.instance, this.inputs));
        }

        /// <summary>
        /// DynamicProxyInstanceProvider class definition.
        /// </summary>
        private class DynamicProxyInstanceProvider : IDynamicProxyInstanceProvider
        {
            private object instance;

            /// <summary>
            /// Initializes a new instance of the <see cref="DynamicProxyInstanceProvider"/> class.
            /// </summary>
            /// <param name="instance">The object instance.</param>
            internal DynamicProxyInstanceProvider(object instance)
            {
                this.instance = instance;
            }

            /// <summary>
            /// Returns the instance object.
            /// </summary>
            /// <param name="proxy">The dynamic proxy.</param>
            /// <returns>The object instance.</returns>
            public object CreateInstance(DynamicProxy proxy)
            {
                // The proxy argument is ignored; every call returns the single instance given at
                // construction.
                return this.instance;
            }

            /// <summary>
            /// Void method.
            /// </summary>
            /// <param name="instance">The object instance.</param>
            public void ReleaseInstance(object instance)
            {
                // do nothing here, as there's nothing to release
            }
        }

        /// <summary>
        /// DynamicMethodInspector class definition.
        /// </summary>
        private class DynamicMethodInspector : IDynamicMethodInspector
        {
            private object instance;
            private object[] inputs;

            /// <summary>
            /// Initializes a new instance of the <see cref="DynamicMethodInspector"/> class.
            /// </summary>
            /// <param name="instance">The object instance.</param>
            /// <param name="inputs">The method parameters.</param>
            internal DynamicMethodInspector(object instance, object[] inputs)
            {
                this.instance = instance;
                this.inputs = inputs;
            }

            /// <summary>
            /// This method is called before the inputs are passed to the target method.
            /// </summary>
            /// <param name="instance">The object instance.</param>
            /// <param name="inputs">The serialized inputs.</param>
            public void OnBeforeInvoke(object instance, ref object[] inputs)
            {
                // Whatever inputs the proxy serialized are dropped and the stored array is used
                // instead, by reference and not as a copy.
                inputs = this.inputs;
            }

            /// <summary>
            /// This method is called after the target method is called.
            /// </summary>
            /// <param name="instance">The object instance.</param>
            /// <param name="result">The serialized return value.</param>
            /// <param name="outputs">The serialized output values.</param>
            public void OnAfterInvoke(object instance, ref object result, ref object[] outputs)
            {
                // do nothing here, as we do not need to do anything with the result
            }
        }

        /// <summary>
        /// DynamicMethodInvoker class definition.
        /// </summary>
        private class DynamicMethodInvoker : IDynamicMethodInvoker
        {
            /// <summary>
            /// IsAsync property definition.
            /// </summary>
            public bool IsAsync
            {
                // Only synchronous calls are supported, so BeginInvoke and EndInvoke below are
                // never meant to be reached.
                get { return false; }
            }

            /// <summary>
            /// Invoke method.
            /// </summary>
            /// <param name="instance">The object instance.</param>
            /// <param name="inputs">The object inputs.</param>
            /// <param name="outputs">The object outputs.</param>
            /// <returns>The null object.</returns>
            public object Invoke(object instance, object[] inputs, out object[] outputs)
            {
                // The result is an empty outputs array rather than null, so callers can read its
                // length without a null check.
                outputs = new object[0];
                return null;
            }

            /// <summary>
            /// BeginInvoke method.
            /// </summary>
            /// <param name="instance">The object instance.</param>
            /// <param name="inputs">The object inputs.</param>
            /// <param name="callback">The callback instance.</param>
            /// <param name="state">The state instance.</param>
            /// <returns>The async result.</returns>
            public IAsyncResult BeginInvoke(object instance, object[] inputs, AsyncCallback callback, object state)
            {
                // Throws because IsAsync is false and this invoker has no asynchronous path.
                throw SelleZo.Sequence.Utility.ThrowUtil.NotSupportedException();
            }

            /// <summary>
            /// EndInvoke method.
            /// </summary>
            /// <param name="instance">The object instance.</param>
            /// <param name="outputs">The object outputs.</param>
            /// <param name="result">The async result.</param>
            /// <returns>The null object.</returns>
            public object EndInvoke(object instance, out object[] outputs, IAsyncResult result)
            {
                throw SelleZo.Sequence.Utility.ThrowUtil.NotSupportedException();
            }
        }
    }
}
