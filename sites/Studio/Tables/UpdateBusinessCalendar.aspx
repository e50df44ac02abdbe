<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.UpdateBusinessCalendar, SelleZo.Sequence.Studio" MasterPageFile="~/Tables/TableUpdatePage.Master" %>
<%@ Register TagPrefix="uc" TagName="BusinessCalendarEditor" Src="~/Web/UI/Globalization/BusinessCalendarEditor.ascx" %>
<%@ Register TagPrefix="uc" TagName="BusinessCalendarRecurrenceRuleList" Src="~/Web/UI/Globalization/BusinessCalendarRecurrenceRuleList.ascx" %>
<asp:Content ContentPlaceHolderID="titleHolder" runat="server">
<asp:Label ID="lblTableName" runat="server" />
<uc:BusinessCalendarEditor ID="BusinessCalendarEditorControl" runat="server" />
<uc:BusinessCalendarRecurrenceRuleList ID="BusinessCalendarRecurrenceRuleListControl" runat="server" />
</asp:Content>
