<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Dynamic.MethodBindingEditor, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="BindingEditor" Src="~/Web/UI/Dynamic/BindingEditor.ascx" %>
<asp:Panel ID="MethodBindingPanel" runat="server" />
<asp:PlaceHolder ID="ServicesSelectionPlaceHolder" runat="server" />
<asp:DropDownList ID="ServicesDropDownList" runat="server" />
<asp:PlaceHolder ID="MethodsSelectionPlaceHolder" runat="server" />
<asp:DropDownList ID="MethodsDropDownList" runat="server" />
<asp:Label ID="DirectionLabel" runat="server" />
<uc:BindingEditor ID="BindingEditor" runat="server" />
