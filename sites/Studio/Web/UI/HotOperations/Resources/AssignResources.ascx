<%@ Control Language="C#" Inherits="SelleZo.Sequence.HotOperations.Design.Web.UI.Resources.AssignResources, SelleZo.Sequence.HotOperations.Design" %>
<%@ Register TagPrefix="obs9" Namespace="SelleZo.Sequence.Design.Web.UI.Obs" Assembly="SelleZo.Sequence.Design" %>
<obs9:ObsTree ID="ObsTree" runat="server" />
<asp:TextBox ID="groupNameTextBox" runat="server" />
<asp:HiddenField ID="groupIdHidden" runat="server" />
<asp:HiddenField ID="GroupNameHidden" runat="server" />
<asp:CustomValidator ID="GroupSelectedValidator" runat="server" OnServerValidate="GroupSelectedValidatorServerValidate" />
