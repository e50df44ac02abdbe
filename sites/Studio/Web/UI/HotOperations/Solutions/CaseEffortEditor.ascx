<%@ Control Language="C#" Inherits="SelleZo.Sequence.HotOperations.Design.Web.UI.Solutions.CaseEffortEditor, SelleZo.Sequence.HotOperations.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:Label ID="EffortLabel" runat="server" />
<asp:Label ID="EffortLabelExplain" runat="server" />
<rad:RadNumericTextBox ID="EffortTextBox" runat="server" />
