<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.Forms.Activities.FormDetails, SelleZo.Sequence.Extensions.Design" %>
<%@ Register TagPrefix="rad" Namespace="SelleZo.Rad.Web.UI" Assembly="SelleZo.Rad.Web.UI" %>
<asp:Label ID="Label3" runat="server" />
<asp:RadioButton ID="NewFormRadioButton" runat="server" GroupName="FormCreationMethod" AutoPostBack="true" OnCheckedChanged="OnFormCreationMethodChanged" />
<asp:Label ID="Label5" runat="server" />
<asp:Label ID="Label7" runat="server" />
<asp:RadioButton ID="UseExFormRadioButton" runat="server" GroupName="FormCreationMethod" AutoPostBack="true" OnCheckedChanged="OnFormCreationMethodChanged" />
<asp:Label ID="Label6" runat="server" />
<asp:Label ID="Label8" runat="server" />
<asp:RadioButton ID="DuplicateFormRadioButton" runat="server" GroupName="FormCreationMethod" AutoPostBack="true" OnCheckedChanged="OnFormCreationMethodChanged" />
<asp:Label ID="Label9" runat="server" />
<asp:Label ID="Label10" runat="server" />
<asp:Panel ID="NewFormPanel" runat="server" />
<asp:RadioButton ID="FirstViewRadioButton" runat="server" />
<asp:Label ID="Label12" runat="server" />
<asp:Label ID="Label13" runat="server" />
<asp:RadioButton ID="FirstDataRadioButton" runat="server" />
<asp:Label ID="Label2" runat="server" />
<asp:Label ID="Label4" runat="server" />
<asp:Panel ID="fastTrackWrapper" runat="server" />
<asp:CheckBox ID="fastTrackChk" runat="server" />
<asp:Label ID="fastTrackLabel" runat="server" />
<rad:RadComboBox ID="DummyRadComboBox" runat="server" />
<asp:Panel ID="DuplicateFormPanel" runat="server" />
<rad:RadComboBox ID="WorkSpaceRadComboBox" runat="server" EnableLoadOnDemand="true" OnItemsRequested="OnWorkSpaceRadComboBoxItemsRequested" />
<rad:RadComboBox ID="WorkFlowRadComboBox" runat="server" EnableLoadOnDemand="true" OnItemsRequested="OnWorkFlowRadComboBoxItemsRequested" />
<rad:RadComboBox ID="FormsRadComboBox" runat="server" EnableLoadOnDemand="true" OnItemsRequested="OnFormsRadComboBoxItemsRequested" />
