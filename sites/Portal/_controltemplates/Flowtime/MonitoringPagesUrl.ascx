<%@ Control Language="C#" Inherits="SelleZo.Sequence.Flowtime.SharePoint.Editors.MonitoringPagesUrl, SelleZo.Sequence.Flowtime.SharePoint" %>
<asp:UpdatePanel ID="updatePanel1" runat="server"><ContentTemplate>
<asp:DataGrid ID="monitoringUrlsDataGrid" runat="server" AutoGenerateColumns="false" OnItemDataBound="OnMonitoringUrlsItemDataBound" OnItemCommand="OnMonitoringUrlsItemCommand">
<Columns>
<asp:TemplateColumn><ItemTemplate><asp:DropDownList ID="workspaceDropDownList" runat="server" /></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn><ItemTemplate><asp:TextBox ID="pageUrlTextBox" runat="server" /></ItemTemplate></asp:TemplateColumn>
<asp:ButtonColumn CommandName="Delete" ButtonType="LinkButton" />
</Columns>
</asp:DataGrid>
<asp:Button ID="addButton" runat="server" OnClick="OnAddButtonClick" />
</ContentTemplate></asp:UpdatePanel>
