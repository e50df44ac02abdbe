<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.Sp.StoredProcedureActivityOptions, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<rad:RadNumericTextBox ID="NumberOfRetriesTextBox" runat="server" />
<asp:RequiredFieldValidator ID="NumberOfRetriesRequired" ControlToValidate="NumberOfRetriesTextBox" runat="server" />
<rad:RadNumericTextBox ID="IntervalTextBox" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" ControlToValidate="IntervalTextBox" runat="server" />
<rad:RadNumericTextBox ID="TimeOutTextBox" runat="server" />
<asp:CustomValidator ID="SPActivityOptionsValidator" runat="server" />
