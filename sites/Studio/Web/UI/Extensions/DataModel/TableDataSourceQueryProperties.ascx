<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.TableDataSourceQueryProperties, SelleZo.Sequence.Extensions.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:RadioButtonList ID="TableTypeRadioButtonList" runat="server" />
<rad:RadListBox ID="CurrentWorkflowListBox" runat="server" />
<asp:HiddenField ID="CurrentSelectedActivityQueryHiddenField" runat="server" />
<asp:Button ID="RefreshCurrentSelectedActivityQueryButton" runat="server" />
<asp:TextBox ID="SelectedTableTextBox" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="SelectedTableTextBox" />
<asp:TextBox ID="AliasTextBox" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="AliasTextBox" />
<asp:CustomValidator ID="CustomValidator1" runat="server" />
<asp:CustomValidator ID="CustomValidator2" runat="server" />
<asp:TextBox ID="FieldNameTextBox" runat="server" />
<asp:TextBox ID="FieldValueTextBox" runat="server" />
<asp:Button ID="KeyValueButton" runat="server" />
<asp:TextBox ID="SecondaryFieldNameTextBox" runat="server" />
<asp:TextBox ID="SecondaryFieldValueTextBox" runat="server" />
<asp:Button ID="SecondaryKeyValueButton" runat="server" />
<asp:TextBox ID="ConnectionStringTextBox" runat="server" />
<asp:Button ID="ConnectionStringButton" runat="server" />
