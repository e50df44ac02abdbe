<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Solutions.SolutionViewsEditor, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<asp:UpdatePanel ID="SolutionViewsUpdatePanel" runat="server" />
<rad:RadGrid ID="ViewsGrid" runat="server" />
<asp:CustomValidator ID="UniqueViewNameValidator" runat="server" />
<sd:ValidationSummary ID="PageValidationSummary" runat="server" />
<asp:LinkButton ID="AddNewViewLinkButton" runat="server" />
