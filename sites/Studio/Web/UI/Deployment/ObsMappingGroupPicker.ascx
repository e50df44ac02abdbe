<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Deployment.ObsMappingGroupPicker, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="obs12" Namespace="SelleZo.Sequence.Design.Web.UI.Obs" Assembly="SelleZo.Sequence.Design" %>
<obs12:ObsTree ID="ObsTree" runat="server" />
<asp:TextBox ID="groupNameTextBox" runat="server" />
<asp:HiddenField ID="groupIdHidden" runat="server" />
<asp:HiddenField ID="groupPathHidden" runat="server" />
<asp:CustomValidator ID="GroupSelectedValidator" runat="server" ErrorMessage="Select a group." OnServerValidate="GroupSelectedValidatorServerValidate" />
