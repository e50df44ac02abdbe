<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.MonitorWizardNew, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body id="body" runat="server">
<form id="formMonitoring" runat="server">
<table>
<tr><td id="first" runat="server"></td></tr>
</table>
<asp:Label ID="lblHeader" runat="server" />
<asp:Label ID="lblName" runat="server" />
<asp:TextBox ID="txtName" runat="server" />
<input type="button" id="btnChooseText" runat="server" />
<asp:Label ID="lblMonitorDes" runat="server" />
<textarea id="txtdesc" runat="server"></textarea>
<asp:Label ID="lblShowdesc" runat="server" />
<input type="checkbox" id="CkbShowDesc" runat="server" />
<asp:Label ID="LabelWFTemplate" runat="server" />
<asp:DropDownList ID="ddlMonitor" runat="server" />
<asp:Label ID="lblShowWorkflow" runat="server" />
<asp:CheckBox ID="ckShowWf" runat="server" />
<asp:Label ID="LabelSPName" runat="server" />
<asp:Label ID="lblStatistics" runat="server" />
<input type="radio" id="rbStatistics" runat="server" />
<asp:Label ID="lblStoredProcedure" runat="server" />
<input type="radio" id="rbStoredProcedure" runat="server" />
<asp:DropDownList ID="lbxStatistics" runat="server" />
<asp:TextBox ID="txtSPName" runat="server" />
<input type="button" id="btnChooseSP" runat="server" />
<asp:Label ID="lblType" runat="server" />
<asp:DropDownList ID="ddlType" runat="server" />
<input type="button" id="btnChooseColor" runat="server" />
<asp:Label ID="lblIndicators" runat="server" />
<asp:DropDownList ID="ddlIndicators" runat="server" />
<asp:Label ID="lblInvestigate" runat="server" />
<asp:TextBox ID="txtInvestigate" runat="server" />
<asp:Label ID="lblTrends" runat="server" />
<asp:TextBox ID="txtTrends" runat="server" />
<asp:Label ID="lblDrillDown" runat="server" />
<asp:TextBox ID="txtDrillDown" runat="server" />
<asp:Label ID="lblPalette" runat="server" />
<asp:DropDownList ID="ddlPalettes" runat="server" DataTextField="Name" DataValueField="Id" />
<sd:HelpLinkButton ID="helpLinkButton" runat="server" />
<asp:Button ID="btnCreate" runat="server" OnClick="Save" />
<input type="button" id="btnCancel" runat="server" />
<input type="reset" id="btnReset" runat="server" />
<input type="hidden" id="hStatistic" runat="server" />
<input type="hidden" id="hType" runat="server" />
<input type="hidden" id="hiddenRbstatistic" runat="server" />
<input type="hidden" id="xmlCaption" runat="server" />
</form>
</body>
</html>
