<%@ Control Language="C#" Inherits="SelleZo.Sequence.DataStreams.Design.Views.Dashboards.ComboBoxFilterProperties, SelleZo.Sequence.DataStreams.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:Panel ID="VisualDataSource" runat="server">
<asp:DropDownList ID="VisualsDropDownList" runat="server" DataTextField="Name" DataValueField="Id" AutoPostBack="true" OnSelectedIndexChanged="OnVisualsDropDownListSelectedIndexChanged" />
<asp:RequiredFieldValidator ID="TileListValidator" ControlToValidate="VisualsDropDownList" runat="server" />
<asp:DropDownList ID="DataTextDropDownList" runat="server" DataTextField="Name" DataValueField="Name" />
<asp:RequiredFieldValidator ID="DataTextValidator" ControlToValidate="DataTextDropDownList" runat="server" />
<asp:DropDownList ID="DataValueDropDownList" runat="server" DataTextField="Name" DataValueField="Name" />
<asp:RequiredFieldValidator ID="DataValueValidator" ControlToValidate="DataValueDropDownList" runat="server" />
<asp:LinkButton ID="SwichCustomChoiceMode" runat="server" Text="Custom choices" CausesValidation="false" OnClick="OnSwichCustomChoiceModeClick" />
</asp:Panel>
<asp:Panel ID="PredefinedDataSource" runat="server">
<rad:RadGrid ID="ChoicesGrid" runat="server" OnItemDataBound="OnChoicesGridItemDataBound"><MasterTableView><Columns><rad:GridTemplateColumn><ItemTemplate><rad:RadTextBox ID="Text" runat="server" /><rad:RadTextBox ID="Value" runat="server" /><asp:Label ID="Order" runat="server" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></rad:RadGrid>
<asp:CustomValidator ID="UniqueTextValidator" runat="server" OnServerValidate="OnUniqueTextValidator" />
<asp:Button ID="UpButton" runat="server" Text="Up" CausesValidation="false" OnClick="OnUpButtonClick" />
<asp:Button ID="DownButton" runat="server" Text="Down" CausesValidation="false" OnClick="OnDownButtonClick" />
<asp:Button ID="DeleteButton" runat="server" Text="Delete" CausesValidation="false" OnClick="OnDeleteButtonClick" />
<asp:LinkButton ID="AddChoice" runat="server" Text="Add choice" CausesValidation="false" OnClick="OnAddChoiceClick" />
<asp:LinkButton ID="SwichTileDataMode" runat="server" Text="Tile data" CausesValidation="false" OnClick="OnSwichTileDataModeClick" />
</asp:Panel>
