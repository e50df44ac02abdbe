<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Statistics.StatisticDetails, SelleZo.Sequence.Design" %>
<asp:Label ID="lblName" runat="server" />
<asp:TextBox ID="txtName" runat="server" />
<asp:RequiredFieldValidator ID="rfvName" ControlToValidate="txtName" runat="server" />
<asp:CustomValidator ID="cvName" runat="server" ControlToValidate="txtName" ErrorMessage="The workflow has a statistic of this name." OnServerValidate="cvName_ServerValidate" />
<asp:Label ID="lblDescription" runat="server" />
<asp:Label ID="lblDescriptionInstruction" runat="server" />
<asp:TextBox ID="txtDescription" runat="server" />
<asp:Label ID="lblHistoryInterval" runat="server" />
<asp:Label ID="lblComment" runat="server" />
<asp:DropDownList ID="cmbHistoryInterval" runat="server" />
