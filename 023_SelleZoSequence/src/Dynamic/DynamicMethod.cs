/*
 * Holds the per-method state that a DynamicProxy keeps for one reflected method. This covers the
 * formatters and inspectors set by proxy behaviors, a lazily chosen invoker and a lazily built
 * parameter helper. The proxy calls Invoker and walks Inspectors around each call.
 */
namespace SelleZo.Sequence.Dynamic
{
	using System.Collections.Generic;
	using System.Reflection;
	using SelleZo.Sequence.Utility;

	public class DynamicMethod
	{

		private DynamicProxy proxy;
		private bool isOneWay;
		private bool isAsync;
		private bool isVoid;
		private MethodInfo methodInfo;
		private IDynamicMethodRequestFormatter requestFormatter;
		private IDynamicMethodResponseFormatter responseFormatter;
		private IDynamicMethodInvoker invoker;
		private IDynamicMethodInvoker defaultInvoker;
		private List<IDynamicMethodInspector> inspectors;
		private DynamicMethodParametersHelper parameters;

		public DynamicMethod(DynamicProxy proxy, MethodInfo methodInfo)
		{
			Guard.ArgumentNotNull("proxy", proxy);
			Guard.ArgumentNotNull("methodInfo", methodInfo);

			this.proxy = proxy;
			this.methodInfo = methodInfo;
			this.isVoid = methodInfo.ReturnType == typeof(void);
		}

		public DynamicProxy Proxy
		{
			get { return proxy; }
		}

		public string Name
		{
			get { return methodInfo.Name; }
		}

		public string Signature
		{
			get { return methodInfo.ToString(); }
		}

		public bool IsOneWay
		{
			get { return isOneWay; }
			set { isOneWay = value; }
		}

		public bool IsAsync
		{
			get { return isAsync; }
			set { isAsync = value; }
		}

		public bool IsVoid
		{
			get { return isVoid; }
		}

		public MethodInfo MethodInfo
		{
			get { return methodInfo; }
		}

		public IDynamicMethodRequestFormatter RequestFormatter
		{
			get { return requestFormatter; }
			set { requestFormatter = value; }
		}

		public IDynamicMethodResponseFormatter ResponseFormatter
		{
			get { return responseFormatter; }
			set { responseFormatter = value; }
		}

		public IDynamicMethodInvoker Invoker
		{
			get
			{
				// An invoker set explicitly takes priority; otherwise the default invoker is built
				// on first access and cached.
				if (invoker == null)
					return DefaultInvoker;
				return invoker;
			}

			set { invoker = value; }
		}

		internal IDynamicMethodInvoker DefaultInvoker
		{
			get
			{
				EnsureDefaultInvoker();
				return defaultInvoker;
			}
		}

		public ICollection<IDynamicMethodInspector> Inspectors
		{
			get
			{
				if (inspectors == null)
					inspectors = new List<IDynamicMethodInspector>();
				return inspectors;
			}
		}

		internal DynamicMethodParametersHelper Parameters
		{
			get
			{
				EnsureParameters();
				return parameters;
			}
		}

		private void EnsureDefaultInvoker()
		{
			if (defaultInvoker == null)
			{
				// One-way wins over async, and async over sync. Because the choice is cached,
				// changing IsOneWay or IsAsync after the first Invoker or DefaultInvoker access
				// does not change the default invoker.
				if (IsOneWay)
					defaultInvoker = new OneWayDynamicMethodInvoker(this);
				else if (IsAsync)
					defaultInvoker = new AsyncDynamicMethodInvoker(this);
				else
					defaultInvoker = new SyncDynamicMethodInvoker(this);
			}
		}

		private void EnsureParameters()
		{
			// Built on first use, for example when the format behavior asks for the in and out
			// parameter counts.
			if (parameters == null)
				parameters = new DynamicMethodParametersHelper(methodInfo);
		}
	}
}
