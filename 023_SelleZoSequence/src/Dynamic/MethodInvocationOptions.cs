/*
 * Options for one dynamic method call: whether errors are rethrown, whether formatting is on, and
 * the arguments for the proxy.
 */
namespace SelleZo.Sequence.Dynamic
{
	public sealed class MethodInvocationOptions
	{
		/// <summary>
		/// The public constructors default throwOnError and formattingEnabled to true, so only
		/// internal callers can turn formatting off.
		/// </summary>
		public MethodInvocationOptions(params object[] proxyArguments)
			: this(true, proxyArguments)
		{ }

		public MethodInvocationOptions(bool throwOnError, params object[] proxyArguments)
			: this(throwOnError, true, proxyArguments)
		{ }

		internal MethodInvocationOptions(bool throwOnError, bool formattingEnabled, params object[] proxyArguments)
		{
			this.ThrowOnError = throwOnError;
			this.FormattingEnabled = formattingEnabled;
			this.ProxyArguments = proxyArguments;
		}

		public bool ThrowOnError { get; set; }

		public object[] ProxyArguments { get; set; }

		internal bool FormattingEnabled { get; set; }
	}
}
