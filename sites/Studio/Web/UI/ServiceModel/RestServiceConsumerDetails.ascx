<%@ Control Language="C#" Inherits="SelleZo.Sequence.Design.Web.UI.ServiceModel.RestServiceConsumerDetails, SelleZo.Sequence.Design" %>
<%@ Register TagPrefix="uc" TagName="RestServiceConsumerOperationsList" Src="~/Web/UI/ServiceModel/RestServiceConsumerOperationsList.ascx" %>
<%@ Register TagPrefix="uc" TagName="RestServiceConsumerPropertiesEditor" Src="~/Web/UI/ServiceModel/RestServiceConsumerPropertiesEditor.ascx" %>
<uc:RestServiceConsumerPropertiesEditor ID="PropertiesEditor" runat="server" />
<uc:RestServiceConsumerOperationsList ID="OperationsList" runat="server" />
