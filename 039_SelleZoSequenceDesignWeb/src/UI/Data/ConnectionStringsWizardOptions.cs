using System;
using System.Web.UI;
using SelleZo.Sequence.Activities.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Data
{
	/// <summary>
	/// Represents a dialog configuration class instantiated and passed to the <see cref="ShowModalDialog(ShowModalDialogOptions)"/> method in the Page's <see cref="ClientScriptUtility"/> class.
	/// </summary>
	[Serializable]
	public class ConnectionStringsWizardOptions : ShowModalDialogOptions
	{
		/// <summary>
		/// Query-string key for the exclude-default flag; the dialog page reads the same name, so
		/// renaming it on one side only breaks the flag.
		/// </summary>
		public const string ExcludeDefaultConnectionNewKey = "excludeDefault";

		/// <summary>Initializes a new instance of the <see cref="ConnectionStringsWizardOptions"/> class, optionally using the <see cref="String"/> representation from the <see cref="ShowModalDialogOptions.Query"/> property.</summary>
		internal ConnectionStringsWizardOptions(Control owner, string query)
			: base(owner, query)
		{
		}

		/// <summary>Initializes a new instance of the <see cref="ConnectionStringsWizardOptions"/> class.</summary>
		public ConnectionStringsWizardOptions(Control owner)
			: base(owner)
		{
			// App-relative URL of the dialog page; the remaining settings size it at 650 by 480
			// pixels with no scrolling.
			base.Url = "~/Web/UI/Data/ConnectionStringsWizard.aspx";
			this.Width = System.Web.UI.WebControls.Unit.Pixel(650);
			this.Height = System.Web.UI.WebControls.Unit.Pixel(480);
			this.Scrollable = false;
			this.ShowStatusBar = false;
			this.ShowStatusBar = false;
			// Cancels the postback that would otherwise follow closing the dialog.
			this.CancelPostBack = true;
		}

		/// <summary>
		/// True only when the query value is exactly "1"; setting false removes the key instead of
		/// writing "0", so the flag never appears as an empty or zero value.
		/// </summary>
		public bool ExcludeDefaultConnection
		{
			get { return base.QueryString[ExcludeDefaultConnectionNewKey] == "1"; }
			set
			{
				if (value)
					base.QueryString[ExcludeDefaultConnectionNewKey] = "1";
				else
					base.QueryString.Remove(ExcludeDefaultConnectionNewKey);
			}
		}
	}
}
