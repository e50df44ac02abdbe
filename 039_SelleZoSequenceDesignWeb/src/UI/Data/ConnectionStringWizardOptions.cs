using System;
using System.Web.UI;
using SelleZo.Sequence.Activities.Web.UI;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Data
{
	/// <summary>
	/// Represents a dialog configuration class instantiated and passed to the <see cref="ShowModalDialog(ShowModalDialogOptions)"/> method in the Page's <see cref="ClientScriptUtility"/> class.
	/// </summary>
	[Serializable]
	public class ConnectionStringWizardOptions : ShowModalDialogOptions
	{
		/// <summary>
		/// Query-string key names shared with the edit dialog page.
		/// </summary>
		public const string ConnectionStringIdKey = "connectionStringId";
		public const string IsNewKey = "isNew";

		/// <summary>Initializes a new instance of the <see cref="ConnectionStringWizardOptions"/> class, optionally using the <see cref="String"/> representation from the <see cref="ShowModalDialogOptions.Query"/> property.</summary>
		internal ConnectionStringWizardOptions(Control owner, string query) : base(owner, query)
		{
		}

		/// <summary>Initializes a new instance of the <see cref="ConnectionStringWizardOptions"/> class.</summary>
		public ConnectionStringWizardOptions(Control owner)
			: base(owner)
		{
			// App-relative URL of the single-connection dialog, sized 500 by 350 pixels; unlike
			// the list dialog it leaves CancelPostBack at its base value.
			base.Url = "~/Web/UI/Data/ConnectionStringWizard.aspx";
			this.Width = System.Web.UI.WebControls.Unit.Pixel(500);
			this.Height = System.Web.UI.WebControls.Unit.Pixel(350);
			this.Scrollable = false;
			this.ShowStatusBar = false;
			this.ShowStatusBar = false;
		}

		public Guid ConnectionStringId
		{
			// Parsed from Value rather than from the query string; if Value does not parse, the
			// result is whatever TryParse leaves in the out variable.
			get { Guid guid; GuidUtil.TryParse(Value, out guid); return guid; }
		}

		public bool IsNew
		{
			// Same "1" or absent convention as the exclude-default flag: false removes the key.
			get { return base.QueryString[IsNewKey] == "1"; }
			set
			{
				if (value) { base.QueryString[IsNewKey] = "1"; }
				else { base.QueryString.Remove(IsNewKey); }
			}
		}
	}
}
