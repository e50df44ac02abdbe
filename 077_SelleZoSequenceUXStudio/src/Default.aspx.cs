/*
 * Hosts the form-definition designer window: the base ComponentWindow loads the IFormDefinition
 * component and places its window view into WindowPlaceHolder. Only logged-in users get access.
 * Before rendering, the page title gains the loaded component's name.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Shell;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Forms.Design.ComponentModel;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.UXStudio
{
	public partial class Default : ComponentWindow<IFormDefinition>
	{
		protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
		protected global::System.Web.UI.HtmlControls.HtmlForm form1;
		protected global::System.Web.UI.ScriptManager PageScriptManager;
		protected global::SelleZo.Rad.Web.UI.RadWindowManager ModalWindowManager;
		protected global::SelleZo.Rad.Web.UI.RadWindow FormDesignHelperWindow;
		protected global::System.Web.UI.WebControls.PlaceHolder WindowPlaceHolder;

		/// <summary>
		/// The base window places the designer view inside this control.
		/// </summary>
		protected override Control ViewPlaceHolder
		{
			get { return this.WindowPlaceHolder; }
		}

		protected override bool IsAccessAllowed()
		{
			return base.IsLoggedIn();
		}

		protected override void OnPreRender(EventArgs e)
		{
			if(Component != null)
			{
				// Skipped when no component was loaded, which leaves the title unchanged.
				this.Title = "UX Studio - " + Component.Name;
			}
			base.OnPreRender(e);
		}
	}
}
