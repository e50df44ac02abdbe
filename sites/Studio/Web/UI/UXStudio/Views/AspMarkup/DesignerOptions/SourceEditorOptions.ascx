<%@ Control Language="C#" Inherits="SelleZo.Sequence.UXStudio.Views.AspMarkup.DesignerOptions.SourceEditorOptions, SelleZo.Sequence.UXStudio" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:CheckBox ID="HighlightCurrentLineCheckBox" runat="server" />
<asp:CheckBox ID="HighlightMatchingTagCheckBox" runat="server" />
<asp:CheckBox ID="ShowLineNumbersCheckBox" runat="server" />
<asp:CheckBox ID="InsertAttributeValuesQuotesWhenTypingCheckBox" runat="server" />
<asp:CheckBox ID="CompletionEnabledCheckBox" runat="server" AutoPostBack="true" OnCheckedChanged="OnCompletionEnabledCheckBoxCheckedChanged" />
<asp:CheckBox ID="AutoListMembersCheckBox" runat="server" />
<rad:RadComboBox ID="FontComboBox" runat="server" EnableLoadOnDemand="true" OnItemsRequested="FontComboBox_ItemsRequested" />
<rad:RadComboBox ID="FontSizeComboBox" runat="server" />
