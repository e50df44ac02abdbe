/*
 * Page for adding a new job definition that keeps the definition under construction alive across
 * postbacks and feeds it to the compositional editor. One nested service object answers both root
 * and child component lookups. The root is the definition restored from view state, or a new one
 * seeded from the hostName request value, and every child lookup returns its parent. The editor's
 * command choices are narrowed to one command type when a commandTypeId is in the request. View
 * state carries the base state plus the serialized definition graph, which LoadViewState turns
 * back into Definition before the editor asks for the root.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Web.UI;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Jobs.Design.Data;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Jobs.Design.Web.UI
{
	/// <summary>
	/// Represents a wizard to create a new <see cref="JobDefinition"/>.
	/// </summary>
	public class AddJobDefinitionWizard : JobDefinitionBaseWizard
	{
		protected System.Web.UI.WebControls.PlaceHolder WizardContent;
		protected ValidationSummary ValidationSummary;

		static AddJobDefinitionWizard()
		{
			// Before creating child controls, ensures we are in the usable state.
			JobDefinitionResolutionService.EnsureInitialized();
		}

		/// <summary>
		/// Gets the placeholder that holds the wizard view.
		/// </summary>
		protected override Control ViewPlaceHolder
		{
			get { return WizardContent; }
		}

		/// <summary>
		/// Gets the <see cref="IRootComponentResolutionService"/> instance to host the job definition.
		/// </summary>
		private RootComponentResolutionService ResolutionService
		{
			get
			{
				// Created on first use and then kept, so the root and child resolution requests
				// share one instance bound to this page.
				if (resolutionService == null)
				{
					resolutionService = new RootComponentResolutionService(this);
				}

				return resolutionService;
			}
		}
		private RootComponentResolutionService resolutionService;

		/// <summary>
		/// Gets or sets the <see cref="Jobs.JobDefinition"/> for use by the <see cref="IRootComponentResolutionService"/>.
		/// </summary>
		private JobDefinition Definition
		{
			get { return definition; }
			set { definition = value; }
		}
		private JobDefinition definition;

		/// <summary>
		/// Gets the <see cref="IJobDefinitionDesigner"/> instance for this page.
		/// </summary>
		private IJobDefinitionDesigner JobDefinitionDesigner
		{
			get { return (IJobDefinitionDesigner)Host.Designer; }
		}

		/// <summary>
		/// Called by the ASP.NET page framework to notify server controls that use composition-based implementation to create any child controls they contain in preparation for posting back or rendering.
		/// </summary>
		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			JobDefinitionWizardView view = (JobDefinitionWizardView)View;

			// Command switching stays enabled; which command types are offered depends on the
			// commandTypeId request value.
			view.JobDefinitionEditor.CanChangeCommand = true;

			string commandTypeId = Request["commandTypeId"];

			if (string.IsNullOrEmpty(commandTypeId))
			{
				view.JobDefinitionEditor.AllowedCommandTypes = JobDefinitionDesigner.Commands;
			}
			else
			{
				// Keeps only designer command types whose CommandMetadataAttribute Guid equals
				// commandTypeId exactly. Types without the attribute are dropped, so an unknown id
				// leaves an empty list.
				var commandTypes = JobDefinitionDesigner.Commands
					.Where(c =>
					{
						CommandMetadataAttribute commandMetadataAttribute = (CommandMetadataAttribute)c.GetCustomAttributes(typeof(CommandMetadataAttribute), false).FirstOrDefault();
						if (commandMetadataAttribute != null && commandMetadataAttribute.Guid == commandTypeId)
						{
							return true;
						}
						return false;
					});

				view.JobDefinitionEditor.AllowedCommandTypes = commandTypes.ToArray();
			}
		}

		/// <summary>
		/// Loads the page state from a previously saved page view state object.
		/// </summary>
		/// <param name="savedState">An System.Object that represents the page view state to restore. </param>
		protected override void LoadViewState(object savedState)
		{
			object[] state = savedState as object[];

			// Only the two-element array written by SaveViewState is accepted. Any other shape
			// skips loading, and Definition stays null, so GetRootComponent builds a new one.
			if (state != null && state.Length == 2)
			{
				base.LoadViewState(state[0]);

				if (state[1] != null)
				{
					// Deserialization uses the designer's command types, the same ones the
					// serializer in SaveViewState is built with.
					Definition = new JobDefinitionSerializer(JobDefinitionDesigner.Commands).DeserializeJobDefinitionGraph((JobDefinitionMetadata)state[1]);
				}
			}
		}

		/// <summary>
		/// Saves any user control view-state changes that have occurred since the last page postback.
		/// </summary>
		/// <returns>
		/// Returns the user control's current view state. If there is no view state associated with the control, it returns null.
		/// </returns>
		protected override object SaveViewState()
		{
			// Component is the definition currently in the editor; when it is null the second slot
			// stays null, and the next load leaves Definition unset.
			JobDefinition jobDefinition = Component;

			object[] state = new object[] { null, null };
			state[0] = base.SaveViewState();

			if (jobDefinition != null)
			{
				state[1] = new JobDefinitionSerializer(JobDefinitionDesigner.Commands).SerializeJobDefinitionGraph(jobDefinition);
			}

			return state;
		}

		/// <summary>
		/// Called by the compositional editor when the host has been initialized with the services it requires.
		/// </summary>
		public override void OnHostCreated()
		{
			base.OnHostCreated();
			// Registers the page's ValidationSummary so editor parts can get it from the host as a
			// service.
			Host.AddService(typeof(ValidationSummary), ValidationSummary);
		}

		/// <summary>
		/// Creates the root resolution service used by the compositional editor.
		/// </summary>
		/// <returns></returns>
		protected override IRootComponentResolutionService CreateRootComponentResolutionService()
		{
			return ResolutionService;
		}

		/// <summary>
		/// Creates the child resolution service used by the compositional editor.
		/// </summary>
		/// <returns></returns>
		protected override IComponentResolutionService CreateComponentResolutionService()
		{
			return ResolutionService;
		}

		/// <summary>
		/// Represents the root component resolution service for <see cref="AddJobDefinitionWizard"/>.
		/// </summary>
		private class RootComponentResolutionService : IRootComponentResolutionService, IComponentResolutionService
		{
			/// <summary>
			/// Represents the root resolution service.
			/// </summary>
			/// <param name="page"></param>
			public RootComponentResolutionService(AddJobDefinitionWizard page)
			{
				this.page = page;
			}

			/// <summary>
			/// Gets the base query string for the page.
			/// </summary>
			public string BaseQuery
			{
				get { return string.Empty; }
			}

			/// <summary>
			/// Gets the root component.
			/// </summary>
			/// <param name="host"></param>
			/// <returns></returns>
			public object GetRootComponent(IComponentDesignerHost host)
			{
				JobDefinition jobDefinition = page.Definition;

				// With no restored definition, each call builds a new one in the Default host
				// group, taking HostName from the request only when it is non-empty.
				if (jobDefinition == null)
				{
					jobDefinition = new JobDefinition();

					string hostName = page.Request["hostName"];

					if (!string.IsNullOrEmpty(hostName))
					{
						jobDefinition.HostName = hostName;
					}

					jobDefinition.HostGroupName = "Default";
				}

				return jobDefinition;
			}

			/// <summary>
			/// Gets the component.
			/// </summary>
			/// <param name="host"></param>
			/// <param name="parent"></param>
			/// <returns></returns>
			public object GetComponent(IComponentDesignerHost host, object parent)
			{
				// Each child component resolves to its parent object itself, so child editors
				// receive the job definition they are given.
				return parent;
			}

			private AddJobDefinitionWizard page;
		}
	}
}
