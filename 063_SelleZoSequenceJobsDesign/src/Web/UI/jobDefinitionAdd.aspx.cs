/*
 * User control that lists the editable registered commands of the design-time job host and shows
 * the selected command's name and description. The list is filled only on the first request. Each
 * entry's value is the command's metadata Guid, and its label is the display name or else the type
 * name; SelectedCommandId exposes that Guid.
 */
using System;
using System.Linq;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Jobs.Design.Services;
using SelleZo.Sequence.Web;

namespace SelleZo.Sequence.Jobs.Design.Web.UI
{
	public class CreateJobDefinition : SequenceUserControl
	{
		protected ListBox CommandsList;
		protected Label CommandName;
		protected Label CommandDescription;

		public string SelectedCommandId
		{
			get { return CommandsList.SelectedValue; }
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			if (!IsPostBack)
			{
				IDesigntimeJobHostManagementService service = GetService<IDesigntimeJobHostManagementService>();

				// Types without CommandMetadataAttribute, or marked as not editable, are left out,
				// which ensures the Select below finds the attribute for its Guid.
				CommandsList.DataSource = service.Host.RegisteredCommands.Where(c => 
				{
					CommandMetadataAttribute commandMetadataAttribute = (CommandMetadataAttribute) c.GetCustomAttributes(typeof(CommandMetadataAttribute), false).FirstOrDefault();

					if (commandMetadataAttribute != null)
					{
						return commandMetadataAttribute.Editable;
					}

					return false;
				})
				.Select(c =>
				{
					var displayNameAttribute = c.GetCustomAttributes(typeof(System.ComponentModel.DisplayNameAttribute), false).FirstOrDefault();

					var commandMetadataAttribute = (CommandMetadataAttribute) c.GetCustomAttributes(typeof(CommandMetadataAttribute), false).FirstOrDefault();

					return new
					{
						Text = ((System.ComponentModel.DisplayNameAttribute)displayNameAttribute)?.DisplayName ?? c.Name,
						Value = commandMetadataAttribute.Guid
					};
				});

				CommandsList.DataBind();
				// The first command is preselected so the detail labels are filled on first
				// display.
				CommandsList.SelectedIndex = 0;

				SetCommandDetails();
			}
		}

		private void SetCommandDetails()
		{
			if (CommandsList.SelectedIndex > -1)
			{
				var id = CommandsList.SelectedValue;

				// The type is found again from the selected Guid, using the same editable filter
				// as the list.
				var commandType = GetService<IDesigntimeJobHostManagementService>().Host.RegisteredCommands.FirstOrDefault(c => 
				{
					CommandMetadataAttribute commandMetadataAttribute = (CommandMetadataAttribute)c.GetCustomAttributes(typeof(CommandMetadataAttribute), false).FirstOrDefault();

					if (commandMetadataAttribute != null && commandMetadataAttribute.Editable && commandMetadataAttribute.Guid == id)
					{
						return true;
					}

					return false;
				
				});

				var description = (System.ComponentModel.DescriptionAttribute)commandType.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false).FirstOrDefault();

				CommandName.Text = CommandsList.SelectedItem.Text;
				// A command without a DescriptionAttribute gets an empty description label.
				CommandDescription.Text = description != null ? description.Description : null;
			}
		}

		protected void OnCommandListSelectedIndexChanged(object sender, EventArgs e)
		{
			SetCommandDetails();
		}
	}
}
