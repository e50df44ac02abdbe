/*
 * Serves the delegation grid and ends delegations. Grid data comes from DelegationViewService,
 * columns from the configured Columns, and Excel export goes through ExcelExport typed on
 * DelegationViewRequest; the IGridService members route to the same methods. EndDelegation ends
 * the delegation in the runtime. When item rows exist, it then sends the replacement user an
 * email-only message that lists each delegated workflow.
 */
using System.Data;
using System.IO;
using System.Text;
using SelleZo.Sequence.Flowtime.Services.Views;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.ServiceModel;
using SelleZo.Sequence.ServiceModel.Security;
using SelleZo.Sequence.Flowtime.Services.Views.Delegation;
using SelleZo.Sequence.Flowtime.Services.Views.Export;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Obs;

namespace SelleZo.Sequence.Flowtime.Services.Delegation
{
	public class DelegationService: ConfigurableService, IDelegationService, IGridService
	{
		[XsrfTokenOperationBehavior]
		public ViewResponse GetData(DelegationViewRequest request)
		{
			var service = new DelegationViewService(this, request);
			return service.GetData();
		}

		[XsrfTokenOperationBehavior]
		public ViewColumnsCollection GetColumns()
		{
			return Columns;
		}

		/// <summary>
		/// End the delegation.
		/// </summary>
		/// <param name="delegationId">The delegation identifier.</param>
		[XsrfTokenOperationBehavior]
		public void EndDelegation(int delegationId)
		{
			var delegationService = this.Engine.GetServiceWithCheck<SelleZo.Sequence.Runtime.IDelegationService>();

			// Ending comes first, and the item and delegation rows are read afterwards, so they
			// must still be returned once the delegation has ended.
			delegationService.EndDelegation(delegationId);

			DataTable dtItems = delegationService.SelectItemByDelegationId(delegationId).Tables[0];
			// A message is built only when both tables have rows; with either one empty, the
			// method ends after ending the delegation.
			DataTable dtDelegation = delegationService.GetDelegationById(delegationId);

			// Notify the delegated user via message. 
			if (dtItems.Rows.Count > 0 && dtDelegation.Rows.Count > 0)
			{
				var obsService = this.Engine.GetService<SelleZo.Sequence.Runtime.IObsService>();

				var delRow = dtDelegation.Rows[0];

				// Get replaced user and the recipient of message.
				int replaceEmpId;
				// A value that fails to parse leaves the id at 0, which is still passed to the
				// user lookup.
				int.TryParse(delRow["fldReplaceEmp"].ToString(), out replaceEmpId);
				string replaceEmpName = obsService.GetUserByUserId(replaceEmpId).DisplayName;

				int originalId;
				int.TryParse(delRow["fldOrgEmp"].ToString(), out originalId);
				IUserInfo origUserInfo = obsService.GetUserByUserId(originalId);
				string originalName = origUserInfo.DisplayName;
				string originalEmail = origUserInfo.Email;

				// Append the body of the email.
				StringBuilder bodyBuilder = new StringBuilder();

				// The resource format receives the replacement name, the original name, and the
				// original email in parentheses, or an empty string when there is no email.
				bodyBuilder.AppendFormat(ResourceManager.GetString("DelegationDeleteBody"), replaceEmpName, originalName,
				                         string.IsNullOrEmpty(originalEmail) ? "" : "(" + originalEmail + ")");
				bodyBuilder.Append("\n\n\n");

				foreach (DataRow delItemRow in dtItems.Rows)
				{
					byte delType;
					// A typeDelegation of 1 is labelled FullControl; any other value, including an
					// unparsable one left at 0, is labelled EmailOnly.
					byte.TryParse(delItemRow["typeDelegation"].ToString(), out delType);

					bool sendEmail;
					bool.TryParse(delItemRow["sendEmail"].ToString(), out sendEmail);

					System.Guid wfId;
					GuidUtil.TryParse(delItemRow["workflowSpaceId"].ToString(), out wfId);
					string wfName = this.Engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetWorkflowSpace(wfId).Alias;

					// Each item adds one block of two-space indented lines for ProcessName,
					// DelegationType and SendEmails, with the last value in brackets, followed by
					// a blank line.
					bodyBuilder.AppendFormat("  {0}: {1}\n", ResourceManager.GetString("ProcessName"), wfName);
					bodyBuilder.AppendFormat("  {0}: {1}\n", ResourceManager.GetString("DelegationType"),
											delType == 1 ? ResourceManager.GetString("FullControl") : ResourceManager.GetString("EmailOnly"));
					bodyBuilder.AppendFormat("  {0}: [{1}]\n\n", ResourceManager.GetString("SendEmails"),
					                         sendEmail ? ResourceManager.GetString("Yes") : ResourceManager.GetString("No"));
				}

				// Build the message.
				var message = new DelegationMessage();
				var subject = ResourceManager.GetString("DelegationDeleteSubject");
	
				// The subject resource is formatted with the original user's display name.
				message.Subject = SqExpression.String(string.Format(subject, originalName));
				message.Body = SqExpression.String(bodyBuilder.ToString());
				// EmailOnly mode, with a single recipient set addressed only to the replacement
				// user.
				message.Mode = MessageMode.EmailOnly;

				/* Add recipient. */
				var recipient = new UserRecipient();
				recipient.UserId = replaceEmpId;
				recipient.EscalationLevel = EscalationLevel.NotSet;
				recipient.OrganizationRoleName = null;

				var recipientSet = new RecipientSet();
				recipientSet.Condition = null;
				recipientSet.Recipients.Add(recipient);

				// CreateMessageInstances is then given the original user's id, not the
				// recipient's.
				message.Recipients.Add(recipientSet);

				/* Create instance of message. */
				message.CreateMessageInstances(this.Engine, origUserInfo.UserId);
			}
		}

		public Stream ExportToExcel(Stream data)
		{
			return ExcelExport.DownloadExcelFile<DelegationViewRequest>(this, data);
		}

		ViewResponse IGridService.GetData(ListViewRequest request)
		{
			var delegationRequest = request as DelegationViewRequest;

			if (delegationRequest == null)
			{
				// A request of any other type, or null, yields null rather than an exception.
				return null;
			}

			return GetData(delegationRequest);
		}

		ViewColumnsCollection IGridService.GetColumns()
		{
			return GetColumns();
		}
	}
}
