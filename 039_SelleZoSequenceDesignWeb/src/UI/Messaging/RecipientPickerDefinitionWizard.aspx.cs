/*
 * Modal page that edits the restricted recipient lists through
 * RecipientPickerDefinitionEditorHelper. It starts from the lists MessageProperties passes in
 * through ShowModalDialogOptions and keeps its working copy in ViewState. Saving validates the
 * page and returns the serialized definition as window.returnValue before closing the dialog.
 */
namespace SelleZo.Sequence.Design.Web.UI.Messaging{using System;using System.Collections.Generic;using System.IO;using System.Text;using System.Web.UI;
using WebControls=System.Web.UI.WebControls;using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Messaging;using SelleZo.Sequence.Runtime;using SelleZo.Sequence.ServiceModel;
/// <summary>
/// The helper is recreated on every load, and the page itself is the editor the helper works on.
/// </summary>
public class RecipientPickerDefinitionWizard:WorkflowPage,IRecipientPickerDefinitionEditor{private
RecipientPickerDefinitionEditorHelper helper;protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm RecipinetPickerDefinitionWizard;protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage MainPage;
/// <summary>
/// The first access copies the passed items into a new list under "List", and later postbacks reuse
/// that ViewState copy. An absent or mistyped object yields an empty list. On Save, an invalid page
/// returns early so the dialog stays open; otherwise the script hands the serialized definition to
/// the opener's callback.
/// </summary>
protected override void OnLoad(EventArgs e){base.OnLoad(e);helper=new RecipientPickerDefinitionEditorHelper(this);}private void
EnsurePickerDefinition(){if(ViewState.Get<List<RecipientPickerList>>("List")==null)
{var pickerLists=new List<RecipientPickerList>();var passedLists=new List<RecipientPickerList>();var showModalDialogOptions=new ShowModalDialogOptions(this,Request.Url.Query);if(showModalDialogOptions.Object!=null){passedLists=
showModalDialogOptions.Object as List<RecipientPickerList>;if(passedLists!=null)foreach(var recipientPickerList in passedLists)pickerLists.Add(recipientPickerList);}ViewState.Set("List",pickerLists);
}}protected void OnSaveButtonClick(object sender,EventArgs e){Page.Validate();this.helper.Save();}void IRecipientPickerDefinitionEditor.Save(){if(!Page.IsValid)return;ClientScript.RegisterClientScriptBlock(GetType(),"close",string.Format("window.returnValue = \"{0}\"; top.closeDialog(window);",helper.SerializeDefinition()),true);
}void IRecipientPickerDefinitionEditor.ReorderList(IRecipientPickerListGrid grid,int direction){helper.ReorderList(grid,grid.SelectedIndex,direction);}void IRecipientPickerDefinitionEditor.DeleteList(IRecipientPickerListGrid
grid){helper.DeleteList(grid,grid.SelectedIndex);}void IRecipientPickerDefinitionEditor.AddList(IRecipientPickerListGrid grid,RecipientPickerList list){helper.AddList(grid,list);}List<RecipientPickerList>
IRecipientPickerDefinitionEditor.RecipientPickerLists{get{EnsurePickerDefinition();return ViewState.Get<List<RecipientPickerList>>("List");}}}}
