/*
 * Page hosting a wizard that picks the data source of a combo form field, shown as a dialog. On OK
 * it updates the data source list and replies with a tiny script page. That page sets
 * window.returnValue to the entity name, key field and display field, then calls top.closeDialog.
 * Cancel sends only the close call. The options class builds the dialog URL and size and exposes
 * the TableName and isNew query values.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Forms
{
	public class FormFieldComboDataSource : SequencePage
	{
		#region Fields

		private FormFieldComboDataSourceWizardOptions options;

		protected WebControls.WizardForm WizardForm;
		protected WebControls.WizardTemplatedPage FormFieldDataSourceListPage;

		#endregion

		#region Template Pages

		private WebControls.WizardTemplatedPage WizardPage
		{
			get
			{
				return (WebControls.WizardTemplatedPage)this.WizardForm.ActivePage;
			}
		}

		#endregion

		#region Private Properties

		/// <summary>
		/// Built lazily from the current request's query string on first use.
		/// </summary>
		private FormFieldComboDataSourceWizardOptions Options
		{
			get
			{
				if (options == null)
				{
					options = new FormFieldComboDataSourceWizardOptions(this, Request.Url.Query);
				}
				return options;
			}
		}

		private FormFieldDataSourceList FormFieldDataSourceList
		{
			get
			{
				// Looks up the list control on whichever wizard page is currently active.
				return this.WizardPage.FindControl<FormFieldDataSourceList>("FormFieldDataSourceListControl");
			}
		}

		#endregion

		#region Override Methods

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Handlers are attached on every load, since event subscriptions do not survive
			// between requests.
			this.WizardForm.CancelButtonClick += OnCancelButtonClick;
			this.WizardForm.OkButtonClick += OnOkButtonClick;
		}

		protected override void OnPreRender(EventArgs e)
		{
		    this.RegisterControlOnClient(this.WizardPage.FindControl<Button>("Ok"));

			// Only on the first request is the table name from the query string copied into the
			// list control; postbacks keep the control's own state.
			if (!this.Page.IsPostBack)
			{
				FormFieldComboDataSourceWizardOptions options = new FormFieldComboDataSourceWizardOptions(this, Request.Url.Query);

				if (!String.IsNullOrEmpty(Options.TableName))
				{
				    this.FormFieldDataSourceList.TableName = options.TableName;
				}
			}

			base.OnPreRender(e);
		}

		#endregion

		#region Event Handlers
		private void OnOkButtonClick(object sender, EventArgs e)
		{
			//Collect field and write response

			this.FormFieldDataSourceList.UpdateDataSource();

			// The reply replaces the page: a script-only document that hands the choice back to
			// the opener and closes the dialog.
			Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
			Response.Write("window.returnValue=[");
			Response.Write(JsUtil.EncloseJsValueString(FormFieldDataSourceList.EntityName.ToString()));
			Response.Write("," + JsUtil.EncloseJsValueString(FormFieldDataSourceList.KeyField));
			Response.Write("," + JsUtil.EncloseJsValueString(FormFieldDataSourceList.DisplayField));
			// The array order of entity name, key field and display field is the shape the opener
			// receives as returnValue.
			Response.Write("];\n");
			Response.Write("top.closeDialog(window)\n");
			Response.Write("\n//-->\n</script></head><body></body></html>");
			// Response.End stops the request here, so the wizard page never renders after the
			// script reply.
			Response.End();
		}

		private void OnCancelButtonClick(object sender, EventArgs e)
		{
			Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
			Response.Write("top.closeDialog(window)\n");
			Response.Write("\n//-->\n</script></head><body></body></html>");
			// Same reply as OK but with no returnValue, so the opener gets nothing back.
			Response.End();
		}

		#endregion
	}

	/// <summary>
	/// Dialog options whose properties read and write the dialog's query-string values.
	/// </summary>
	public class FormFieldComboDataSourceWizardOptions : ShowModalDialogOptions
	{
		/// <summary>
		/// The query string key that indicates whether it is a new form field.
		/// </summary>
		public const string IsNewKey = "isNew";

		public FormFieldComboDataSourceWizardOptions(Control owner, string query)
			: base(owner, query)
		{
		}

		/// <summary>
		/// Only this constructor sets the dialog URL and its 700 by 530 pixel size; the (owner,
		/// query) constructor leaves these to the base class.
		/// </summary>
		public FormFieldComboDataSourceWizardOptions(Control owner)
			: base(owner)
		{
            this.Url = "~/Web/UI/Forms/FormFieldComboDataSource.aspx";
            Width = Unit.Pixel(700);
            Height = Unit.Pixel(530);
            this.Scrollable = false;
            ShowStatusBar = false;
            this.ShowStatusBar = false;
        }

		/// <summary>
		/// Gets or sets the name of the table used as the data source.
		/// </summary>
		public string TableName
		{
			get { return QueryString["TableName"]; }
			set { QueryString["TableName"] = value.ToString(); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether it is a new form field.
		/// </summary>
		public bool IsNew
		{
			// True only for the exact value "1". Setting false removes the key rather than writing
			// another value.
			get { return QueryString[IsNewKey] == "1"; }
			set
			{
				if (value)
				{
					QueryString[IsNewKey] = "1";
				}
				else
				{
					QueryString.Remove(IsNewKey);
				}
			}
		}
	}
}
