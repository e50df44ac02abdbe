/*
 * A two-list picker for workflow spaces, where the destination list is the only store of the
 * selection. Each render rebinds the source list with every space that is not yet selected and
 * whose name contains the search text. Setting SelectedWorkflowSpaces clears the destination or
 * rebinds it from the definition service; reading it parses each destination item value back into
 * a Guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Common.UserControls
{
	public partial class WorkflowSpaceSelector : SequenceUserControl
	{
		/// <summary>
		/// Controls only the panel's right-to-left class; the list's button side follows the
		/// current user's setting instead.
		/// </summary>
		public bool Ltr
		{
			get { return this.ViewState.Get("Ltr", true); }
			set { this.ViewState.Set("Ltr", value); }
		}

		public List<Guid> SelectedWorkflowSpaces 
		{ 
			get 
			{
				// Each item value must be a Guid string, or the Guid constructor throws.
				return this.RadListBoxDestination.Items.Select(i => new Guid(i.Value)).ToList();
			} 

			set
			{
				if (value == null || value.Count == 0)
				{
					this.RadListBoxDestination.Items.Clear();
				}
				else
				{
					this.LoadData(value);
				}
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			var searchTextBox = (TextBox)this.RadListBoxSource.Header.FindControl("SearchTextBox");


			searchTextBox.Attributes["onkeyup"] = "OnValueChanged();";
			searchTextBox.Attributes["onmouseup"] = "OnFilterTextBoxMouseUp(this);";

			this.RadListBoxSource.ButtonSettings.Position = CurrentUser.CurrentUserInfo.Ltr ? ListBoxButtonPosition.Left : ListBoxButtonPosition.Right;
			this.AllWorkflowsLabel.Text = DesignRs.AllWorkFlows;
			this.SelectedWorkflows.Text = DesignRs.SelectedWorkflosItems;
			this.RadListBoxSource.EmptyMessage = DesignRs.NoDetailRecordsText;
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			this.registerClientControls();
			this.AddStyleSheet(UrlUtility.GetFingerprint("~/WEB/UI/Resources/Styles/Common/WorkflowSelector.css"));

			if (!this.Ltr)
			{
				WorkflowSelectorPanel.CssClass = "rtl-selector";
			}

			// Both sides of the name match are lower-cased so it ignores case, and an empty search
			// text matches every name.
			var radTextBox = (TextBox)this.RadListBoxSource.Header.FindControl("SearchTextBox");

			// filter only the spaces that were not selected
			this.RadListBoxSource.DataSource = WorkflowEngineHttpModule.Engine.GetService<IWorkflowDefinitionService>().WorkflowSpaces.Where(w => !this.SelectedWorkflowSpaces.Contains(w.Id) && w.Name.ToLower().Contains(radTextBox.Text.ToLower()))
				.Select(w => new { Name = w.Name, Id = w.Id });
			
			this.RadListBoxSource.DataBind();
		}

		protected void registerClientControls()
		{
			var searchTextBox = (TextBox)this.RadListBoxSource.Header.FindControl("SearchTextBox");

			ScriptManager.GetCurrent(this.Page).RegisterControlOnClient(searchTextBox);
		}

		/// <summary>
		/// Looks up names for the given ids in the definition service; ids with no matching space
		/// are dropped from the list.
		/// </summary>
		private void LoadData(List<Guid> spaces)
		{
			this.RadListBoxDestination.DataSource = WorkflowEngineHttpModule.Engine.GetService<IWorkflowDefinitionService>().WorkflowSpaces.Where(s => spaces.Contains(s.Id)).Select(w => new { Name = w.Name, Id = w.Id });
			this.RadListBoxDestination.DataBind();
		}

		private void AddStyleSheet(string url)
		{
			var style = new HtmlLink();
			style.Attributes.Add("href", this.Page.ResolveClientUrl(url));
			style.Attributes.Add("type", "text/css");
			style.Attributes.Add("rel", "stylesheet");

			var head = this.Page.Header;
			
			// Without a server-side head element, the link is added inside this control instead.
			if (head != null)
			{
				head.Controls.Add(style);
			}
			else
			{
				this.Controls.Add(style);
			}
		}
	}
}
