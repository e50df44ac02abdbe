<%@ Control Language="C#" Inherits="SelleZo.Sequence.UXStudio.Views.AspMarkup.DesignerOptions.CustomDesignerSettings, SelleZo.Sequence.UXStudio" %>
<asp:Panel ID="SettingsContainer" runat="server">
<asp:CheckBox ID="AutomaticManageDataSourceCheckBox" runat="server" />
<asp:CheckBox ID="AutoRegDataManagerCheckBox" runat="server" />
<asp:CheckBox ID="ShowAdvancedPropertyGridCheckBox" runat="server" />
<asp:CheckBox ID="ShowAdvancedToolBoxCheckBox" runat="server" />
<asp:CheckBox ID="DisplayNonVisualControlsCheckBox" runat="server" />
</asp:Panel>
