<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Externals.ExternalAssembliesList, SelleZo.Sequence.Design" %>
<asp:HiddenField ID="NewExternalAssemblyHiddenField" runat="server" />
<asp:ListBox ID="ExternalAssembliesDropDownList" runat="server" />
<asp:Button ID="AddButton" runat="server" />
<asp:Button ID="EditButton" runat="server" />
<asp:Button ID="RemoveButton" runat="server" />
<asp:Button ID="RefreshButton" runat="server" />
