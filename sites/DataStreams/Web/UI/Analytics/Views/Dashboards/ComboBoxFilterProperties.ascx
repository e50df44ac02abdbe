<%@ Control Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Dashboards.ComboBoxFilterProperties, SelleZo.Sequence.DataStreams.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<rad:RadGrid ID="ChoicesGrid" runat="server"><MasterTableView><Columns><rad:GridTemplateColumn><ItemTemplate><rad:RadTextBox ID="Text" runat="server" /><rad:RadTextBox ID="Value" runat="server" /><asp:Label ID="Order" runat="server" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></rad:RadGrid>
<asp:Panel ID="VisualDataSource" runat="server" />
<asp:DropDownList ID="VisualsDropDownList" runat="server" />
<asp:RequiredFieldValidator ID="TileListValidator" ControlToValidate="VisualsDropDownList" runat="server" />
<asp:DropDownList ID="DataTextDropDownList" runat="server" />
<asp:RequiredFieldValidator ID="DataTextValidator" ControlToValidate="DataTextDropDownList" runat="server" />
<asp:DropDownList ID="DataValueDropDownList" runat="server" />
<asp:RequiredFieldValidator ID="DataValueValidator" ControlToValidate="DataValueDropDownList" runat="server" />
<asp:LinkButton ID="SwichCustomChoiceMode" runat="server" />
<asp:Panel ID="PredefinedDataSource" runat="server" />
<asp:CustomValidator ID="UniqueTextValidator" runat="server" />
<asp:Button ID="UpButton" runat="server" />
<asp:Button ID="DownButton" runat="server" />
<asp:Button ID="DeleteButton" runat="server" />
<asp:LinkButton ID="AddChoice" runat="server" />
<asp:LinkButton ID="SwichTileDataMode" runat="server" />
