/*
 * Serves the delegators grid and switches the current delegate. LogOn looks up the chosen user
 * through the Obs service and sets that user as delegate in the runtime delegation service; LogOff
 * resets it. Grid data, columns and Excel export take a plain ListViewRequest.
 */
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Flowtime.Services.Views;
using SelleZo.Sequence.Flowtime.Services.Views.Export;
using SelleZo.Sequence.Flowtime.Services.Views.Delegators;
using System.Data;
using SelleZo.Sequence.Views;
using System.IO;
using SelleZo.Sequence.ServiceModel.Security;
using SelleZo.Sequence.ServiceModel;

namespace SelleZo.Sequence.Flowtime.Services.Delegators
{
	public class DelegatorsService: ConfigurableService, IDelegatorsService, IGridService
	{
		[XsrfTokenOperationBehavior]
		public ViewResponse GetData(ListViewRequest request)
		{
			var service = new DelegatorsViewService(this, request);
			return service.GetData();
		}

		[XsrfTokenOperationBehavior]
		public ViewColumnsCollection GetColumns()
		{
			return Columns;
		}

		[XsrfTokenOperationBehavior]
		public void LogOn(int userId)
		{
		    // The user is fetched before SetDelegate, which receives the IUserInfo rather than the
		    // id.
		    IUserInfo userInfo = this.Engine.GetService<SelleZo.Sequence.Runtime.IObsService>().GetUserByUserId(userId);
		    this.Engine.GetServiceWithCheck<SelleZo.Sequence.Runtime.IDelegationService>().SetDelegate(userInfo);
		}

		[XsrfTokenOperationBehavior]
		public void LogOff()
		{
            this.Engine.GetServiceWithCheck<SelleZo.Sequence.Runtime.IDelegationService>().ResetDelegate();
		}

		public Stream ExportToExcel(Stream data)
		{	
			return ExcelExport.DownloadExcelFile<ListViewRequest>(this, data);
		}

		ViewResponse IGridService.GetData(ListViewRequest request)
		{
			// No type check is made here, because this service already takes a plain
			// ListViewRequest.
			return GetData(request);
		}

		ViewColumnsCollection IGridService.GetColumns()
		{
			return GetColumns();
		}
	}	
}
