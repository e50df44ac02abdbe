<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.ODataServicesEditor, SelleZo.Sequence.Extensions.Design" %>
<asp:CheckBox ID="DataServiceEnabledCheckBox" runat="server" />
