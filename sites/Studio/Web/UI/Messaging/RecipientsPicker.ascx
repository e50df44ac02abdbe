<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Messaging.RecipientsPicker, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="expressi9" Namespace="SelleZo.Sequence.Design.Web.UI.Expressions" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="obs12" Namespace="SelleZo.Sequence.Design.Web.UI.Obs" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="UserPicker" Src="~/Web/UI/Obs/UserPicker.ascx" %>
<sd:GridView ID="gvRecipients" runat="server"><Columns><asp:TemplateField><ItemTemplate><asp:TextBox ID="recipientTextBox" runat="server" /><asp:Button ID="recipientExpressionButton" runat="server" /><asp:DropDownList ID="orgRolesDropDown" runat="server" /><asp:DropDownList ID="hierarchyDropDown" runat="server" /><asp:Label ID="recipientTypeLabel" runat="server" /><asp:ImageButton ID="ibtnRemove" runat="server" /></ItemTemplate></asp:TemplateField></Columns></sd:GridView>
<asp:ScriptManager ID="scriptManager1" OnUnload="OnUnload" OnAsyncPostBackError="OnError" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server" />
<asp:DropDownList ID="SelectClass" AutoPostBack="true" OnSelectedIndexChanged="OnSelectClassIndexChanged" runat="server"><asp:ListItem Value="1" Text="User" /><asp:ListItem Value="2" Text="Department" /><asp:ListItem Value="3" Text="Field" /><asp:ListItem Value="4" Text="Process Role" /><asp:ListItem Value="5" Text="Employee Role" /><asp:ListItem Value="6" Text="DB Function" /><asp:ListItem Value="7" Text="External User" /><asp:ListItem Value="8" Text="Expression Department" /><asp:ListItem Value="9" Text="Expression User" /></asp:DropDownList>
<asp:Panel ID="userPickerPanel" runat="server" />
<uc:UserPicker ID="userPicker" runat="server" />
<obs12:ObsTree ID="obsTree" runat="server" />
<div id="recipientListBoxContainer" runat="server"></div>
<asp:ListBox ID="recipientListBox" runat="server" />
<div id="TRTextBox" runat="server"></div>
<asp:TextBox ID="recipientTextBox" runat="server" />
<asp:Button ID="ExpressionFieldButton" runat="server" />
<expressi9:ExpressionTextBoxValidator ID="RecipientTextBoxValidator" runat="server" ControlToValidate="recipientTextBox" />
<asp:Button ID="addRecipientButton" runat="server" />
<input type="hidden" id="hiddenRecipientValue" runat="server" />
<asp:CustomValidator ID="cvGvRecipients" ErrorMessage="The message recipient is required." OnServerValidate="OnGridViewEmptyValidate" runat="server" />
<asp:CustomValidator ID="cvUniqueRecipients" OnServerValidate="OnUniqueRecipientValidate" runat="server" />
