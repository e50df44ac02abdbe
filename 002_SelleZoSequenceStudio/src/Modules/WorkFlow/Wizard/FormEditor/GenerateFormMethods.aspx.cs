/*
 * Serves a wizard page for a form activity where the user picks a web service file path and
 * publishes. Page_Load reads the activity id from the query string and, on first load, fills the
 * path box with the base path followed by the workflow and activity names. The text box and the
 * publish button run the same client-side check before they act. FormField and FormFields are
 * nested helper types: a field record holding a name, an updatable flag and a type, and an
 * ArrayList-backed collection of such records.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor
{
	/// <summary>
	/// Summary description for GenerateFormMethods.
	/// </summary>
	public class GenerateFormMethods : SelleZo.Sequence.Studio.WSPublisherPage<SelleZo.Sequence.Activities.FormActivity>
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.Label lblWebServiceFile;
		protected System.Web.UI.WebControls.TextBox txtWebServiceFile;
		protected System.Web.UI.WebControls.Button BtnPublish;
		public int ActType = 1;
		public string ActName = "DefaultActivity";

		protected void Page_Load(object sender, System.EventArgs e)
		{
			AddWebServicePathToHTML();
			// The length test requires at least one character after the first, because
			// Substring(1) drops that first character before parsing. A remainder that is not a
			// valid Guid makes the constructor throw.
			if (Request.QueryString["activityId"]!=null && Request.QueryString["activityId"].Length>1)
			{
				this.ActivityId = new Guid(Request.QueryString["activityId"].Substring(1));
			}
			if(!IsPostBack)
			{
				// This runs only on first load, so a path the user edited survives postbacks. The
				// default file name is appended only when an activity id was supplied.
				txtWebServiceFile.Text = WEB_SERVICE_PATH;
				if(this.ActivityId != Guid.Empty)
					SetDefaultWebServiceFileName();
			}
			txtWebServiceFile.Attributes["onchange"] = "return txtWebServiceFile_onchange();";
			// Returning the script's result lets a false result cancel the click and its postback.
			BtnPublish.Attributes["onclick"] = "return txtWebServiceFile_onchange();";
		}

		/// <summary>
		/// FieldType defaults to "string" whenever no type is given.
		/// </summary>
		public class FormField
		{
			public string FieldName;
			public bool Updatable;
			public string FieldType;
			public FormField()
			{
				this.FieldName = string.Empty;
				this.Updatable = false;
				this.FieldType = "string";
			}
			public FormField(string FieldName,bool Updatable)
			{
				this.FieldName = FieldName;
				this.Updatable = Updatable;
				this.FieldType = "string";
			}
			public FormField(string FieldName, bool Updatable, string FieldType)
			{
				this.FieldName = FieldName;
				this.Updatable = Updatable;
				this.FieldType = FieldType;
			}
		}
		/// <summary>
		/// Both the indexer and CountUpdatable cast every item to FormField. A collection built
		/// from an ICollection that holds other types therefore throws InvalidCastException when
		/// those items are read.
		/// </summary>
		public class FormFields : System.Collections.ICollection
		{
			protected System.Collections.ArrayList collection;

			public FormFields()
			{
				collection = new System.Collections.ArrayList();
			}
			public FormFields(System.Collections.ICollection c)
			{
				collection = new System.Collections.ArrayList(c);
			}

			#region ICollection Members

			public virtual int Count
			{
				get { return this.collection.Count; }
			}

			/// <summary>
			/// Counts by walking every item, so each read costs a full pass over the collection.
			/// </summary>
			public virtual int CountUpdatable
			{
				get { 
					int count = 0;
					foreach (FormField formField in this)
					{
						if(formField.Updatable)
							count++;
					}
					return count;
				}
			}
			public virtual object SyncRoot
			{
				get { return this; }
			}

			public virtual bool IsSynchronized
			{
				get { return false; }
			}

			public virtual void CopyTo(System.Array array, int index)
			{
				this.collection.CopyTo(array, index);
			}

			#endregion

			#region IEnumerable Members

			public virtual System.Collections.IEnumerator GetEnumerator()
			{
				return this.collection.GetEnumerator();
			}

			#endregion
		
			public void Add(FormField formField)
			{
				this.collection.Add(formField);
			}
			public void Add(string FieldName, bool Updatable)
			{
				FormField formField = new FormField(FieldName, Updatable);
				this.collection.Add(formField);
			}
			public void Add(string FieldName, bool Updatable,string FieldType)
			{
				FormField formField = new FormField(FieldName, Updatable,FieldType);
				this.collection.Add(formField);
			}
			public FormField this[int index]
			{
				get { return (FormField)this.collection[index]; }
				set {this.collection[index] = value;}
			}
		}
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    

		}
		#endregion

		protected void BtnPublish_Click(object sender, System.EventArgs e)
		{
			Label1.Text = "Publishing ...";

			try
			{
				Label1.Text = "The form was successfully published";
				// The button is disabled on both the success and failure paths, so another attempt
				// needs a fresh page load.
				BtnPublish.Enabled = false;
			}
			catch(System.Exception ex)
			{
				Util.LogError(ex,"Modules/WorkFlow/Wizard/FormEditor/GenerateFormMethods.aspx","BtnPublish_Click");
				Label1.ForeColor = System.Drawing.Color.Red;
				Label1.Text = "Publishing form operation failed !";
				BtnPublish.Enabled = false;
			}

		}
		/// <summary>
		/// Replaces each character outside the allowed set with "_". For left-to-right users \W
		/// matches any non-word character, so Unicode letters and digits are kept. Otherwise only
		/// ASCII letters, digits, underscore and the range à to ú are kept. Example: "My Form-1"
		/// becomes "My_Form_1".
		/// </summary>
		private string makeFormName(string formName)
		{
			string pattern = null;
			if (CurrentUser.CurrentUserInfo.Ltr)
			{
				pattern = @"[\W]";
			}
			else
			{
				pattern = @"[^A-Za-z0-9_à-ú]";
			}
			return System.Text.RegularExpressions.Regex.Replace(formName,pattern,"_");
		}
		private void SetDefaultWebServiceFileName()
		{
			// Appends to whatever the box already holds, so the base path must already be in the
			// box. For example, workflow "Orders" and activity "Approve" add
			// "Orders\Approve.asmx". The tooltip repeats the full path so a long value can still
			// be read.
			txtWebServiceFile.Text += "" + this.Workflow.Name + "\\" + this.Activity.Name + ".asmx";
			txtWebServiceFile.ToolTip = txtWebServiceFile.Text;
		}
	}
}
