<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Statistics.StatisticCreationMethod, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:Label ID="lblSelectStatistic" runat="server" />
<asp:RadioButton ID="rbCreateNew" runat="server" GroupName="StatisticCreationMethod" Checked="true" AutoPostBack="true" OnCheckedChanged="rbStatisticCreationMethod_CheckedChanged" />
<asp:Label ID="lblCreateNew" runat="server" />
<asp:Label ID="lblCreateNewInstruction" runat="server" />
<asp:RadioButton ID="rbDuplicateExisting" runat="server" GroupName="StatisticCreationMethod" AutoPostBack="true" OnCheckedChanged="rbStatisticCreationMethod_CheckedChanged" />
<asp:Label ID="lblDuplicateExisting" runat="server" />
<asp:Label ID="lblDuplicateExistingInstruction" runat="server" />
<asp:ObjectDataSource ID="odsWorkflowSpaces" runat="server" TypeName="SelleZo.Sequence.Design.Web.UI.Statistics.StatisticCreationMethod, SelleZo.Sequence.Design" SelectMethod="LoadWorkflowSpaces" />
<asp:ObjectDataSource ID="odsWorkflows" runat="server" TypeName="SelleZo.Sequence.Design.Web.UI.Statistics.StatisticCreationMethod, SelleZo.Sequence.Design" SelectMethod="LoadWorkflows"><SelectParameters><asp:ControlParameter Name="workflowSpaceId" ControlID="cmbWorkflowSpaces" PropertyName="SelectedValue" DbType="Guid" /></SelectParameters></asp:ObjectDataSource>
<asp:ObjectDataSource ID="odsStatistics" runat="server" TypeName="SelleZo.Sequence.Design.Web.UI.Statistics.StatisticCreationMethod, SelleZo.Sequence.Design" SelectMethod="LoadStatistics"><SelectParameters><asp:ControlParameter Name="workflowId" ControlID="cmbWorkflows" PropertyName="SelectedValue" DbType="Guid" /></SelectParameters></asp:ObjectDataSource>
<asp:Panel ID="pnlDuplicateStatistic" runat="server" Visible="false"><rad:RadComboBox ID="cmbWorkflowSpaces" runat="server" DataSourceID="odsWorkflowSpaces" DataTextField="Name" DataValueField="Id" AutoPostBack="true" /><rad:RadComboBox ID="cmbWorkflows" runat="server" DataSourceID="odsWorkflows" DataTextField="Name" DataValueField="Id" AutoPostBack="true" /><rad:RadComboBox ID="cmbStatistics" runat="server" DataSourceID="odsStatistics" DataTextField="Name" DataValueField="Id" /></asp:Panel>
<asp:UpdatePanel ID="Updatepanel1" runat="server" />
<asp:UpdatePanel ID="Updatepanel2" runat="server" />
