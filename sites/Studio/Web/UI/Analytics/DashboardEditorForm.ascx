<%@ Control Language="C#" Inherits="SelleZo.Sequence.Analytics.Design.DashboardEditorForm, SelleZo.Sequence.Analytics.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="DataColumnsEditorForm" Src="~/Web/UI/Analytics/DataColumnsEditorForm.ascx" %>
<%@ Register TagPrefix="uc" TagName="DimensionsEditorForm" Src="~/Web/UI/Analytics/DimensionsEditorForm.ascx" %>
<%@ Register TagPrefix="uc" TagName="FiltersEditorForm" Src="~/Web/UI/Analytics/FiltersEditorForm.ascx" %>
<%@ Register TagPrefix="uc" TagName="KpiEditorForm" Src="~/Web/UI/Analytics/KpiEditorForm.ascx" %>
<%@ Register TagPrefix="uc" TagName="VisualsEditorForm" Src="~/Web/UI/Analytics/VisualsEditorForm.ascx" %>
<asp:UpdatePanel ID="TabsUpdatePanel" runat="server" />
<asp:Label ID="TabStripTitleLabel" runat="server" />
<rad:RadTabStrip ID="DashboardMenuTabStrip" runat="server" MultiPageID="EditorsMultiPage" OnTabClick="OnDashboardMenuTabStripTabClick"><Tabs><rad:RadTab Text="Data View" PageViewID="DataViewPage" /><rad:RadTab Text="Filters" PageViewID="FiltersPage" /><rad:RadTab Text="Dimensions" PageViewID="DimensionsPage" /><rad:RadTab Text="KPIs" PageViewID="KpiPage" /><rad:RadTab Text="Visuals" PageViewID="VisualsPage" /></Tabs></rad:RadTabStrip>
<rad:RadMultiPage ID="EditorsMultiPage" runat="server"><PageViews>
<rad:RadPageView ID="DataViewPage" runat="server"><uc:DataColumnsEditorForm ID="DataViewEditor" runat="server" /></rad:RadPageView>
<rad:RadPageView ID="FiltersPage" runat="server"><uc:FiltersEditorForm ID="FiltersEditor" runat="server" /></rad:RadPageView>
<rad:RadPageView ID="DimensionsPage" runat="server"><uc:DimensionsEditorForm ID="DimensionsEditor" runat="server" /></rad:RadPageView>
<rad:RadPageView ID="KpiPage" runat="server"><uc:KpiEditorForm ID="KpiEditor" runat="server" /></rad:RadPageView>
<rad:RadPageView ID="VisualsPage" runat="server"><uc:VisualsEditorForm ID="VisualsEditor" runat="server" /></rad:RadPageView>
</PageViews></rad:RadMultiPage>
<asp:Button ID="DeleteButton" runat="server" Text="Delete" />
<asp:Button ID="RenameButton" runat="server" Text="Rename" OnClick="OnRenameButtonClick" />
<asp:Button ID="SaveButton" runat="server" Text="Save" OnClick="OnSaveButtonClick" />
<asp:Button ID="PublishButton" runat="server" Text="Publish" OnClick="OnPublishButtonClick" />
<asp:Button ID="PublishMRSButton" runat="server" Text="Publish to Reporting Services" OnClick="OnPublishMRSButtonClick" />
<asp:HiddenField ID="DashboardNameHidden" runat="server" />
<asp:Button ID="SaveAndExportButton" runat="server" Text="Save and Export" OnClick="OnSaveAndExportClick" />
<asp:Button ID="ExportButton" runat="server" Text="Export" OnClick="OnExportButtonClick" />
