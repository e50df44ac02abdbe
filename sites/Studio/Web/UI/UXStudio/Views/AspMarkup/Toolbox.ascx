<%@ Control Language="C#" Inherits="SelleZo.Sequence.UXStudio.Views.AspMarkup.Toolbox, SelleZo.Sequence.UXStudio" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<sd:Toolbox ID="ToolboxControl" runat="server" />
