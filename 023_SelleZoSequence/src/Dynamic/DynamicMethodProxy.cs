using System;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Dynamic
{

	/// <summary>
	/// Binds one method with fixed inputs to a proxy and returns the logged MethodInstance of a
	/// call.
	/// </summary>
	public sealed class DynamicMethodProxy
	{

		private object[] inputs;
		private MethodInstanceLoggingBehavior methodInstanceLoggingBehavior;

		private readonly MethodDefinition method;
		private readonly DynamicProxy proxy;

		internal DynamicMethodProxy(MethodDefinition method, DynamicProxy proxy, object[] inputs)
		{
			this.method = method;
			this.proxy = proxy;
			this.inputs = inputs;

			// Enforcing the behavior for logging method instance
			this.methodInstanceLoggingBehavior = new MethodInstanceLoggingBehavior();
			this.proxy.Behaviors.Add(methodInstanceLoggingBehavior);
		}

		public MethodDefinition Method
		{
			get { return method; }
		}

		public DynamicProxy Proxy
		{
			get { return proxy; }
		}

		public MethodInstance Invoke()
		{
			return Invoke(null);
		}

		/// <summary>
		/// With null options any error is rethrown; only ThrowOnError set to false stores the error
		/// on the instance instead.
		/// </summary>
		public MethodInstance Invoke(MethodInvocationOptions invocationOptions)
		{
			MethodInstance instance = null;
			// As for a call the definition makes (MethodDefinition.CreateInstance): the options' formatting switch
			// (on unless turned off) lets the proxy's formatters log the request and response XML the step stores.
			proxy.Settings.FormattingEnabled = invocationOptions == null || invocationOptions.FormattingEnabled;

			try
			{
				object[] outputs;
				proxy.Invoke(this.method.Signature, this.inputs, out outputs);
				instance = methodInstanceLoggingBehavior.MethodInstance;
			}
			catch (Exception exception)
			{
				instance = methodInstanceLoggingBehavior.MethodInstance;

				// Rethrows when no instance was logged, because there is nothing to attach the
				// error to.
				if (instance == null || invocationOptions == null || invocationOptions.ThrowOnError)
					throw;

				instance.Error = exception;
			}

			return instance;
		}
	}
}
