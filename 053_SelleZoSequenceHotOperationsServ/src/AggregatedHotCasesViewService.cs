/*
 * Supplies the aggregated hot-cases grid with its data. Settings are created by
 * IHotCasesViewService, filled from the request by the base classes and then marked aggregated.
 * The same settings drive both the row reader and the distinct column-value query. Both engine
 * services are looked up again on each access.
 */
using SelleZo.Sequence.Flowtime.Services;
using SelleZo.Sequence.Flowtime.Services.Security;
using SelleZo.Sequence.Flowtime.Services.Views;
using SelleZo.Sequence.HotOperations.Views;
using SelleZo.Sequence.Views;
using System.Collections.Generic;

namespace SelleZo.Sequence.HotOperations.Services
{
    internal class AggregatedHotCasesViewService : HotOperationsListViewService<HotCasesViewRequest, ViewResponse>
    {
        #region Constructors and Destructor
        internal AggregatedHotCasesViewService(ConfigurableService owner, HotCasesViewRequest request)
            : base(owner, request)
        {
        }
        #endregion

        private IHotCasesViewService HotCasesView
        {
            get
            {
                return Engine.GetService<IHotCasesViewService>();
            }
        }

        private IHotCasesColumnValuesViewService HotCasesColumnValuesViewService
        {
            get
            {
                return Engine.GetService<IHotCasesColumnValuesViewService>();
            }
        }

        protected override ViewSettings CreateSettings()
        {
            // The cast throws if the view service returns settings of another type;
            // PrepareSettings relies on that same type.
            return (HotCasesViewSettings)HotCasesView.CreateViewSettings();
        }

        protected override ObjectDataReader GetView()
        {
            return HotCasesView.GetView(Settings);
        }

        protected override List<object> GetColumnValuesData(string columnName)
        {
            return HotCasesColumnValuesViewService.GetColumnValues(columnName, Settings);
        }

        protected override void PrepareSettings()
        {
            base.PrepareSettings();
            HotCasesViewSettings settings = (HotCasesViewSettings)Settings;
            settings.HotCasesViewType = DataRequest.HotCasesViewType;
            // Aggregated is forced to true for every request, after the base classes have copied
            // the common request fields.
            settings.Aggregated = true;
        }
    }
}
