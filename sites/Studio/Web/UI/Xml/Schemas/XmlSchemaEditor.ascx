<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Xml.Schemas.XmlSchemaEditor, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="schemas15" Namespace="SelleZo.Sequence.Design.Web.UI.Xml.Schemas" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="sd" Namespace="SelleZo.Sequence.Design.Web.UI.WebControls" Assembly="SelleZo.Sequence.Design" %>
<asp:Button ID="RefreshTreeView" runat="server" />
<asp:Panel ID="XmlSchemaEditorPanel" runat="server" />
<schemas15:XmlSchemaTreeToolbar ID="XmlShemaTreeToolBar" runat="server" />
<schemas15:XmlSchemaTreeView ID="XmlSchemaTree" runat="server" />
<sd:PropertyGrid ID="XmlShemaTreeNodePropertyGrid" runat="server" />
