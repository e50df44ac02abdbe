<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.AddDeveloper, SelleZo.Sequence.Studio" MasterPageFile="~/Tables/TableAddPage.Master" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<%@ Register TagPrefix="sx" Namespace="SelleZo.Sequence.Web.UI" Assembly="SelleZo.Sequence.Extensions" %>
<asp:Content ContentPlaceHolderID="titleHolder" runat="server">
<asp:ScriptManager ID="PageScriptManager" runat="server" />
<div id="body" runat="server"></div>
<form id="AddForm" runat="server"></form>
<sx:DataManagerControl ID="dmDataManager" runat="server" OnDataContextManagerCreating="OnDataContextManagerCreating" />
<asp:Label ID="lblTableName" runat="server" />
<asp:Label ID="lblDeveloper" runat="server" />
<asp:Label ID="lblReq1" runat="server" />
<sf:ComboBox ID="cmbDeveloper" runat="server" />
<asp:RequiredFieldValidator ID="rfvDeveloper" runat="server" ControlToValidate="cmbDeveloper" />
<sf:DataSource ID="dsDevelopers" runat="server" />
</asp:Content>
