/*
 * Holds the editing logic shared by recipient picker definition pages, working on the list their
 * IRecipientPickerDefinitionEditor exposes. It reorders, deletes and adds lists and keeps the
 * grid's selection in step. SerializeDefinition turns the whole list into the protected base64
 * string that MessageProperties later unprotects with the same ProtectionPurpose.
 */
namespace SelleZo.Sequence.Design.Web.UI.Messaging{using System;using System.Collections.Generic;using System.IO;using System.Text;using System.Web.UI;using WebControls=System.Web.UI.WebControls;
using SelleZo.Sequence.Activities;using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Runtime;using SelleZo.Sequence.ServiceModel;
/// <summary>
/// ProtectionPurpose must match on both sides, or MachineKey.Unprotect in MessageProperties will
/// not accept the data.
/// </summary>
internal class RecipientPickerDefinitionEditorHelper{internal const string ProtectionPurpose="RecipientPickerDefinition";private IRecipientPickerDefinitionEditor editor;internal RecipientPickerDefinitionEditorHelper(IRecipientPickerDefinitionEditor editor){this.editor=editor;
}internal string SerializeDefinition(){string serializedDefinition=null;using(var memoryStream=new System.IO.MemoryStream()){var binaryFormatter=new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
// The formatted bytes are protected with MachineKey and then base64-encoded, so the result can
// travel through script and a hidden field.
binaryFormatter.Serialize(memoryStream,editor.RecipientPickerLists);memoryStream.Flush();memoryStream.Position=0L;serializedDefinition=Convert.ToBase64String(System.Web.Security.MachineKey.Protect(memoryStream.ToArray(),ProtectionPurpose));}return serializedDefinition;}
/// <summary>
/// Reordering needs at least two lists, and moving the first item up or the last item down does not
/// move it. For example, index 1 with direction -1 moves the item to index 0 and selects 0.
/// DeleteList ignores out-of-range indexes. After deleting the last item it selects the new last
/// item. Otherwise it keeps the same index, which now points at the following item, and it selects
/// nothing once the list is empty.
/// </summary>
internal void ReorderList(IRecipientPickerListGrid grid,int selectedIndex,int direction){if(editor.RecipientPickerLists.Count>1){if(selectedIndex!=0||direction>=0)if(selectedIndex!=editor.RecipientPickerLists.Count-1
||direction<=0){var recipientPickerList=editor.RecipientPickerLists[selectedIndex];editor.RecipientPickerLists.Remove(recipientPickerList);editor.RecipientPickerLists.Insert(selectedIndex+direction,recipientPickerList);
}grid.SetSelectedIndex(selectedIndex+direction);}}internal void DeleteList(IRecipientPickerListGrid grid,int selectedIndex){if(editor.RecipientPickerLists!=null&&selectedIndex>=0&&editor.RecipientPickerLists.Count>selectedIndex)
{var wasLast=editor.RecipientPickerLists.Count-1==selectedIndex;editor.RecipientPickerLists.RemoveAt(selectedIndex);if(editor.RecipientPickerLists.Count>0)if(wasLast)grid.SetSelectedIndex(editor.RecipientPickerLists.Count
-1);else grid.SetSelectedIndex(selectedIndex);}}internal void AddList(IRecipientPickerListGrid grid,RecipientPickerList list){editor.RecipientPickerLists.Add(list);}internal void Save(){editor.Save();

}internal static IRecipientPickerDefinitionEditor GetEditorFromChildControl(Control child){return child.Page as IRecipientPickerDefinitionEditor;}}}
