/*
 * Search form for employees. OnInit fills the field dropdown with one entry per public property of
 * DisplayEmpList.UserWrapper except UserId, each labelled from RsFieldLabels by property name in
 * the original user's culture and valued with that name. The selected field's type decides which
 * criteria input is shown: a checkbox for bool properties and a text box for the rest. This choice
 * is made both at init and when the selection changes.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Studio.Resources;

namespace SelleZo.Sequence.Studio.Tables.OrgTree
{
	public class SearchEmployee : BasePages.ObsSecuredPage
	{
		protected HtmlGenericControl BodyTag;
		protected HtmlForm Form1;
		protected Label lblFieldList;
		protected DropDownList ddlFieldList;
		protected Label lblCriteria;
		protected TextBox txtCriteria;
		protected CheckBox chkCriteria;
		protected HtmlInputSubmit btnSend;

		#region Event Handlers

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			var rmFields = new ResourceManager(typeof(RsFieldLabels).FullName, typeof(RsFieldLabels).Assembly);
			ddlFieldList.SelectedIndexChanged += ddlFieldList_SelectedIndexChanged;
			foreach (var prop in from p in typeof(DisplayEmpList.UserWrapper).GetProperties() where p.Name != "UserId" select p)
			{
				var lstItem = new ListItem(rmFields.GetString(prop.Name, CurrentUser.OriginalUserInfo.Culture), prop.Name);
				ddlFieldList.Items.Add(lstItem);
			}
			// The first field is selected and the inputs are toggled at once, so the initial
			// display matches it. With no properties, nothing is selected or toggled.
			if (ddlFieldList.Items.Count > 0)
			{
				ddlFieldList.Items[0].Selected = true;
				ChangeVisibleControl();
			}
		}

		#region Web Form Designer generated code
		#endregion

		protected void Page_Load(object sender, EventArgs e)
		{
			btnSend.Attributes.Add("onclick", "return Send();");
			btnSend.Value = RsButtons.Search;
			lblCriteria.Text = RsFieldLabels.SearchIn;
			lblFieldList.Text = RsFieldLabels.SearchFor;
			BodyTag.Attributes.Add("dir", GlobalizationInfo.Current.IsLeftToRight ? "ltr" : "rtl");
		}

		void ddlFieldList_SelectedIndexChanged(object sender, EventArgs e)
		{
			ChangeVisibleControl();
		}

		#endregion
		void ChangeVisibleControl()
		{
			// The selected value is a property name taken from this same type, so the lookup finds
			// the property that the dropdown entry was built from.
			PropertyInfo prop = typeof(DisplayEmpList.UserWrapper).GetProperty(ddlFieldList.SelectedValue);
			if (prop.PropertyType != typeof(bool))
			{
				chkCriteria.Style["display"] = "none";
				txtCriteria.Style["display"] = "block";
			}
			else
			{
				chkCriteria.Style["display"] = "block";
				txtCriteria.Style["display"] = "none";
			}
		}

		private string AddSpacesToSentence(string text)
		{
			// Inserts a space before each uppercase letter after the first, so "HireDate" gives
			// "Hire Date" and "ABC" gives "A B C". Null or empty input returns an empty string.
			if (string.IsNullOrEmpty(text))
				return "";
			var newText = new System.Text.StringBuilder(text.Length * 2);
			newText.Append(text[0]);
			for (int i = 1; i < text.Length; i++)
			{
				if (char.IsUpper(text[i])) newText.Append(' ');
				newText.Append(text[i]);
			}
			return newText.ToString();
		}

		protected override void InitializePermissionViolationMessage()
		{
			PermissionViolationMessage = "You don't have sufficient permissions to view employees.";
		}
	}
}
