<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.OrgTree.MoveGroupToGroup, SelleZo.Sequence.Studio" MasterPageFile="~/ObsMaster.Master" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<%@ Register TagPrefix="st" Namespace="SelleZo.Sequence.Studio.Controls" Assembly="SelleZo.Sequence.Studio" %>
<asp:Content ContentPlaceHolderID="content" runat="server">
<st:OrganizationTree ID="organizationTree" runat="server" />
<sf:Button ID="OkButton" runat="server" OnClick="OkButton_Click" />
<input type="button" id="btnCancel" runat="server" />
<asp:HiddenField ID="SelectedOrganizationIdHiddenField" runat="server" />
</asp:Content>
