/*
 * Hosts the message editor inside a wizard dialog. Both the OK and Finish buttons run
 * OnOkButtonClick. If page validation passes, it opens a designer edit context, has the
 * MessageEditor save into the edited activity, and submits only the definition. It then registers
 * a client Close() call. An exception is shown through IUIService and skips the close, so the
 * dialog stays open.
 */
namespace SelleZo.Sequence.Design.Web.UI.Messaging{using System;using System.Collections;using System.Collections.Generic;using System.ComponentModel;
using System.Web;using System.Web.SessionState;using WebControls=System.Web.UI.WebControls;using HtmlControls=System.Web.UI.HtmlControls;
using System.Web.UI;using SelleZo.Sequence.Web.Utility;using SelleZo.Sequence.Design.Web.UI.WebControls;
using PWUW=SelleZo.Sequence.Design.Web.UI.WebControls;using SelleZo.Sequence.Runtime;using SelleZo.Sequence.Utility;
public class MessageWizard:ActivityPage{protected PWUW.ValidationSummary MainValidationSummary;protected PWUW.WizardForm wizardForm;protected PWUW.WizardTemplatedPage messageEditorPage;
/// <summary>
/// The designer is resolved from Host on every access rather than cached.
/// </summary>
private WorkflowElementDesigner<Activity>Designer{get{return Host.GetDesigner();}}protected
override void CreateChildControls(){base.CreateChildControls();this.wizardForm.OkButtonClick+=OnOkButtonClick;this.wizardForm.FinishButtonClick+=OnOkButtonClick;}protected override void
OnPreRender(EventArgs e){base.OnPreRender(e);wizardForm.HeaderStyle.CssClass+=" withTabs";ScriptManager.RegisterClientScriptInclude(this,GetType(),"jquery",UrlUtility.GetFingerprint("~/Shared Resources/js/jQuery/jquery.min.js"));
// The Cancel button is looked up on the active wizard page, so that page must contain a
// WizardButton with the ID "Cancel".
ScriptManager.RegisterClientScriptInclude(this,GetType(),"MessageWizard",UrlUtility.GetFingerprint("~/Web/UI/Resources/JavaScript/Messaging/MessageWizard.js"));PWUW.WizardButton cancelButton=this.wizardForm.ActivePage.FindControl<PWUW.WizardButton>("Cancel");
// Cancel skips submitting and runs Close() on the client. Render sets the editor page's title from
// the activity name just before output. An invalid page makes OnOkButtonClick return before any
// edit context opens.
cancelButton.UseSubmitBehavior=false;cancelButton.OnClientClick="return Close();";}protected override void Render(System.Web.UI.HtmlTextWriter writer){messageEditorPage.Title="Message Details for "+
this.Activity.Name;base.Render(writer);}protected void OnOkButtonClick(object sender,EventArgs e){if(!Page.IsValid)return;try{Activity activity;using(var context=Designer.RequestEditContext(out
activity)){var control=wizardForm.FindControl<WizardTemplatedPage>("messageEditorPage").ContentTemplateContainer.FindControl<MessageEditor>("messageEditor");control.SaveTo(activity);context.SubmitChanges(WorkflowEditContextSubmitOptions.DefinitionOnly,
0);}}catch(Exception ex){GetService<IUIService>().ShowError(ex.Message);return;}ScriptManager.RegisterClientScriptBlock(this,this.GetType(),"CloseMessageWizard","Close();",true);
}}}
