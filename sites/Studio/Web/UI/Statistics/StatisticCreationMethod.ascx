<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Statistics.StatisticCreationMethod, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:Label ID="lblSelectStatistic" runat="server" />
<asp:RadioButton ID="rbCreateNew" runat="server" />
<asp:Label ID="lblCreateNew" runat="server" />
<asp:Label ID="lblCreateNewInstruction" runat="server" />
<asp:RadioButton ID="rbDuplicateExisting" runat="server" />
<asp:Label ID="lblDuplicateExisting" runat="server" />
<asp:Label ID="lblDuplicateExistingInstruction" runat="server" />
<asp:Panel ID="pnlDuplicateStatistic" runat="server" />
<rad:RadComboBox ID="cmbWorkflowSpaces" runat="server" />
<asp:UpdatePanel ID="Updatepanel1" runat="server" />
<rad:RadComboBox ID="cmbWorkflows" runat="server" />
<asp:UpdatePanel ID="Updatepanel2" runat="server" />
<rad:RadComboBox ID="cmbStatistics" runat="server" />
<asp:ObjectDataSource ID="odsWorkflowSpaces" runat="server" />
<asp:ObjectDataSource ID="odsWorkflows" runat="server" />
<asp:ObjectDataSource ID="odsStatistics" runat="server" />
