<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Solutions.SolutionViewsEditor, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<rad:RadGrid ID="ViewsGrid" runat="server"><MasterTableView><Columns><rad:GridTemplateColumn><ItemTemplate><asp:TextBox ID="NameTextBox" runat="server" /><asp:TextBox ID="VirtualPathTextBox" runat="server" /><asp:CustomValidator ID="UrlIsRelativePathValidator" runat="server" /><asp:CustomValidator ID="UrlIsOfUserControlValidator" runat="server" /><asp:Button ID="VirtualPathOpenSelectorButton" runat="server" /><asp:HiddenField ID="VirtualPathHidden" runat="server" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></rad:RadGrid>
<asp:UpdatePanel ID="SolutionViewsUpdatePanel" runat="server" />
<asp:CustomValidator ID="UniqueViewNameValidator" runat="server" />
<sd:ValidationSummary ID="PageValidationSummary" runat="server" />
<asp:LinkButton ID="AddNewViewLinkButton" runat="server" />
