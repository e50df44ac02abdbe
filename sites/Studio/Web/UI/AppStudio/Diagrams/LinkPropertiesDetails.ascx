<%@ Control Language="C#" Inherits="SelleZo.Sequence.AppStudio.Diagrams.LinkPropertiesDetails, SelleZo.Sequence.AppStudio" %>
<asp:RadioButton ID="rdoSuccess" runat="server" />
<asp:Label ID="lblOnSuccess" runat="server" />
<asp:RadioButton ID="rdoFailure" runat="server" />
<asp:Label ID="lblOnFailure" runat="server" />
