<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Deployment.MappingsWizard, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<rad:RadGrid ID="mappingsGrid" runat="server"><MasterTableView><Columns><rad:GridTemplateColumn><ItemTemplate><asp:Panel ID="pnlSource" runat="server" /><asp:Panel ID="pnlTarget" runat="server" /><asp:HiddenField ID="txtTarget" runat="server" /><asp:HiddenField ID="txtTargetId" runat="server" /><input type="button" id="btn3Dots" runat="server" /><asp:Label ID="lblType" runat="server" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></rad:RadGrid>
<asp:Label ID="lblDescription" runat="server" />
