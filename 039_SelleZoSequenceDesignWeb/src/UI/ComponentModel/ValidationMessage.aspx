<%@ Page
CodeBehind="ValidationMessage.aspx.cs"
Language="C#"
AutoEventWireup="true"
Culture="auto"
UICulture="auto"
Inherits="SelleZo.Sequence.Design.Web.UI.ComponentModel.ValidationMessage"
%>

<script runat="server">
</script>


<asp:Content runat="server" ContentPlaceHolderID="head">

	<script type="text/javascript">
		function CenterPopup() {
			if (Sys.Browser.agent == Sys.Browser.InternetExplorer) {
				var Element = window.dialogArguments ? window.dialogArguments.document.parentWindow.event.srcElement : window.event.srcElement;
				if (Element) {
					if (Element.parentNode)
						Element = Element.parentNode;
					btnWithParent = Element;
					if (Element) {
						var m_Offset = GetOffset(Element);
						var fElemObj = document.getElementById(GetFrameId());
						if ((null != fElemObj) && (null != fElemObj.frameElement))
							document.body.style.width = (fElemObj.frameElement.width * 0.50);
						else
							document.body.style.width = document.body.style.width ? document.body.clientWidth * 0.25 : 200;
						document.body.style.height = m_Offset.height * 0.60;
						window.dialogTop = new String((((((m_Offset.top - document.body.offsetHeight) + m_Offset.height) + m_Offset.height) + m_Offset.height) + m_Offset.height)) + "px";
						window.dialogLeft = new String(((m_Offset.left - document.body.offsetWidth) + m_Offset.width)) + "px";
					}
				}
			}
			else if (Sys.Browser.agent == Sys.Browser.Firefox) {
				var width = 200;
				var hight = 120;

				window.innerWidth = width;
				window.innerHeight = hight;

				//Center the window
				if (window.screenX !== undefined) {
					window.screenX = (screen.width - width) / 2;
					window.screenY = (screen.height - hight) / 3;
				}
				else {
					window.screenLeft = (screen.width - width) / 2;
					window.screenTop = (screen.height - hight) / 3;
				}
			}
		}
	</script>

</asp:Content>

<asp:Content runat="server" ContentPlaceHolderID="CP">
	<asp:UpdatePanel ID="GridPanel" ChildrenAsTriggers="true" runat="server">
		<ContentTemplate>

			<sq:WizardForm ID="WizardForm" runat="server">

				<sq:WizardTemplatedPage ID="ValidationProgressPage" runat="server" Title="Validation" StepType="Start">
					<ContentTemplate>
						<table cellpadding="0" cellspacing="0" width="100%">
							<tr>
								<td valign="middle" align="center">
									<asp:ImageButton ID="StartValidationButton" runat="server" AlternateText="Start Validation" OnClick="StartValidationButton_OnClick" ImageUrl="~/images/24/ValidateActivity.gif" />
								</td>
							</tr>
							<tr>
								<td valign="middle" align="center">
									<asp:UpdateProgress ID="GridUpdateProgress" runat="server" AssociatedUpdatePanelID="GridPanel" DynamicLayout="true">
										<ProgressTemplate>
											<img src="../../Images/ajax-loader.gif" id="GridProgressImage" alt="Progress Image" />
										</ProgressTemplate>
									</asp:UpdateProgress>
								</td>
							</tr>
						</table>
					</ContentTemplate>
				</sq:WizardTemplatedPage>

				<sq:WizardTemplatedPage ID="ValidationPage" runat="server" Title="Validation Results" StepType="Complete">
					<ContentTemplate>
						<script type="text/javascript">
							CenterPopup();
						</script>

						<sq:ValidationGrid ID="ValidationGrid" runat="server"
							DisplayEmptyMessage="true"
							EmptyValueText="The validation result was not obtained, please try again later." />
					</ContentTemplate>
					<FooterTemplate>
						<asp:Button ID="Cancel" Text="Close" runat="server" />
					</FooterTemplate>
				</sq:WizardTemplatedPage>
			</sq:WizardForm>

			<script type="text/javascript">
				var prm = Sys.WebForms.PageRequestManager.getInstance();
				prm.add_beginRequest(OnBeginRequest);
				prm.add_endRequest(OnEndRequest);
				var postBackElement;

				CenterPopup();

				function OnBeginRequest(sender, args) {
					postBackElement = args.get_postBackElement();
					if (postBackElement.id === 'StartValidationButton') {

						DisableButtons();
					}
				}

				function OnEndRequest(sender, args) {
					//Check if ValidationPage was loaded
					var validationPageLoaded = IsValidationPageLoaded();
					if (postBackElement.id === 'StartValidationButton' && validationPageLoaded) {

						EnableButtons();
					}
				}

				//Determines if the validation is complete and Validation Results page has been loaded.
				function IsValidationPageLoaded() {
					var result = $get('ValidationPage_Content');

					return (result != null && result.innerHTML !== 'undefined' && result.innerHTML !== '');
				}

				//Disables Validation Results Page Cancel button.
				function DisableButtons() {
					var cancelBtn = $get('Cancel');
					cancelBtn.disabled = true;
				}

				//Enables Validation Results Page Cancel button.
				function EnableButtons() {
					var cancelBtn = $get('Cancel');
					cancelBtn.disabled = false;
				}
			</script>

		</ContentTemplate>
	</asp:UpdatePanel>

</asp:Content>
