<%@ Page Language="C#" Inherits="SelleZo.Sequence.Runtime.Web.UI.Pages.Default, SelleZo.Sequence.Runtime.Web.UI" %>
<%@ Register TagPrefix="ft" TagName="MostlyUsedProcessesControl" Src="~/_controltemplates/Flowtime/MostlyUsedProcessesControl.ascx" %>
<%@ Register TagPrefix="ft" TagName="CategoriesControl" Src="~/_controltemplates/Flowtime/CategoriesControl.ascx" %>
<asp:Content ContentPlaceHolderID="Content" runat="server">
<ft:MostlyUsedProcessesControl ID="MostlyUsedProcessesControl" runat="server" />
<ft:CategoriesControl ID="CategoriesControl" runat="server" />
</asp:Content>
