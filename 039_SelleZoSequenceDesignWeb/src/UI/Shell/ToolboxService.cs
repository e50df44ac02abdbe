using System;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.Design.Web.UI.Shell
{
	/// <summary>
	/// The items of one toolbox, taken from an <see cref="IToolboxItemProvider"/>, by category and by
	/// tool id; toolboxes are registered under an id (for the process, as the toolbox controls and the
	/// toolbox image handler look them up). Used by the toolbox container, the frame window's image
	/// handler, 028's activity toolbox and designer settings.
	/// </summary>
	public sealed class ToolboxService
	{
		private static readonly Dictionary<string, ToolboxService> registeredServices = new Dictionary<string, ToolboxService>(StringComparer.OrdinalIgnoreCase);

		private readonly IToolboxItemProvider provider;
		private string toolboxId;

		private ToolboxService(IToolboxItemProvider provider)
		{
			if (provider == null)
				throw new ArgumentNullException("provider");
			this.provider = provider;
		}

		/// <summary>
		/// The id the service is registered under; null until it is registered.
		/// </summary>
		public string ToolboxId
		{
			get { return this.toolboxId; }
		}

		/// <summary>
		/// The provider's categories, in its order.
		/// </summary>
		public IEnumerable<string> CategoryNames
		{
			get { return this.provider.Categories; }
		}

		public static ToolboxService Create(IToolboxItemProvider provider)
		{
			return new ToolboxService(provider);
		}

		public static void RegisterToolboxService(string toolboxId, ToolboxService service)
		{
			if (string.IsNullOrEmpty(toolboxId))
				throw new ArgumentNullException("toolboxId");
			if (service == null)
				throw new ArgumentNullException("service");

			lock (registeredServices)
			{
				service.toolboxId = toolboxId;
				registeredServices[toolboxId] = service;
			}
		}

		/// <summary>
		/// The toolbox registered under <paramref name="toolboxId"/>, or null.
		/// </summary>
		public static ToolboxService GetRegisteredToolboxService(string toolboxId)
		{
			ToolboxService service;
			lock (registeredServices)
			{
				registeredServices.TryGetValue(toolboxId ?? string.Empty, out service);
			}
			return service;
		}

		public IEnumerable<IToolboxItem> GetToolboxItems()
		{
			return this.provider.Items;
		}

		public IEnumerable<IToolboxItem> GetToolboxItems(string category)
		{
			return this.provider.Items.Where(item => string.Equals(item.Category, category, StringComparison.Ordinal));
		}

		/// <summary>
		/// The item with the tool id, or null.
		/// </summary>
		public IToolboxItem GetToolboxItem(string toolId)
		{
			return this.provider.Items.FirstOrDefault(item => string.Equals(item.ToolId, toolId, StringComparison.Ordinal));
		}
	}
}
