<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Modules.WorkFlow.Monitoring_Module.AddMonitoringParams, SelleZo.Sequence.Studio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<html>
<head runat="server"></head>
<body id="body" runat="server">
<form id="form1" runat="server">
<table>
<tr><td id="spSetting" runat="server"></td><td id="selectSp" runat="server"></td><td id="prmSp" runat="server"></td><td id="ExprErr" runat="server"></td><td id="tableBottom" runat="server"></td></tr>
</table>
<sd:GridView ID="gvParameters" runat="server" OnRowDataBound="gvParameters_OnRowDataBound"><Columns><asp:TemplateField><ItemTemplate><asp:Label ID="lblName" runat="server" /><asp:Label ID="lblType" runat="server" /><asp:DropDownList ID="ddFieldType" runat="server" /><asp:Label ID="lblSource" runat="server" /><asp:Label ID="lblDisplay" runat="server" /><asp:TextBox ID="txtDefault" runat="server" /><asp:DropDownList ID="ddDefault" runat="server" /><asp:CheckBox ID="chkDefault" runat="server" /><asp:CheckBox ID="chkShow" runat="server" /><asp:TextBox ID="txtCaption" runat="server" /><input type="button" id="btnCaption" runat="server" /><input type="button" id="btnChangeSource" runat="server" /></ItemTemplate></asp:TemplateField></Columns></sd:GridView>
<asp:HiddenField ID="captionHiddenField" runat="server" />
<asp:ListBox ID="lstStoredProcedures" runat="server" />
<div id="divScroll" runat="server"></div>
<input type="button" id="btnRef" runat="server" />
<asp:Button ID="btnValidation" runat="server" OnClick="btnValidation_Click" />
<input type="button" id="btnCancel" runat="server" />
<asp:Button ID="btnNext" runat="server" OnClick="btnNext_Click" />
<input type="hidden" id="hParameters" runat="server" />
<input type="hidden" id="hParam" runat="server" />
<input type="hidden" id="hType" runat="server" />
<input type="hidden" id="hDefault" runat="server" />
<input type="hidden" id="hTypeVal" runat="server" />
<input type="hidden" id="hDisplay" runat="server" />
<input type="hidden" id="hvalid" runat="server" />
<input type="hidden" id="hShow" runat="server" />
<input type="hidden" id="hSource" runat="server" />
<input type="hidden" id="hCaption" runat="server" />
</form>
</body>
</html>
