<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.Activities.Common.FormTabsDetails, SelleZo.Sequence.Extensions.Design" %>
<asp:ListBox ID="activitiesListBox" runat="server" />
<asp:Button ID="addTabButton" runat="server" Text="&gt;" OnClick="AddTabButtonClick" />
<asp:Button ID="removeTabButton" runat="server" Text="&lt;" OnClick="RemoveTabButtonClick" />
<asp:ListBox ID="selectedActivitiesListBox" runat="server" />
