<%@ Control Language="C#" Inherits="SelleZo.Sequence.Net.Email.Design.Web.UI.Activities.EmailActivityDetails, SelleZo.Sequence.Net.Email.Design" %>
<%@ Register TagPrefix="em" Namespace="SelleZo.Sequence.Net.Email.Design.Web.UI" Assembly="SelleZo.Sequence.Net.Email.Design" %>
<em:EmailEditor ID="EmailEditor" runat="server" />
