<%@ Control Language="C#" Inherits="SelleZo.Sequence.Jobs.Design.Web.UI.JobDefinitionEditor, SelleZo.Sequence.Jobs.Design" %>
<%@ Register TagPrefix="sj" TagName="JobDefinitionSettingsEditor" Src="~/Web/UI/Jobs/JobDefinitionSettingsEditor.ascx" %>
<%@ Register TagPrefix="sj" TagName="JobDefinitionTriggerEditor" Src="~/Web/UI/Jobs/JobDefinitionTriggerEditor.ascx" %>
<asp:TextBox ID="JobNameTextBox" runat="server" />
<asp:DropDownList ID="JobHostDropDownList" runat="server" />
<asp:DropDownList ID="CommandTypeDropDownList" runat="server" AutoPostBack="true" />
<asp:PlaceHolder ID="CommandViewPlaceHolder" runat="server" />
<sj:JobDefinitionSettingsEditor ID="SettingsEditor" runat="server" />
<sj:JobDefinitionTriggerEditor ID="TriggerEditor" runat="server" />
