/*
 * Fills the script wizard's two pickers: event types from the spDev_GetScripts procedure and the
 * names of the current form's fields. Both lists are filled on every request, postbacks included.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Sequence.Design.Web.UI.Forms;
using SelleZo.Sequence.Forms;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor
{
	/// <summary>
	/// Summary description for ScriptsWizard.
	/// </summary>
	public class ScriptsWizard : FormPage
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.DropDownList SelFields;
		protected System.Web.UI.HtmlControls.HtmlTextArea TxtActionInfo;
		protected System.Web.UI.HtmlControls.HtmlSelect SelEventType;
		
		protected void Page_Load(object sender, System.EventArgs e)
		{
			EventType();
			FieldsList();
		}
		
		private void EventType()
		{
			System.Data.SqlClient.SqlDataReader dr=null;
			try
			{
				dr = Util.GetDataReader("spDev_GetScripts",null);
				// Each row becomes an option whose value is fldEventType, whose text is fldName
				// and whose title attribute holds fldScript, so the script shows as the option's
				// tooltip. Errors are logged, and the reader is closed in finally.
				while(dr.Read())
				{
					ListItem li = new ListItem();
					li.Value = dr["fldEventType"].ToString();
					li.Text = dr["fldName"].ToString();
					li.Attributes.Add("title", dr["fldScript"].ToString());
					SelEventType.Items.Add(li);
				}
			}
			catch(Exception ex)
			{
				Util.LogError(ex,"Modules/WorkFlow/Wizard/FormEditor/ScriptsWizard.aspx","EventType");
			}
			finally
			{
				if(dr != null)
					dr.Close();
			}
		}

		private void FieldsList()
		{
			// The field name serves as both the option text and its value.
			foreach(SelleZo.Sequence.Forms.FormField f in this.FormDesigner.Form.Fields)
			{
				ListItem li = new ListItem(f.Name, f.Name);
				SelFields.Items.Add(li);
			}
		}
	}
}
