using System;
using SelleZo.Sequence.UI.Commands;

namespace SelleZo.Sequence.Client.UI.Commands
{
	/// <summary>
	/// The command services of the explorer: its own, then those of the provider it was made with.
	/// </summary>
	public class ClientCommandManagerCommonServices : CommandManagerCommonServices
	{
		private readonly IServiceProvider parentProvider;

		public ClientCommandManagerCommonServices(IServiceProvider parentProvider)
		{
			this.parentProvider = parentProvider;
		}

		public override object GetService(Type serviceType)
		{
			return base.GetService(serviceType) ?? (parentProvider == null ? null : parentProvider.GetService(serviceType));
		}
	}

	/// <summary>
	/// The state explorer commands are built in: the explorer and the services of the controller
	/// the command belongs to.
	/// </summary>
	public class ClientCommandContextState
	{
		public ClientCommandContextState(IWorkflowExplorer explorer, IServiceProvider container)
		{
			Explorer = explorer;
			Container = container;
		}

		public IWorkflowExplorer Explorer { get; }

		public IServiceProvider Container { get; }
	}

	/// <summary>
	/// Which controller a command takes its views from: the active one, or the root one.
	/// </summary>
	public enum ControllerSource
	{
		Deault = 0,
		Root
	}
}
