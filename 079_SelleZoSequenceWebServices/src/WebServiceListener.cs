using System;
using System.Reflection;
using System.Web.Services;
using System.Web.Services.Discovery;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web.Services.Utility;

namespace SelleZo.Sequence.Web.Services
{
    /// <summary>
    /// Provides Web service listener activity support.
    /// </summary>
    /// <example>
    /// <code>
    /// public class PackageMonitor : WebServiceListener
    /// {
    /// 	[ReturnValue]
    /// 	public int[] AddPackageListener([WorkflowRuntimeServiceProvider] IServiceProvider provider,
    /// 		string sender,
    /// 		string packageName,
    /// 		[Field(typeof(string), "Package ID")] int packageId,
    /// 		int productCode,
    /// 		int productQuantity,
    /// 		[Field(typeof(DateTime), "Visit Date")] DateTime visitDate)
    /// 	{
    /// 		return new int[] { packageId };
    /// 	}
    /// }
    /// </code>
    /// </example>
    public abstract class WebServiceListener : WebService, IDynamicProxyInstance
    {
        /// <summary>
        /// Null until it is read through the property. The protected Invoke checks the field
        /// itself, so a handler that was never assigned routes calls through the definition scope
        /// instead.
        /// </summary>
        private IDynamicProxyInvocationHandler invocationHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="WebServiceListener"/> class.
        /// </summary>
        protected WebServiceListener()
        {
        }

        private IDynamicProxyInvocationHandler InvocationHandler
        {
            get
            {
                if (invocationHandler == null)
                {
                    invocationHandler = new WebServiceListenerActivityInvocationHandler();
                }

                return invocationHandler;
            }

            set
            {
                this.invocationHandler = value;
            }
        }

        /// <summary>
        /// Invokes the specified workflow definition name.
        /// </summary>
        /// <param name="factoryName">The workflow definition name.</param>
        /// <param name="header">The header contains activity properties.</param>
        /// <param name="method">The method.</param>
        /// <param name="instance">The instance invoked with actual input.</param>
        /// <param name="input">The input parameters.</param>
        /// <param name="output">The output parameters.</param>
        /// <returns>
        /// The value returned.
        /// </returns>
        /// <exception cref="System.Exception">The exception that terminated the activity execution.</exception>
        internal object Invoke(string factoryName, IListenerActivityHeader header, MethodInfo method, object instance, object[] input, out object[] output)
        {
            object result;
            Exception terminatingException;

            ListenerActivityExecutor.ExecuteMethod<WebServiceListenerActivity>(
                WorkflowRuntime.Engine,
                header,
                "WebServiceListenerProvider",
                factoryName,
                instance,
                method,
                input,
                out result,
                out output,
                out terminatingException);

            // Exceptions raised by the activity are rethrown here, which replaces their original
            // stack trace.
            if (terminatingException != null)
            {
                throw terminatingException;
            }

            return result;
        }

        /// <summary>
        /// Invokes for WebService framework.
        /// </summary>
        /// <param name="methodName">The method name.</param>
        /// <param name="input">The input argument array.</param>
        /// <returns>The output of Web service call.</returns>
        protected object[] Invoke(string methodName, object[] input)
        {
            object[] parameters = null;

            // The lookup is by name only, so an overloaded method name throws
            // AmbiguousMatchException.
            MethodInfo method = this.GetType().GetMethod(methodName);
            object[] output = null;

            object result = null;

            var header = ((IWebServiceListenerActivityService)this).ActivityMetadata;

            if (invocationHandler == null)
            {
                result = this.Invoke(header, method, this, input, out output);
            }
            else
            {
                invocationHandler.Properties["ListenerActivityHeader"] = header;
                invocationHandler.Properties["CallerId"] = header.CallerId;

                result = invocationHandler.Invoke(method, this, input, out output);
            }

            // For a void method only the out values are returned. Otherwise the return value goes
            // first: result r with outputs [a, b] gives [r, a, b].
            if (method.ReturnType == typeof(void))
            {
                parameters = output;
            }
            else
            {
                // When the output array is null on a non-void method, the result is dropped and
                // null is returned.
                if (output != null)
                {
                    if (output.Length == 0)
                    {
                        parameters = new object[] { result };
                    }
                    else
                    {
                        parameters = new object[output.Length + 1];
                        parameters[0] = result;
                        Array.Copy(output, 0, parameters, 1, output.Length);
                    }
                }
            }

            return parameters;
        }

        /// <summary>
        /// Invokes the specified workflow.
        /// </summary>
        /// <param name="header">The header.</param>
        /// <param name="method">The method.</param>
        /// <param name="instance">The instance.</param>
        /// <param name="input">The input.</param>
        /// <param name="output">The output.</param>
        /// <returns>The result.</returns>
        /// <exception cref="System.Exception">The exception that terminated the activity execution.</exception>
        private object Invoke(IListenerActivityHeader header, MethodInfo method, object instance, object[] input, out object[] output)
        {
            // The scope is set by the HTTP handler factory for this request. It is cleared after
            // being read so that a stale definition cannot leak into a later call.
            var definition = (WebServiceListenerDefinition)WebReferenceDefinitionScope.Current;

            if (definition == null)
            {
                throw WsThrowUtil.WebServiceListenerDefinitionScopeIsRequired();
            }

            WebReferenceDefinitionScope.Clear();

            return this.Invoke(definition.Name, header, method, instance, input, out output);
        }

        IDynamicProxyInvocationHandler IDynamicProxyInstance.InvocationHandler
        {
            get
            {
                return this.InvocationHandler;
            }

            set
            {
                this.InvocationHandler = value;
            }
        }
    }
}
