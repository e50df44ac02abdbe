/*
 * Authorization rule for data stream design components: read and write access are granted by the
 * same test, which ignores the component and host passed in.
 */
using SelleZo.Sequence.DataStreams.Runtime;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using System;

namespace SelleZo.Sequence.DataStreams.Design.Web
{
	sealed class DataStreamComponentAuthorizationService : ComponentAuthorizationService
	{
		public override bool CheckReadAccess(object component, ComponentDesignerHost host)
		{
			return CanAccess();
		}

		public override bool CheckWriteAccess(object component, ComponentDesignerHost host)
		{
			return CanAccess();
		}

		private bool CanAccess()
		{
			// The || short-circuits, so the table permission is looked up only for users who are
			// neither administrators nor developers, and only Write counts; read-only permission
			// grants no read access either.
			return IsAdminOrDeveloper() || TablePermissionAccess == TablePermissionAccess.Write;
		}

		private bool IsAdminOrDeveloper()
		{
			var user = CurrentUser;
			return user != null && (user.IsAdministrator || user.IsDeveloper);
		}

		private AuthenticatedUser CurrentUser
		{
			get
			{
				return WorkflowRuntime.Engine.GetCurrentUserWithCheck();
			}
		}

		private TablePermissionAccess TablePermissionAccess
		{
			get
			{
				return WorkflowRuntime.Engine.GetService<IAuthorizationService>().GetTablePermission(CurrentUser.UserId, new Guid("86093B5E-E112-481E-966A-49D536F9197E"));
			}
		}
	}
}
