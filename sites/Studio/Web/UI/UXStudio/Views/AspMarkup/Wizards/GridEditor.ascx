<%@ Control Language="C#" Inherits="SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.GridEditor, SelleZo.Sequence.UXStudio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="GridColumnsEditor" Src="~/Web/UI/UXStudio/Views/AspMarkup/Wizards/GridColumnsEditor.ascx" %>
<asp:Panel ID="panelTabsHolder" runat="server"><sd:TabStrip ID="tabs" runat="server"><sd:TabStripItem ID="tabColumns" runat="server" /></sd:TabStrip></asp:Panel>
<asp:Label ID="Label1" runat="server" />
<asp:MultiView ID="GridView" runat="server" ActiveViewIndex="0">
<asp:View ID="ColumnsStep" runat="server"><uc:GridColumnsEditor ID="columnsEditor" runat="server" /></asp:View>
</asp:MultiView>
