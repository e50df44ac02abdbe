<%@ Control Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.DataColumnsEditorForm, SelleZo.Sequence.Analytics.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="DataColumnsExpressionTree" Src="~/Web/UI/Analytics/Editors/DataColumnsExpressionTree.ascx" %>
<rad:RadGrid ID="DataColumnsGrid" runat="server"><MasterTableView><Columns><rad:GridTemplateColumn><ItemTemplate><asp:CheckBox ID="VisibleCheckBox" runat="server" /><asp:CustomValidator ID="VisibleCheckBoxInUseValidator" runat="server" /></ItemTemplate></rad:GridTemplateColumn><rad:GridBoundColumn UniqueName="CaptionColumn" DataField="Caption" /><rad:GridButtonColumn UniqueName="DeleteColumn" ButtonType="ImageButton" CommandName="Delete" /></Columns></MasterTableView></rad:RadGrid>
<uc:DataColumnsExpressionTree ID="DataViewExpressionTree" runat="server" />
<asp:UpdatePanel ID="DataViewUpdatePanel" runat="server" />
