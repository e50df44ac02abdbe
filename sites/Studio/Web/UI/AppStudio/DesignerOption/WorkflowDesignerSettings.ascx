<%@ Control Language="C#" Inherits="SelleZo.Sequence.AppStudio.DesignerOption.WorkflowDesignerSettings, SelleZo.Sequence.AppStudio" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<sf:Grid ID="CategoriesGrid" runat="server"><MasterTableView><Columns><rad:GridTemplateColumn><ItemTemplate><asp:Label ID="lblName" runat="server" /><asp:CheckBox ID="chkVisible" runat="server" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></sf:Grid>
<asp:Panel ID="SettingsContainer" runat="server" />
<asp:CheckBox ID="ShowAdvancedPropertyGridCheckBox" runat="server" />
<asp:CheckBox ID="DisplayCommentsCheckBox" runat="server" />
<asp:CheckBox ID="DisplayActivityDescriptionsCheckBox" runat="server" />
<asp:CheckBox ID="DisplaySwimlanesCheckBox" runat="server" />
<asp:CheckBox ID="DisplayLabelsCheckBox" runat="server" />
<asp:CheckBox ID="ShowGridLinesCheckBox" runat="server" />
<asp:Panel ID="CategorySettingsContainer" runat="server" />
