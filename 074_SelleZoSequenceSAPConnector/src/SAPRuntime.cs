namespace SelleZo.Sequence.SAPConnector {
	using System.Collections.Specialized;
	using System.ComponentModel;

	using SelleZo.Licensing;

	using SelleZo.Sequence.Hosting;
	using SelleZo.Sequence.Runtime;
	using SelleZo.Sequence.Dynamic;
	using SelleZo.Sequence.SAPConnector.Models;

	using ERPConnect.Queries;
	using ERPConnect.Idocs;


	/// <summary>
	/// A workflow engine service that hosts the SAP connector.
	/// </summary>
	[LicenseProvider(typeof(SelleZo.Licensing.LicenseProvider))]
	public sealed class SAPRuntime : WorkflowEngineService {
		/// <summary>
		/// Creates a new SAPRuntime instance.
		/// </summary>
		public SAPRuntime()
			: base() {

			// Licensing is checked only when the engine has a license context. Otherwise
			// construction proceeds unchecked.
			if (WorkflowRuntimeEnvironment.LicenseContext != null) {
				LicenseManager.Validate(typeof(SAPRuntime), this);
			}
		}

		/// <summary>
		/// Applies the connector serial number from the configuration.
		/// </summary>
		/// <param name="config">The service configuration.</param>
		protected override void Initialize(NameValueCollection config) {
			base.Initialize(config);
			// The "sn" key is optional. When it is missing or empty, the connector library keeps
			// whatever license it already has.
			var serialNumber = config["sn"];
			if (!string.IsNullOrEmpty(serialNumber)) {
				ERPConnect.LIC.SetLic(serialNumber);
			}
		}

		/// <summary>
		/// Called upon start up.
		/// </summary>
		protected override void OnStarted() {
			// Data source definitions are registered before the proxy provider, so generated
			// proxies can rely on them from the first call.
			this.RegisterTableDefinitions();
			this.RegisterProviders();
			base.OnStarted();
		}


		/// <summary>
		/// Called upon shut down.
		/// </summary>
		protected override void OnStopped() {
			this.UnregisterProviders();
			base.OnStopped();
		}


		private void RegisterTableDefinitions() {
			var definitionService = Engine.GetServiceWithCheck<IWorkflowDefinitionService>();

			definitionService.DataManager.RegisterDataSourceDefinition(typeof(SAPRuntime).Assembly);
		}


		private void RegisterProviders() {
			IDynamicProxyRuntime runtime = Engine.GetServiceWithCheck<IDynamicProxyRuntime>();

			// This name must match the one passed to UnregisterProvider on stop.
			runtime.RegisterProvider("SAPConsumerFactoryProvider", typeof(SAPConsumerProxyFactoryProvider));
		}


		private void UnregisterProviders() {
			IDynamicProxyRuntime runtime = Engine.GetServiceWithCheck<IDynamicProxyRuntime>();

			runtime.UnregisterProvider("SAPConsumerFactoryProvider");
		}
	}
}
