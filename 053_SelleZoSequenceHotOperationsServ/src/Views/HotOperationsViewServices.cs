using System.Collections.Generic;
using System.Data;
using SelleZo.Sequence.HotOperations.Views.Data;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Views;

namespace SelleZo.Sequence.HotOperations.Views
{
    // The engine's views of hot operations solutions, which the hot operations web services read
    // through the engine (Engine.GetService<I...ViewService>()). A host lists the engine services
    // below under sequence.engine/services and the view data providers (054) under persistence.

    public interface IHotCasesViewService : IViewService { }

    public interface IHotCasesColumnValuesViewService : IColumnValuesViewService { }

    public interface IDynamicTasksViewService : IViewService { }

    public interface IDynamicTasksColumnValuesViewService : IColumnValuesViewService { }

    public interface IAssignedDynamicTasksViewService : IViewService { }

    public interface IAssignedDynamicTasksColumnValuesViewService : IColumnValuesViewService { }

    public interface IAllocatedDynamicTasksViewService : IViewService { }

    public interface IAllocatedDynamicTasksColumnValuesViewService : IColumnValuesViewService { }

    /// <summary>
    /// Base of the hot operations view services: reads the rows of a view data provider into the
    /// records the services hand out, and counts them into the settings.
    /// </summary>
    public abstract class HotOperationsViewService : WorkflowEngineService
    {
        /// <summary>
        /// Reads the page the reader holds and disposes it. CurrentRows is the number of rows
        /// read; TotalRows is the TotalRows column of the rows when the view gives one, else the
        /// rows read.
        /// </summary>
        protected static ObjectDataReader ReadView(IDataReader reader, ViewSettings settings)
        {
            var records = new List<ObjectDataRecord>();
            int? totalRows = null;
            if (reader != null)
            {
                using (reader)
                {
                    while (reader.Read())
                    {
                        var values = new Dictionary<string, object>();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            values[reader.GetName(i)] = reader.GetValue(i);
                        }
                        object total;
                        if (totalRows == null && values.TryGetValue("TotalRows", out total) && total != null && total != System.DBNull.Value)
                        {
                            totalRows = System.Convert.ToInt32(total);
                        }
                        records.Add(new ObjectDataRecord(values));
                    }
                }
            }

            settings.CurrentRows = records.Count;
            settings.TotalRows = totalRows ?? records.Count;
            return new ObjectDataReader(records);
        }
    }

    /// <summary>
    /// The hot cases of a solution, over the persistence section's IHotCasesViewDataProvider.
    /// </summary>
    public class HotCasesViewService : HotOperationsViewService, IHotCasesViewService, IHotCasesColumnValuesViewService
    {
        private IHotCasesViewDataProvider Provider
        {
            get { return Engine.GetDataProviderWithCheck<IHotCasesViewDataProvider>(); }
        }

        public ViewSettings CreateViewSettings()
        {
            return new HotCasesViewSettings();
        }

        public ObjectDataReader GetView(ViewSettings settings)
        {
            return ReadView(Provider.GetView(settings), settings);
        }

        public List<object> GetColumnValues(string columnName, ViewSettings settings)
        {
            return Provider.GetColumnValues(columnName, settings);
        }
    }

    /// <summary>
    /// The dynamic tasks of a solution, over the persistence section's IDynamicTasksViewDataProvider.
    /// </summary>
    public class DynamicTasksViewService : HotOperationsViewService, IDynamicTasksViewService, IDynamicTasksColumnValuesViewService
    {
        private IDynamicTasksViewDataProvider Provider
        {
            get { return Engine.GetDataProviderWithCheck<IDynamicTasksViewDataProvider>(); }
        }

        public ViewSettings CreateViewSettings()
        {
            return new DynamicTasksViewSettings();
        }

        public ObjectDataReader GetView(ViewSettings settings)
        {
            return ReadView(Provider.GetView(settings), settings);
        }

        public List<object> GetColumnValues(string columnName, ViewSettings settings)
        {
            return Provider.GetColumnValues(columnName, settings);
        }
    }

    /// <summary>
    /// The dynamic tasks assigned to a team member, over the persistence section's
    /// IAssignedDynamicTasksViewDataProvider.
    /// </summary>
    public class AssignedDynamicTasksViewService : HotOperationsViewService, IAssignedDynamicTasksViewService, IAssignedDynamicTasksColumnValuesViewService
    {
        private IAssignedDynamicTasksViewDataProvider Provider
        {
            get { return Engine.GetDataProviderWithCheck<IAssignedDynamicTasksViewDataProvider>(); }
        }

        public ViewSettings CreateViewSettings()
        {
            return new AssignedDynamicTasksViewSettings();
        }

        public ObjectDataReader GetView(ViewSettings settings)
        {
            return ReadView(Provider.GetView(settings), settings);
        }

        public List<object> GetColumnValues(string columnName, ViewSettings settings)
        {
            return Provider.GetColumnValues(columnName, settings);
        }
    }

    /// <summary>
    /// The dynamic tasks a team leader allocated, over the persistence section's
    /// IAllocatedDynamicTasksViewDataProvider.
    /// </summary>
    public class AllocatedDynamicTasksViewService : HotOperationsViewService, IAllocatedDynamicTasksViewService, IAllocatedDynamicTasksColumnValuesViewService
    {
        private IAllocatedDynamicTasksViewDataProvider Provider
        {
            get { return Engine.GetDataProviderWithCheck<IAllocatedDynamicTasksViewDataProvider>(); }
        }

        public ViewSettings CreateViewSettings()
        {
            return new AllocatedDynamicTasksViewSettings();
        }

        public ObjectDataReader GetView(ViewSettings settings)
        {
            return ReadView(Provider.GetView(settings), settings);
        }

        public List<object> GetColumnValues(string columnName, ViewSettings settings)
        {
            return Provider.GetColumnValues(columnName, settings);
        }
    }
}
