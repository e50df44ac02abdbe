<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Activities.Sp.StoredProcedureActivityDefinition, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<sf:TextBox ID="ConnectionStringTextBox" runat="server" />
<sf:Button ID="ConnectionStringButton" runat="server" />
<asp:Label ID="lblSelectStoredProcedure" runat="server" />
<asp:ListBox ID="lstStoredProcedures" runat="server" />
<asp:Label ID="lblParameters" runat="server" />
<sf:Grid ID="ParametersGrid" runat="server" />
