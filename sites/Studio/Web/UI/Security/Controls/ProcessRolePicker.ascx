<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.Controls.ProcessRolePicker, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<div id="EmployeePickerDiv" runat="server"></div>
<div id="headerText" runat="server"></div>
<asp:Label ID="SearchText" runat="server" />
<rad:RadListBox ID="SourceRadListBox" runat="server" />
<div id="groupButtonSettings" runat="server"></div>
<asp:Button ID="AddGroupButton" runat="server" />
<asp:Button ID="RemoveGroupButton" runat="server" />
<asp:Label ID="SelectedWorkflowsLabel" runat="server" />
<rad:RadListBox ID="DestinationRadListBox" runat="server" />
