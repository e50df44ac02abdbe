<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.SequencePage, SelleZo.Sequence.Design" MasterPageFile="~/Web/UI/Masters/Wizard.master" %>
<%@ Register TagPrefix="uc" TagName="RoleAssignmentsContainer" Src="~/Web/UI/Security/RoleAssignmentsContainer.ascx" %>
<asp:Content ContentPlaceHolderID="wh" runat="server">
<uc:RoleAssignmentsContainer ID="RoleAssignmentsContainer" runat="server" />
</asp:Content>
