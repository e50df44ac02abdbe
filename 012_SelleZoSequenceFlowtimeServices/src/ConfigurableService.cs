using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using SelleZo.Sequence.Flowtime.Services.Commands;
using SelleZo.Sequence.Flowtime.Services.Configuration;
using SelleZo.Sequence.Flowtime.Services.Localization;
using SelleZo.Sequence.Flowtime.Services.Utility;
using SelleZo.Sequence.Flowtime.Services.Views;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.UI.Commands;
using SelleZo.Sequence.Views.Query;

namespace SelleZo.Sequence.Flowtime.Services
{
	/// <summary>
	/// Base of the Flowtime web services: the instance provider hands each one the configuration
	/// section of its service, which names the column metadata of its list (ServiceMetadata, a
	/// virtual path) and the folder of its command documents (CommandsMetadataPath, under the
	/// shared resources).
	/// </summary>
	public abstract class ConfigurableService
	{
		private static readonly Dictionary<string, FlowtimeCommandManager> commandManagers = new Dictionary<string, FlowtimeCommandManager>(StringComparer.OrdinalIgnoreCase);

		private ServiceConfigurationSection configuration;

		/// <summary>
		/// Raised before the columns are loaded; a handler gives the arguments the column metadata
		/// is read with (the workflow space whose variables become columns...).
		/// </summary>
		public event EventHandler<RetrieveColumnsArgumentsEventArgs> LoadColumns;

		public ServiceConfigurationSection Configuration
		{
			get { return configuration; }
		}

		protected internal void Initialize(ServiceConfigurationSection configuration)
		{
			this.configuration = configuration;
		}

		protected IWorkflowEngine Engine
		{
			get { return WorkflowRuntime.Engine; }
		}

		protected internal virtual ResourceManager ResourceManager
		{
			get { return RsManager.Current; }
		}

		/// <summary>
		/// The columns of the service's list, from its metadata file; null when the configuration
		/// names none.
		/// </summary>
		protected internal ViewColumnsCollection Columns
		{
			get
			{
				var e = new RetrieveColumnsArgumentsEventArgs();
				OnMetaDataLoadColumns(e);

				if (configuration == null || String.IsNullOrEmpty(configuration.ServiceMetadata))
				{
					return null;
				}

				return ViewColumnsCollection.Load(configuration.ServiceMetadata, e.ColumnsArguments ?? new object[0]);
			}
		}

		protected virtual void OnMetaDataLoadColumns(RetrieveColumnsArgumentsEventArgs e)
		{
			var handler = LoadColumns;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// The tool bars and context menus of the command documents in the service's commands
		/// folder; null when the folder does not exist.
		/// </summary>
		protected internal FlowtimeCommandManager CommandManager
		{
			get
			{
				if (configuration == null || String.IsNullOrEmpty(configuration.CommandsMetadataPath) || PathUtil.SharedResourcesPhysicalPath == null)
				{
					return null;
				}

				var folder = Path.Combine(PathUtil.SharedResourcesPhysicalPath, configuration.CommandsMetadataPath.Replace('\\', Path.DirectorySeparatorChar));

				lock (commandManagers)
				{
					FlowtimeCommandManager manager;
					if (!commandManagers.TryGetValue(folder, out manager))
					{
						if (!Directory.Exists(folder))
						{
							return null;
						}

						var provider = new FlowtimeCommandManagerProvider(ResourceManager);
						foreach (var documentPath in Directory.GetFiles(folder, "*.Config"))
						{
							provider.RegisterCommandDocument(new FileBasedCommandDocument(documentPath));
						}

						manager = (FlowtimeCommandManager)provider.GetCommandManager(null);
						commandManagers.Add(folder, manager);
					}
					return manager;
				}
			}
		}

		public virtual ToolBar GetToolBar(string id)
		{
			var manager = CommandManager;
			return manager == null ? null : manager.GetToolBar(id);
		}
	}

	/// <summary>
	/// A service whose list takes filters: the columns its metadata marks Filter filter by the
	/// request's values for them with the column's operator, and the columns marked Sort give the
	/// order when the request names none.
	/// </summary>
	public abstract class FilterableService : ConfigurableService
	{
		protected void AddDefualtFilterToRequest(FilteredListViewRequest request)
		{
			var columns = Columns;
			if (request == null || columns == null)
			{
				return;
			}

			var boundColumns = columns.OfType<DataBoundViewColumn>().ToList();

			if (request.FilterFields != null)
			{
				var filter = new FilterExpression(LogicalOperator.And);
				foreach (var column in boundColumns.Where(c => c.Filter))
				{
					object value;
					if (request.FilterFields.TryGetValue(column.Name, out value) && value != null && value.ToString().Length > 0)
					{
						filter.AddCondition(column.DataField, column.ConditionOperator, value);
					}
				}

				if (filter.Conditions.Count > 0)
				{
					if (request.FilterExpression == null)
					{
						request.FilterExpression = filter;
					}
					else
					{
						request.FilterExpression.AddFilter(filter);
					}
				}
			}

			if (String.IsNullOrEmpty(request.SortField))
			{
				var sortColumn = boundColumns.Where(c => c.Sort).OrderBy(c => c.SortOrder).FirstOrDefault();
				if (sortColumn != null)
				{
					request.SortField = sortColumn.DataField;
					request.SortDirection = sortColumn.SortDirection == System.Web.UI.WebControls.SortDirection.Descending
						? SelleZo.Sequence.Views.SortDirection.Descending : SelleZo.Sequence.Views.SortDirection.Ascending;
				}
			}
		}
	}
}
