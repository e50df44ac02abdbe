<%@ Control Language="C#" Inherits="SelleZo.Sequence.Jobs.Design.Web.UI.CreateJobDefinition, SelleZo.Sequence.Jobs.Design" %>
<asp:ListBox ID="CommandsList" runat="server" DataTextField="Text" DataValueField="Value" AutoPostBack="true" OnSelectedIndexChanged="OnCommandListSelectedIndexChanged" />
<asp:Label ID="CommandName" runat="server" />
<asp:Label ID="CommandDescription" runat="server" />
