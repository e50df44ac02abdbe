<%@ Page Language="C#" Inherits="SelleZo.Sequence.HotOperations.Web.Error, SelleZo.Sequence.HotOperations.Web" %>
<asp:Content ContentPlaceHolderID="Content" runat="server">
<asp:Label ID="ErrorLabel" runat="server" />
<asp:HyperLink ID="FlowtimeLink" runat="server" NavigateUrl="~/Default.aspx" />
</asp:Content>
