<%@ Control Language="C#" Inherits="SelleZo.Sequence.HotOperations.Design.Web.UI.Activities.DynamicTask.DynamicTaskActivityEditor, SelleZo.Sequence.HotOperations.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="DynamicTaskActivityDetails" Src="~/Web/UI/HotOperations/Activities/DynamicTask/DynamicTaskActivityDetails.ascx" %>
<%@ Register TagPrefix="uc" TagName="DynamicTaskActivityRolesEditor" Src="~/Web/UI/HotOperations/Activities/DynamicTask/DynamicTaskActivityRolesEditor.ascx" %>
<asp:MultiView ID="DynamicTaskView" runat="server">
<asp:View ID="DetailsStep" runat="server"><uc:DynamicTaskActivityDetails ID="dynamicTaskActivityDetails" runat="server" /></asp:View>
<asp:View ID="RolesStep" runat="server"><uc:DynamicTaskActivityRolesEditor ID="rolesEditor" runat="server" /></asp:View>
</asp:MultiView>
<sd:TabStrip ID="Tabs" runat="server">
<sd:TabStripItem ID="detailsTab" runat="server" />
<sd:TabStripItem ID="rolesTab" runat="server" />
</sd:TabStrip>
