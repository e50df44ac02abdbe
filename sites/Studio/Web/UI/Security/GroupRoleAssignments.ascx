<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Security.GroupRoleAssignments, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="obs12" Namespace="SelleZo.Sequence.Design.Web.UI.Obs" Assembly="SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<%@ Register TagPrefix="sf" Namespace="SelleZo.Sequence.Forms.Web.UI.Controls" Assembly="SelleZo.Sequence.Forms.Web.v8" %>
<%@ Register TagPrefix="sx" Namespace="SelleZo.Sequence.Web.UI" Assembly="SelleZo.Sequence.Extensions" %>
<sf:Grid ID="GroupGrid" runat="server" OnItemDataBound="GroupGrid_ItemDataBound" OnDataBound="GroupGrid_DataBound" OnDeleteCommand="GroupGrid_DeleteCommand"><MasterTableView DataKeyNames="Id"><Columns><rad:GridTemplateColumn><ItemTemplate><sf:Label ID="NameLabel" runat="server" /><sf:Label ID="PathLabel" runat="server" /><sf:CheckBox ID="IncludeChildrenCheckBox" runat="server" AutoPostBack="true" OnCheckedChanged="IncludeChildrenCheckBox_CheckedChanged" /><sf:ComboBox ID="RolesInGroupComboBox" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RolesInGroupComboBox_SelectedIndexChanged" /><asp:ImageButton ID="DeleteImageButton" runat="server" CommandName="Delete" /><asp:CustomValidator ID="RolesInGroupCustomValidator" ControlToValidate="RolesInGroupComboBox" runat="server" OnServerValidate="RolesInGroupCustomValidator_ServerValidate" /><asp:ValidationSummary ID="RolesInGroupValidationSummary" runat="server" /></ItemTemplate></rad:GridTemplateColumn></Columns></MasterTableView></sf:Grid>
<obs12:ObsGroupPicker ID="GroupSearchTextBox" runat="server" OnGroupFound="GroupSearchTextBox_GroupFound" />
<asp:UpdatePanel ID="updatePanel" runat="server" />
<sx:DataManagerControlProxy ID="dmManagerProxy" runat="server" />
<sf:DataSource ID="RolesDataSource" runat="server" OnContextCreating="DataSource_ContextCreating" />
