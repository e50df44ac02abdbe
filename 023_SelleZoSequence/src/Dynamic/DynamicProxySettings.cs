/*
 * Holds the switches that a DynamicProxy and its behaviors read, and every flag starts false.
 * Impersonation, instance release, formatting and trace suppression are read by the proxy and the
 * data-contract format behavior.
 */
namespace SelleZo.Sequence.Dynamic
{

	public class DynamicProxySettings
	{

		private bool supportsImpersonation;
		private bool supportsAuthentication;
		private bool supportsAsyncMethod;
		private bool supportsOneWayMethod;
		private bool shouldReleaseInstance;
		private bool supportsFormatting;
		private bool formattingEnabled;
		private bool reflectionOnly;
		private bool suppressTrace;

		public DynamicProxySettings() { }

		public bool SupportsImpersonation
		{
			get { return supportsImpersonation; }
			set { supportsImpersonation = value; }
		}

		public bool SupportsAuthentication
		{
			get { return supportsAuthentication; }
			set { supportsAuthentication = value; }
		}

		public bool SupportsAsyncMethod
		{
			get { return supportsAsyncMethod; }
			set { supportsAsyncMethod = value; }
		}

		public bool SupportsOneWayMethod
		{
			get { return supportsOneWayMethod; }
			set { supportsOneWayMethod = value; }
		}

		public bool ShouldReleaseInstance
		{
			get { return shouldReleaseInstance; }
			set { shouldReleaseInstance = value; }
		}

		public bool SupportsFormatting
		{
			get { return supportsFormatting; }
			set { supportsFormatting = value; }
		}

		/// <summary>
		/// The data-contract formatter is attached only when this flag and SupportsFormatting are
		/// both true. DynamicMethodProxy resets this flag from its invocation options before each
		/// invocation.
		/// </summary>
		public bool FormattingEnabled
		{
			get { return formattingEnabled; }
			set { formattingEnabled = value; }
		}

		/// <summary>
		/// Only code in this assembly can set it.
		/// </summary>
		public bool ReflectionOnly
		{
			get { return reflectionOnly; }
			internal set { reflectionOnly = value; }
		}

		internal bool SuppressTrace
		{
			get { return suppressTrace; }
			set { suppressTrace = value; }
		}
	}
}
