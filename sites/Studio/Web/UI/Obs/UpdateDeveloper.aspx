<%@ Page Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Obs.UpdateDeveloper, SelleZo.Sequence.Design" MasterPageFile="~/Web/UI/Tables/TableUpdatePage.master" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<%@ Register TagPrefix="sx" Namespace="SelleZo.Sequence.Web.UI" Assembly="SelleZo.Sequence.Extensions" %>
<asp:Content ContentPlaceHolderID="titleHolder" runat="server">
<asp:Label ID="lblTableName" runat="server" />
<sx:DataManagerControl ID="dmDataManager" runat="server" OnDataContextManagerCreating="OnDataContextManagerCreating" />
<asp:Label ID="lblDeveloper" runat="server" />
<sf:ComboBox ID="cmbDeveloper" runat="server" />
<asp:RequiredFieldValidator ID="rfvDeveloper" ControlToValidate="cmbDeveloper" runat="server" />
<sf:DataSource ID="dsDevelopers" runat="server" />
</asp:Content>
