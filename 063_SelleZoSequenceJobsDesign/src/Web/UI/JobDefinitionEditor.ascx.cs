using System;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Jobs.Design.Services;

namespace SelleZo.Sequence.Jobs.Design.Web.UI
{
	/// <summary>
	/// The editing surface of a job definition: its name, its job host, its command type and the
	/// command's own designer view; the views inside it take their designer host from it.
	/// </summary>
	public class JobDefinitionEditor : JobDefinitionDesignerView, IJobDefinitionEditor
	{
		protected TextBox JobNameTextBox;
		protected DropDownList JobHostDropDownList;
		protected DropDownList CommandTypeDropDownList;
		protected PlaceHolder CommandViewPlaceHolder;

		private IComponentDesignerHost host;
		private Type[] allowedCommandTypes = new Type[0];
		private bool loaded;

		/// <summary>
		/// Gets the id of the selected job host; empty when the job's host is not chosen from the list.
		/// </summary>
		public Guid JobHostId
		{
			get
			{
				Guid id;
				return Guid.TryParse(JobHostDropDownList.SelectedValue, out id) ? id : Guid.Empty;
			}
		}

		/// <summary>
		/// Gets the job name as entered.
		/// </summary>
		public string JobName
		{
			get { return JobNameTextBox.Text.Trim(); }
		}

		IComponentDesignerHost IJobDefinitionEditor.Host
		{
			get { return host; }
			set { host = value; }
		}

		protected internal override IComponentDesignerHost Host
		{
			get { return host; }
		}

		/// <summary>
		/// Gets or sets the command types offered; the list is filled once and kept in view state.
		/// </summary>
		public Type[] AllowedCommandTypes
		{
			get { return allowedCommandTypes; }
			set
			{
				allowedCommandTypes = value ?? new Type[0];
				if (CommandTypeDropDownList.Items.Count == 0)
				{
					foreach (Type type in allowedCommandTypes)
					{
						CommandTypeDropDownList.Items.Add(new ListItem(TypeDescriptor.GetClassName(type), GetCommandTypeId(type)));
					}
					CommandTypeDropDownList.SelectedIndex = allowedCommandTypes.Length > 0 ? 0 : -1;
				}
				PlaceCommandView();
			}
		}

		public bool CanChangeJobHost
		{
			get { return ViewState.Get("CanChangeJobHost", false); }
			set { ViewState.Set("CanChangeJobHost", value); }
		}

		public bool CanChangeCommand
		{
			get { return ViewState.Get("CanChangeCommand", false); }
			set { ViewState.Set("CanChangeCommand", value); }
		}

		/// <summary>
		/// Loads the definition into the inputs on the first load and places the command's view.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			JobDefinition definition = Definition;

			if (!IsPostBack)
			{
				JobNameTextBox.Text = definition.Name;
				if (!string.IsNullOrEmpty(definition.HostName))
				{
					JobHostDropDownList.Items.Add(new ListItem(definition.HostName, definition.HostName));
				}
			}

			if (CanChangeJobHost && JobHostDropDownList.Items.Count < 2)
			{
				foreach (JobHostConfiguration jobHost in GetService<IJobHostAdministrationService>().GetJobHosts())
				{
					if (JobHostDropDownList.Items.FindByText(jobHost.ServiceName) == null)
					{
						JobHostDropDownList.Items.Add(new ListItem(jobHost.ServiceName, jobHost.Id));
					}
				}
			}

			loaded = true;
			PlaceCommandView();
		}

		/// <summary>
		/// Once the editor is loaded and its command types are given, gives the definition a command of
		/// the selected type (on the first load, selects the definition's own) and places that command's
		/// designer view.
		/// </summary>
		private void PlaceCommandView()
		{
			if (!loaded || CommandViewPlaceHolder.Controls.Count > 0 || allowedCommandTypes.Length == 0)
				return;

			JobDefinition definition = Definition;
			if (!IsPostBack && definition.Command != null)
			{
				ListItem item = CommandTypeDropDownList.Items.FindByValue(GetCommandTypeId(definition.Command.GetType()));
				if (item != null)
				{
					CommandTypeDropDownList.ClearSelection();
					item.Selected = true;
				}
			}

			Type commandType = allowedCommandTypes.FirstOrDefault(t => GetCommandTypeId(t) == CommandTypeDropDownList.SelectedValue);
			if (commandType != null && (definition.Command == null || definition.Command.GetType() != commandType))
			{
				definition.Command = (Command)Activator.CreateInstance(commandType);
			}

			if (definition.Command != null)
			{
				var commandHost = new ComponentDesignerHost(Context, Host);
				commandHost.AddService(typeof(IComponentResolutionService), new CommandResolutionService(definition.Command));
				var view = commandHost.Designer.GetView(WebDesignerWindowType.View) as Control;
				if (view != null)
				{
					view.ID = "CommandView";
					CommandViewPlaceHolder.Controls.Add(view);
				}
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			JobHostDropDownList.Enabled = CanChangeJobHost;
			CommandTypeDropDownList.Enabled = CanChangeCommand;
			base.OnPreRender(e);
		}

		/// <summary>
		/// Writes the name and the host chosen to the definition, then has each view inside the editor
		/// (the command's designer view) write its own part.
		/// </summary>
		protected internal override void SaveTo(JobDefinition component)
		{
			component.Name = JobName;
			if (CanChangeJobHost && JobHostDropDownList.SelectedItem != null)
			{
				component.HostName = JobHostDropDownList.SelectedItem.Text;
			}
			SaveViews(this, component);
		}

		private static void SaveViews(Control control, JobDefinition component)
		{
			foreach (Control child in control.Controls)
			{
				var view = child as IComponentDesignerView;
				if (view != null)
					view.SaveTo(component);
				else
					SaveViews(child, component);
			}
		}

		private static string GetCommandTypeId(Type commandType)
		{
			var metadata = (CommandMetadataAttribute)commandType.GetCustomAttributes(typeof(CommandMetadataAttribute), false).FirstOrDefault();
			return metadata != null ? metadata.Guid : commandType.FullName;
		}

		/// <summary>
		/// Resolves the definition's command, so that the command's own designer is chosen for it.
		/// </summary>
		private sealed class CommandResolutionService : IComponentResolutionService
		{
			private readonly Command command;

			public CommandResolutionService(Command command)
			{
				this.command = command;
			}

			public string BaseQuery
			{
				get { return string.Empty; }
			}

			public object GetComponent(IComponentDesignerHost host, object parent)
			{
				return command;
			}
		}
	}
}
