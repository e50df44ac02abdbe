/*
 * Wraps a text box in a panel and, at pre-render, emits a startup script that attaches a jQuery UI
 * datepicker to that text box by its client ID. The constructor builds both child controls at
 * once, so the forwarding properties (CssClass, Width, Text, Enabled and the rest) can be set from
 * markup or code before CreateChildControls runs. CreateChildControls only fills in a default ID
 * and width. OnPreRender then builds the script and registers it through ScriptManager when the
 * page has one, or through ClientScript otherwise.
 */
namespace SelleZo.Sequence.Runtime.Web.UI.Controls
{
	using SelleZo.Forms;
	using SelleZo.Sequence.Security;
	using SelleZo.Sequence.Globalization;
	using SelleZo.Sequence.Forms;
	using SelleZo.Sequence.Web;
	using System;
	using System.Linq;
	using System.Text;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Resources;
	
	/// <summary>
	/// As a naming container it prefixes child client IDs with its own ID, so several instances
	/// keeping the default "txtEndDate" still get distinct ClientIDs, script function names and
	/// registration keys.
	/// </summary>
	public class DateControl : Control, System.Web.UI.INamingContainer
	{
		private TextBox txtDate = null;
		private Panel panel = null;
		private string imageUrl;

		public DateControl()
		{
			// The field is always null at construction, so this block always runs.
			if (panel == null)
			{
				panel = new Panel();
				panel.ID = "divEndDate";

				txtDate = new TextBox();
				panel.Controls.Add(txtDate);
				this.Controls.Add(panel);
			}
		}

		public string CssClass
		{
			get
			{
				return panel.CssClass;
			}
			set
			{
				panel.CssClass = value;
			}
		}

		/// <summary>
		/// A box assigned here replaces the one read by the other properties and by the script, but
		/// this setter does not add it to the panel.
		/// </summary>
		public TextBox DateTextBox
		{
			get { return txtDate; }
			set { txtDate = value; }
		}

		public string TextBoxID
		{
			get { return DateTextBox.ID; }
			set { DateTextBox.ID = value; }
		}

		public string Text
		{
			get { return DateTextBox.Text; }
			set { DateTextBox.Text = value; }
		}
		
		public Unit TextBoxWidth
		{
			get { return txtDate.Width; }
			set { txtDate.Width = value; }
		}

		public Unit Width
		{
			get { return panel.Width; }
			set { panel.Width = value; }
		}

		public string ImageUrl
		{
			get
			{
				// A null or empty value falls back to the shared calendar image, which is resolved
				// to an absolute path and cached in the field.
				if (imageUrl == null || imageUrl == string.Empty)
				{
					imageUrl = VirtualPathUtility.ToAbsolute("~/Shared Resources/images/Runtime/calendar.gif");
				}
				return imageUrl;
			}
			set
			{
				imageUrl = value;
			}
		}

		public bool Enabled
		{
			get { return txtDate.Enabled; }

			set { txtDate.Enabled = value; }
		}

		public string TextBoxOnClientChanged {
			get
			{
				return DateTextBox.Attributes["onchange"];
			}
			set
			{
				DateTextBox.Attributes["onchange"] = value;
			}
		}

		protected override void CreateChildControls()
		{
			// The default ID is applied only when none was set. A width that was set but is zero,
			// such as "0px", becomes 195px, while an unset width stays empty.
			if (TextBoxID == string.Empty || TextBoxID == null)
			{
				TextBoxID = "txtEndDate";
			}

			if (!Width.IsEmpty)
			{
				if (Width.Value == 0)
				{
					Width = Unit.Pixel(195);
				}
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			// Ensures the ID default is applied before ClientID is read to build the script.
			EnsureChildControls();
			
			StringBuilder sb_inicializeDatepicker = new StringBuilder();

			// Partial postbacks replace the text box markup without firing document.ready again,
			// so an endRequest handler re-attaches the picker.
			if (ScriptManager.GetCurrent(this.Page) != null)
			{
				// Braces are passed as format arguments so they are not read as placeholders. For
				// ClientID "a_b" this yields "function EndRequestHandler_a_b(sender, args)
				// {addDatePicker_a_b();}".
				sb_inicializeDatepicker.AppendFormat("\n\n\nfunction EndRequestHandler_{1}(sender, args) {0}addDatePicker_{1}();{2}\n", '{', txtDate.ClientID, '}');
				sb_inicializeDatepicker.AppendFormat("Sys.WebForms.PageRequestManager.getInstance().add_endRequest(EndRequestHandler_{0});\n", txtDate.ClientID);
			}

			sb_inicializeDatepicker.AppendFormat("\nfunction addDatePicker_{0}", txtDate.ClientID);
			sb_inicializeDatepicker.Append("(){\n\t");
			sb_inicializeDatepicker.Append("var $d = jQuery.noConflict();\n\t");
			sb_inicializeDatepicker.AppendFormat("$d('#{0}').datepicker", txtDate.ClientID);
			// The locale defaults for the current culture name (for example "fr-FR") are merged
			// first, so the explicit options that follow override them.
			sb_inicializeDatepicker.Append("(($d.extend({},\n\t");
			sb_inicializeDatepicker.AppendFormat("$d.datepicker.regional['{0}'],\n\t{1}\n\t", GlobalizationInfo.Current.Culture.Name, '{');
			sb_inicializeDatepicker.AppendFormat("buttonImage: '{0}',\n\t", ImageUrl);
			sb_inicializeDatepicker.Append("buttonImageOnly: true,\n\t");
			sb_inicializeDatepicker.Append("showCurrentAtPos: 0,\n\t");
			sb_inicializeDatepicker.Append("showOn: 'button',\n\t");
			sb_inicializeDatepicker.Append("duration: 'fast'\n\t");
			sb_inicializeDatepicker.Append("}\n\t)\n\t));\n");

			// Disabling the picker keeps the button image from opening the calendar when the text
			// box is disabled.
			if (!Enabled)
			{
				sb_inicializeDatepicker.AppendFormat("\t$d('#{0}').datepicker('disable');\n", txtDate.ClientID);
			}

			sb_inicializeDatepicker.Append("}\n");
			
			// This page-level $d is the alias used for the ready call below; addDatePicker
			// declares its own.
			sb_inicializeDatepicker.Append("\nvar $d = jQuery.noConflict();");//always use no conflict
			sb_inicializeDatepicker.AppendFormat("\n$d(document).ready(function() {0} addDatePicker_{1}(); {2});\n\n", '{', txtDate.ClientID, '}');

			//If has a ScriptManager do something, else use old style javascript													 
			if (ScriptManager.GetCurrent(Page) != null)
			{
				// The key includes ClientID, so a second registration for the same control is
				// ignored. The final true argument makes ScriptManager add the script tags itself.
				ScriptManager.RegisterStartupScript(this, typeof(Control), "datepicker" + txtDate.ClientID + "OnLoad", sb_inicializeDatepicker.ToString(), true);
			}
			else
			{
				// ClientScript is called without the addScriptTags flag, so the tags are written
				// out here by hand.
				Page.ClientScript.RegisterStartupScript(this.GetType(), "datepicker" + txtDate.ClientID + "OnLoad", "<script type=\"text/javascript\">" + sb_inicializeDatepicker.ToString() + "</script>");
			}

			base.OnPreRender(e);
		}

		private AuthenticatedUser GetAuthenticatedUser()
		{
			return SelleZo.Sequence.Web.WorkflowEngineHttpModule.Engine.GetCurrentUser();
		}
	}
}
