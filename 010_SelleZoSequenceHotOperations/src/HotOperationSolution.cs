/*
 * Solution type for hot operations. It holds plans, per-case effort, a container name, a root
 * resource group and an internal data model, all stored through the base Get/Set property bag. On
 * creation it builds the data model through HotOperationSolutionHelper, adds one default plan and
 * defaults the container. When it is attached to or detached from a workflow definition context,
 * it registers or unregisters itself with the hot-operation runtime if the provider offers one.
 * Persistence managers and activity data deletion are delegated to the same helper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.HotOperations.ComponentModel;
using RsCategoryAttribute = SelleZo.Sequence.HotOperations.ComponentModel.RsCategoryAttribute;
using RsDescriptionAttribute = SelleZo.Sequence.HotOperations.ComponentModel.RsDescriptionAttribute;
using RsDisplayNameAttribute = SelleZo.Sequence.HotOperations.ComponentModel.RsDisplayNameAttribute;
using SelleZo.Sequence.HotOperations.ComponentModel.Validation;

namespace SelleZo.Sequence.HotOperations
{
	[Serializable]
	[SolutionMetadata("2824333D-65EF-4E41-A458-493BE044769C")]
	[RsDisplayName("CmHotOperationSolutionDisplayName")]
	[RsDescription("CmHotOperationSolutionDescription")]
	[Designer("SelleZo.Sequence.HotOperations.Design.Web.HotOperationSolutionDesigner, SelleZo.Sequence.HotOperations.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebDesigner))]
	[ValidationProvider(typeof(HotOperationSolutionValidationProvider))]
	[ComponentController("SelleZo.Sequence.HotOperations.Client.Controllers.HotOperationSolutionControllerFactoryBuilder, SelleZo.Sequence.HotOperations.Client, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "SelleZo.Sequence.Client.Controllers.IControllerFactoryBuilder")]
	public sealed class HotOperationSolution : Solution, IPersistenceManagerProvider
	{
		public HotOperationSolution()
			: base()
		{
		}

		public PlanCollection Plans
		{
			get { return this.GetOrCreate<PlanCollection>("Plans"); }
		}

		/// <summary>
		/// Represents the effort of the whole solution per case
		/// </summary>
		public short? Effort
		{
			get { return Get<short?>("Effort"); }
			set { Set<short?>("Effort", value); }
		}

		public string Container
		{
			get { return Get<string>("Container"); }
			set { Set<string>("Container", value); }
		}

		public ResourceGroup RootResourceGroup
		{
			get { return Get<ResourceGroup>("RootResourceGroup"); }
			set { Set<ResourceGroup>("RootResourceGroup", value); }
		}
		
		internal DataModel DataModel
		{
			get { return Get<DataModel>("DataModel"); }
			set { Set<DataModel>("DataModel", value); }
		}

		/// <summary>
		/// Builds a new helper for each call and passes it the activity instance.
		/// </summary>
		internal void DeleteData(ActivityInstance activityInstance)
		{
			HotOperationSolutionHelper helper = new HotOperationSolutionHelper(this);
			helper.DeleteActivityData(activityInstance);
		}

		/// <summary>
		/// The data model is built before the default plan is added, and it is assigned only when
		/// the helper returns one. The container keeps any non-blank value and otherwise falls back
		/// to HotOperations.
		/// </summary>
		protected override void OnCreated()
		{
			base.OnCreated();

			DataModel dataModel = CreateDataModel();

			InitializePlans();
			
			if (dataModel != null)
			{
				this.DataModel = dataModel;
			}

			if (string.IsNullOrWhiteSpace(this.Container))
			{
				this.Container = "HotOperations";
			}
		}

		protected override void OnAttached()
		{
			base.OnAttached();

			// Registration happens only in a definition context and only when the provider
			// supplies the runtime; in any other case attaching has no runtime effect.
			if (base.Context is WorkflowDefinitionContext)
			{
				var runtime = base.Context.Provider.GetService<IHotOperationRuntimeInternal>();
				if (runtime != null)
				{
					runtime.RegisterSolution(this);
				}
			}
		}

		/// <summary>
		/// Mirrors OnAttached, and runs before base.OnDetaching while base.Context is still read
		/// for the check.
		/// </summary>
		protected override void OnDetaching()
		{
			if (base.Context is WorkflowDefinitionContext)
			{
				var runtime = base.Context.Provider.GetService<IHotOperationRuntimeInternal>();
				if (runtime != null)
				{
					runtime.UnregisterSolution(this);
				}
			}
			base.OnDetaching();
		}

		private void InitializePlans()
		{
			// GetDefaultPlan uses Single on IsDefault, so a second default plan, or none, would
			// make it throw.
			var defaultPlan = new Plan { IsDefault = true };
			this.Plans.Add(defaultPlan);
		}

		private DataModel CreateDataModel()
		{
			HotOperationSolutionHelper helper = new HotOperationSolutionHelper(this);
			return helper.CreateDataModel();
		}

		#region IPersistenceManagerProvider Members

		IEnumerable<IPersistenceManager> IPersistenceManagerProvider.GetPersistanceManagers()
		{
			HotOperationSolutionHelper helper = new HotOperationSolutionHelper(this);
			return helper.GetPersistenceManagers();
		}

		#endregion
	}
}
