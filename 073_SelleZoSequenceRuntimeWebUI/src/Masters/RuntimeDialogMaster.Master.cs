/*
 * Master page for runtime dialogs. Its fields are bound to the markup's placeholders, form and
 * script managers, and its only behavior is to register the Rad script references at pre-render
 * when the page has a ScriptManager.
 */
namespace SelleZo.Sequence.Runtime.Web.UI.Masters
{
	using SelleZo.Forms;
	using SelleZo.Helpers;
	using SelleZo.Rad.Web.UI;
	using SelleZo.Sequence.Client.Web.UI.Controls;
	using SelleZo.Sequence.Data;
	using SelleZo.Sequence.Globalization;
	using SelleZo.Sequence.Helpers;
	using SelleZo.Sequence.ProcessModel.Graphs;
	using SelleZo.Sequence.Rendering;
	using SelleZo.Sequence.Rendering.Actions;
	using SelleZo.Sequence.Runtime.FormsEngine;
	using SelleZo.Sequence.Runtime.Web.UI.WebControls;
	using SelleZo.Sequence.Runtime.Web.UI.WebControls.HtmlView;
	using SelleZo.Sequence.Security;
	using SelleZo.Sequence.Services;
	using SelleZo.Sequence.Validation;
	using SelleZo.Web.Orgchart;
	using SelleZo.Sequence.Forms.Web.UI;
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;
	
public class RuntimeDialogMaster : System.Web.UI.MasterPage
{
	protected ContentPlaceHolder dth;
	protected ContentPlaceHolder ieh;
	protected HtmlForm form1;
	protected ContentPlaceHolder SM;
	protected CompositeScriptManager CompositeScriptManager;
	protected AjaxManagerAdapter ajaxManager;

	/// <summary>
	/// Registration happens after the base pre-render, once the page's controls have run their own
	/// pre-render steps.
	/// </summary>
	protected override void OnPreRender(EventArgs e)
	{
		base.OnPreRender(e);
		ScriptManager scriptManager = ScriptManager.GetCurrent(this.Page);
        // With no ScriptManager on the page, nothing is registered and the dialog renders without
        // those references.
        if (scriptManager != null)
        {
            scriptManager.RegisterRadScriptReferences();
        }
    }
}
}
