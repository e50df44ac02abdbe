/*
 * Edits a workflow message activity's delivery settings: email mode, importance condition,
 * recipient restriction, dynamic recipient options and, for tasks only, the due date. On the first
 * prerender it fills the option lists, copies the message's values into the controls and sets
 * Initialized. SaveTo later copies the control values back into a message. The restricted
 * recipient lists live in ViewState between postbacks. A modal wizard edits them, and it returns
 * them as a protected, base64 string in a hidden field, which OnLoadRecipientPickerListFromModal
 * decodes.
 */
namespace SelleZo.Sequence.Design.Web.UI.Messaging{using System;using System.Reflection;using System.Collections;
using System.Collections.Generic;using System.Linq;using WebControls = System.Web.UI.WebControls;using SelleZo.Sequence.Web.Utility;using System.Web.UI;using System.Web.UI.HtmlControls;using SelleZo.Sequence.Forms;using SelleZo.Sequence.Utility;using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Expressions;using SelleZo.Sequence.ServiceModel;using SelleZo.Sequence.Messaging;
public class MessageProperties:MessageDesignerView{protected UpdatePanel updatePanelProperties;protected WebControls.DropDownList emailModeDropDown;protected HtmlTableRow dueDateTitleRow;protected HtmlTableRow dueDateRow;
protected WebControls.TextBox dueDateTextBox;protected WebControls.Button dueDateExpressionButton;protected WebControls.DropDownList timeZoneDropDown;protected WebControls.DropDownList cmbCalculateDueDateFrom;protected HtmlTableRow workingTimeRow;
/// <summary>
/// highPriorityTextBox is rendered read-only, so its text comes only from FillMessageProperties or
/// from the importance expression wizard writing to its client ID.
/// </summary>
protected WebControls.CheckBox workingTimeCheckBox;protected WebControls.CheckBox highPrioirtyCheckBox;protected WebControls.TextBox highPriorityTextBox;protected WebControls.Button highPriorityExpressionButton;protected HtmlTableRow enableReassigning;
protected WebControls.CheckBox enableReassigningCheckBox;protected HtmlTableRow enableAddingRecipients;protected WebControls.CheckBox enableAddingRecipientsCheckBox;protected HtmlTableRow enableRemovingRecipients;
protected WebControls.CheckBox enableRemovingRecipientsCheckBox;protected HtmlTableRow enableRestrictRecipients;protected WebControls.CheckBox RestrictRecipientsCheckBox;protected WebControls.Label lblRestrictRecipients;
/// <summary>
/// RecipientPickerDefinitionHidden receives the recipient wizard's result on the client, and
/// OnLoadRecipientPickerListFromModal decodes it on the server.
/// </summary>
protected WebControls.Button EditRestrictRecipientsButton;protected WebControls.HiddenField RecipientPickerDefinitionHidden;protected WebControls.CustomValidator DueDateValidator;
/// <summary>
/// Reading the lists before initialization throws, because the restrict checkbox state it depends
/// on is not set yet. The first read with the checkbox checked stores deep clones of the message's
/// lists, so edits never touch the message itself. With the checkbox unchecked and nothing stored,
/// it returns whatever ViewState holds under the key.
/// </summary>
private List<RecipientPickerList>RecipientPickerLists{get{if(!Initialized)throw new InvalidOperationException("Properties not available yet");EnsureRecipientPickerLists();return ViewState.Get<List<RecipientPickerList>>("RecipientPickerLists");}}
/// <summary>
/// The fill order matters. FillTimerDueDate and FillEmailMode must add the list items before
/// FillMessageProperties selects values with TrySetSelectedValue. RegisterMessageWizards runs after
/// Initialized is true, because its recipient dialog options read RecipientPickerLists. The inline
/// click script disables the expression button and clears the condition text whenever high priority
/// is unchecked. Reassigning is also disabled for messages that are not tasks.
/// </summary>
protected override void OnPreRender(EventArgs e){base.OnPreRender(e);this.RegisterControlOnClient(highPriorityTextBox);this.RegisterControlOnClient(highPriorityExpressionButton);if(!Initialized){this.FillTimerDueDate();this.FillEmailMode();this.FillMessageProperties();Initialized=true;}this.RegisterMessageWizards();highPriorityTextBox.Attributes.Add("readonly","readonly");highPrioirtyCheckBox.Attributes.Add("onclick",
"highPriorityExpressionButton.disabled = !this.checked; if(!this.checked) highPriorityTextBox.value='';");if(!highPrioirtyCheckBox.Checked)highPriorityExpressionButton.Attributes.Add("disabled","true");else highPriorityExpressionButton.Attributes.Remove("disabled");enableReassigningCheckBox.Enabled
=enableRemovingRecipientsCheckBox.Enabled=enableAddingRecipientsCheckBox.Enabled=Message.SupportsDynamicSettings;lblRestrictRecipients.Enabled=Message.SupportsRecipientsRestriction;RestrictRecipientsCheckBox.Enabled
=Message.SupportsRecipientsRestriction;if(!(Message is SelleZo.Sequence.Messaging.Task))enableReassigningCheckBox.Enabled=false;}protected void OnDueDateValidate(object source,WebControls.ServerValidateEventArgs args){args.IsValid
=DueDateIsValid();}private void RegisterMessageWizards(){if(Message!=null){if(Message is SelleZo.Sequence.Messaging.Task){var workflowExpressionWizardOptions=new WorkflowExpressionWizardOptions(this,Activity.Workflow,Activity);workflowExpressionWizardOptions.PageTitle
="Message Activity Wizard";workflowExpressionWizardOptions.WizardTitle="Customize Message Due Date";workflowExpressionWizardOptions.ClientValueControl=dueDateTextBox.ClientID;workflowExpressionWizardOptions.ExpressionType
=TypeCode.Int32;workflowExpressionWizardOptions.ValidateOnClose=true;workflowExpressionWizardOptions.ExpressionFormat=SqExpressionFormat.String;dueDateExpressionButton.OnClientClick=Page.ClientScript.GetShowModalDialogReference(
workflowExpressionWizardOptions);}var importanceWizardOptions=new WorkflowExpressionWizardOptions(this,Activity.Workflow,Activity);importanceWizardOptions.PageTitle="Message Activity Wizard";
// The importance wizard expects a Boolean expression and allows an empty one. The due date wizard
// above expects Int32 and is wired only for tasks.
importanceWizardOptions.WizardTitle="Customize Message Importance";importanceWizardOptions.ExpressionFormat=SqExpressionFormat.String;importanceWizardOptions.ClientValueControl=highPriorityTextBox.ClientID;
importanceWizardOptions.ValidateEmptyExpression=false;importanceWizardOptions.ExpressionType=TypeCode.Boolean;importanceWizardOptions.ValidateOnClose=true;highPriorityExpressionButton.
OnClientClick=Page.ClientScript.GetShowModalDialogReference(importanceWizardOptions);if(RestrictRecipientsCheckBox.Checked){var showModalDialogOptions=new RecipientPickerDefinitionWizardOptions(this);
// The recipient dialog is wired only while restriction is checked. FillMessageProperties selects
// the mode by its numeric value: a Mode of 1 becomes "1" and selects "Send Link".
EditRestrictRecipientsButton.OnClientClick=ScriptManager.GetCurrent(Page).GetShowModalDialogReference(showModalDialogOptions);}}}private void FillMessageProperties(){emailModeDropDown.TrySetSelectedValue(((byte)(Message.Mode)).ToString());
// Restriction shows as checked only when the picker is not the default and the message supports
// restriction.
if(!Message.RecipientPicker.UseDefault&&Message.SupportsRecipientsRestriction)RestrictRecipientsCheckBox.Checked=true;
// The edit button follows UseDefault alone, regardless of restriction support. The condition text
// is filled only for high importance with an existing condition.
EditRestrictRecipientsButton.Enabled=!Message.RecipientPicker.UseDefault;highPrioirtyCheckBox.Checked=Message.Importance==MessageImportance.High;if(highPrioirtyCheckBox.Checked&&Message.ImportantCondition!=null)highPriorityTextBox.Text=(Message.ImportantCondition?.HighCondition
??string.Empty).ToString();if(Message.SupportsDynamicSettings){enableAddingRecipientsCheckBox.Checked=Message.DynamicSettings.AllowSend;enableRemovingRecipientsCheckBox.Checked=Message.DynamicSettings.AllowRecall;
// Dynamic settings are read only when the message supports them. For tasks, the unit list is
// matched on the time unit's numeric value.
enableReassigningCheckBox.Checked=Message.DynamicSettings.AllowReassign;}if(Message is SelleZo.Sequence.Messaging.Task task){timeZoneDropDown.TrySetSelectedValue(((Byte)(task.DueDateTimeUnit)).ToString());

// A missing or empty due date is shown as "1", the same default SaveTo applies to a
// never-initialized task.
dueDateTextBox.Text=task.DueDate==null||task.DueDate.ToString()==string.Empty?"1":task.DueDate.ToString();workingTimeCheckBox.Checked=task.UseWorkingTime;cmbCalculateDueDateFrom.SelectedValue=task.DueDateCalculationOptions.ToString();

}else{dueDateTextBox.Enabled=false;dueDateExpressionButton.Enabled=false;timeZoneDropDown.Enabled=false;cmbCalculateDueDateFrom.Enabled=false;workingTimeCheckBox.Enabled=false;}}private void FillTimerDueDate()
{timeZoneDropDown.Items.Add(new WebControls.ListItem(TimeUnit.Minute.ToString(),((int)TimeUnit.Minute).ToString()));timeZoneDropDown.Items.Add(new WebControls.ListItem(TimeUnit.Day.ToString(),((int)TimeUnit.Day).ToString()));
timeZoneDropDown.Items.Add(new WebControls.ListItem(TimeUnit.Week.ToString(),((int)TimeUnit.Week).ToString()));timeZoneDropDown.Items.Add(new WebControls.ListItem(TimeUnit.Hour.ToString(),((int)TimeUnit.Hour).ToString()));

// "None" (0) is preselected and "Send Link" (1) is always offered. "Email Only" (4) is added only
// for rollback messages or for activities that implement neither IFormActivity interface.
timeZoneDropDown.Items.Add(new WebControls.ListItem(TimeUnit.Month.ToString(),((int)TimeUnit.Month).ToString()));}private void FillEmailMode(){emailModeDropDown.Items.Add(new
WebControls.ListItem("None",((byte)(0)).ToString()){Selected=true});emailModeDropDown.Items.Add(new WebControls.ListItem("Send Link",((byte)(1)).ToString()));if(IsRollBackMessage||!(Activity is SelleZo.Sequence.Activities.IFormActivity)
&&!(Activity is SelleZo.Sequence.Forms.Activities.IFormActivity))emailModeDropDown.Items.Add(new WebControls.ListItem("Email Only",((byte)(4)).ToString()));}private bool DueDateIsValid(){if(Message is SelleZo.Sequence.Messaging.Task)
{if(dueDateTextBox.Text=="")return false;var sqExpression=SqExpression.Object(dueDateTextBox.Text);try{var type=sqExpression.Parse(Activity).Body.Type;if(type!=typeof(int))if(!TypeUtil.TryConvertValue(TypeUtil.GetDefaultValue(type),typeof(int),out
_))return false;}catch{return false;}}return true;}private void EnsureRecipientPickerLists(){if(RestrictRecipientsCheckBox.Checked&&ViewState.Get<List<RecipientPickerList>>("RecipientPickerLists")==null){var clonedPickerLists=new
List<RecipientPickerList>();clonedPickerLists=Message.RecipientPicker.RecipientPickerLists.Select(s=>s.Clone(true)).Cast<RecipientPickerList>().ToList();ViewState.Set("RecipientPickerLists",clonedPickerLists);

}}public override void SaveTo(Activity workflowElement){if(Initialized){var message=GetMessage(workflowElement);message.Mode=(MessageMode)Enum.Parse(typeof(MessageMode),emailModeDropDown.SelectedValue);
// Enum.Parse accepts the numeric strings stored as item values, so "4" becomes the MessageMode
// with value 4. The target's lists are cleared first, then refilled from the ViewState copy only
// when restriction is supported and checked; otherwise UseDefault is true and the lists stay
// empty.
message.Importance=highPrioirtyCheckBox.Checked?MessageImportance.High:MessageImportance.Normal;message.RecipientPicker.UseDefault=!Message.SupportsRecipientsRestriction||!RestrictRecipientsCheckBox.Checked;message.RecipientPicker.
RecipientPickerLists.Clear();if(Message.SupportsRecipientsRestriction&&RestrictRecipientsCheckBox.Checked)for(var i=0;i<RecipientPickerLists.Count;i++)message.RecipientPicker.RecipientPickerLists.Add(RecipientPickerLists[i]);
// A high importance condition is rebuilt from the read-only text box. Due date, unit, working time
// and calculation basis are written only to task messages.
if(message.Importance==MessageImportance.High)message.ImportantCondition=new MessageImportantCondition{HighCondition=SqExpression.Object(highPriorityTextBox.Text)};if(message is SelleZo.Sequence.Messaging.Task task)
{task.DueDate=SqExpression.Object(dueDateTextBox.Text);task.DueDateTimeUnit=(TimeUnit)Enum.Parse(typeof(TimeUnit),timeZoneDropDown.SelectedValue);task.UseWorkingTime=workingTimeCheckBox.Checked;task.
DueDateCalculationOptions=(TaskDueDateCalculationOptions)Enum.Parse(typeof(TaskDueDateCalculationOptions),cmbCalculateDueDateFrom.SelectedValue);}if(message.SupportsDynamicSettings){
// Dynamic settings are written only when the target message supports them. When the view was never
// initialized, SaveTo changes nothing except giving a task with a null due date the expression
// "1".
message.DynamicSettings.AllowReassign=enableReassigningCheckBox.Checked;message.DynamicSettings.AllowRecall=enableRemovingRecipientsCheckBox.Checked;message.DynamicSettings.AllowSend=enableAddingRecipientsCheckBox.Checked;

}}else if(GetMessage(workflowElement)is SelleZo.Sequence.Messaging.Task task1&&task1.DueDate==null)task1.DueDate=SqExpression.Object("1");}public override bool IsValid(out string errorMessage){var messages=string.Empty;
// The due date check runs only after initialization, since the text box is empty before then. For
// tasks, DueDateIsValid treats empty text or a parse exception as invalid. A body of type int
// passes. Any other type passes only if its default value converts to int. Non-task messages
// always pass.
var isValid=true;if(Initialized&&!DueDateIsValid()){messages="-Due date must be numeric.\n";isValid=false;}errorMessage=messages;return isValid;}protected void OnRestrictRecipientsCheckBoxCheckedChanged(object sender,
EventArgs e){if(RestrictRecipientsCheckBox.Checked)EditRestrictRecipientsButton.Enabled=true;else EditRestrictRecipientsButton.Enabled=false;}protected void OnLoadRecipientPickerListFromModal()
{List<RecipientPickerList>value=null;if(!string.IsNullOrEmpty(RecipientPickerDefinitionHidden.Value)){var definitionBytes=System.Web.Security.MachineKey.Unprotect(Convert.FromBase64String(RecipientPickerDefinitionHidden.Value),RecipientPickerDefinitionEditorHelper.ProtectionPurpose);if(definitionBytes.Length!=0)using(var
memoryStream=new System.IO.MemoryStream(definitionBytes))value=(List<RecipientPickerList>)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(memoryStream);}if(value!=null){RecipientPickerLists.Clear();
// An empty hidden value or empty unprotected bytes leave the lists unchanged. Otherwise the list
// is replaced in place inside ViewState. The bytes are unprotected with the helper's
// ProtectionPurpose, which must match the purpose SerializeDefinition used when protecting them.
for(var i=0;i<value.Count;i++)RecipientPickerLists.Add(value[i]);}}protected void OnRecipientPickerDefinitionChanged(object sender,EventArgs e){OnLoadRecipientPickerListFromModal();}private sealed class RecipientPickerDefinitionWizardOptions:ShowModalDialogOptions
{private static readonly WebControls.Unit height=WebControls.Unit.Pixel(610);private static readonly WebControls.Unit width=WebControls.Unit.Pixel(800);private static readonly string url="~/Web/UI/Messaging/RecipientPickerDefinitionWizard.aspx?workflowId={0}";private static readonly string
callback="function(args) {{ if(!args || args == -1) {{ return; }} document.getElementById('{0}').value = args;}}";

/// <summary>
/// The 800×610 dialog is tied to the properties update panel. It receives the current ViewState
/// lists as its object and the workflow ID in its URL.
/// </summary>
internal RecipientPickerDefinitionWizardOptions(MessageProperties properties):base(properties.updatePanelProperties){Width=width;Height=height;Object=properties.RecipientPickerLists;Url=string.Format(url,properties.Activity.Workflow.Id);
// The client callback ignores an empty or -1 result and otherwise stores the returned string in
// the hidden field. The doubled braces are literal braces in string.Format.
ClientCallback=string.Format(callback,properties.RecipientPickerDefinitionHidden.ClientID);}}}}
