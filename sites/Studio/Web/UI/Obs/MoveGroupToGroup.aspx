<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Obs.MoveGroupToGroup, SelleZo.Sequence.Design" MasterPageFile="~/Web/UI/Masters/ObsMaster.master" %>
<%@ Register TagPrefix="obs12" Namespace="SelleZo.Sequence.Design.Web.UI.Obs" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<asp:Content ContentPlaceHolderID="content" runat="server">
<obs12:OrganizationTree ID="organizationTree" runat="server" />
<sf:Button ID="OkButton" runat="server" OnClick="OkButton_Click" />
<input type="button" id="btnCancel" runat="server" />
<asp:HiddenField ID="SelectedOrganizationIdHiddenField" runat="server" />
</asp:Content>
