<%@ Control Language="C#" Inherits="SelleZo.Sequence.Jobs.Design.Web.UI.CommandDesignerView, SelleZo.Sequence.Jobs.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<sd:PropertyGrid ID="CommandPropertyGrid" runat="server" />
