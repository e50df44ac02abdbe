<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.DefiningAssociationKeys, SelleZo.Sequence.Extensions.Design" %>
<asp:CheckBoxList ID="KeyFieldsCheckBoxList" runat="server" />
<asp:DropDownList ID="displayFieldsDropDown" runat="server" />
