<%@ Control Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.VisualsEditorForm, SelleZo.Sequence.Analytics.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="VisualEditorForm" Src="~/Web/UI/Analytics/VisualEditorForm.ascx" %>
<rad:RadGrid ID="VisualsGrid" runat="server"><MasterTableView><Columns><rad:GridTemplateColumn><ItemTemplate><asp:Literal ID="TypeLiteral" runat="server" /></ItemTemplate></rad:GridTemplateColumn><rad:GridButtonColumn UniqueName="DeleteColumn" ButtonType="ImageButton" CommandName="Delete" /></Columns></MasterTableView></rad:RadGrid>
<uc:VisualEditorForm ID="VisualEditorForm" runat="server" />
