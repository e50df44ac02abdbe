<%@ Page Language="C#" Inherits="SelleZo.Sequence.Studio.Tables.Variables, SelleZo.Sequence.Studio" MasterPageFile="~/Tables/QueryDataViewMaster.master" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<%@ Register TagPrefix="sx" Namespace="SelleZo.Sequence.Web.UI" Assembly="SelleZo.Sequence.Extensions" %>
<asp:Content ContentPlaceHolderID="Content" runat="server">
<sx:DataManagerControl ID="dmDataManager" runat="server" />
<sf:DataSource ID="dsTableDataSource" runat="server" />
</asp:Content>
