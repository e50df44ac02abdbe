/*
 * Loads business calendar definitions from a data set that the workflow definition service's data
 * manager returns for TableDataSourceGuid, and converts between those rows and BusinessCalendar
 * objects. Each row of the tblCalendars table supplies the name, description and first weekday as
 * plain columns. It also holds the working days and recurrence rules as XML text, which is
 * deserialized with XmlSerializer. The DataBinding attributes tie the properties of the
 * reverse-direction object, built by ToSystemDefinitionObject, to the same column names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml.Serialization;

using SelleZo.Sequence.Data;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

using System.Linq;

namespace SelleZo.Sequence.Globalization
{
    sealed class BusinessCalendarSystemDefinitionObject : ISystemDefinitionObject
    {
        public static readonly Guid TableDataSourceGuid = new Guid("79792E57-6205-4617-9C92-3807122765EA");

        [DataBinding("fldRecurrenceRules", typeof(RecurrenceRuleCollection))]
        public RecurrenceRuleCollection RecurrenceRules { get; set; }

        [DataBinding("fldWorkingDays", typeof(WorkingDayCollection))]
        public WorkingDayCollection WorkingDays { get; set; }

        [DataBinding("fldFirstDayOfWeek")]
        public DayOfWeek FirstDayOfWeek { get; set; }

        [DataBinding("fldDescription")]
        public string Description { get; set; }

        [DataBinding("fldName")]
        public string Name { get; set; }

        [DataBinding("fldGuid")]
        public Guid Id { get; internal set; }

        /// <summary>
        /// Every lookup goes through this method, so a missing definition service, a missing data
        /// manager, or a data set that is null or has no tables makes it throw.
        /// </summary>
        private static DataSet GetBusinessCalendarDataTable(IServiceProvider provider)
        {
            var definitionService = (IWorkflowDefinitionService)provider.GetService(typeof(IWorkflowDefinitionService));
            if (definitionService == null)
            {
                throw ThrowUtil.WorkflowDefinitionServiceRequired();
            }

            var dataManager = definitionService.DataManager;
            if (dataManager == null)
            {
                throw ThrowUtil.SystemDataManagerRequired();
            }

            var data = dataManager.GetData(TableDataSourceGuid);
            if (data == null || data.Tables.Count == 0)
            {
                throw ThrowUtil.BusinessCalendarDataTableRequired();
            }

            return data;
        }

        internal static BusinessCalendar GetCalendar(Guid id, IServiceProvider provider)
        {
            var data = GetBusinessCalendarDataTable(provider);
            BusinessCalendar calendar = null;
            // A data set without a tblCalendars table makes this overload return null rather than
            // throw.
            if (data.Tables["tblCalendars"] != null)
            {
                var workingDaysSerializer = new XmlSerializer(typeof(WorkingDayCollection));
                var recurrenceRulesSerializer = new XmlSerializer(typeof(RecurrenceRuleCollection));

                // A match is by exact Guid. When no row has the id, the method returns null, and
                // the first matching row wins if there are duplicates.
                var row =
                    data.Tables["tblCalendars"].AsEnumerable().FirstOrDefault(
                        dr => dr.Field<Guid>("fldGuid") == id);
                if (row != null)
                {
                    calendar = new BusinessCalendar(row.Field<Guid>("fldGuid"))
                    {
                        Name = row.Field<string>("fldName"),
                        Description = row.Field<string>("fldDescription"),
                        FirstDayOfWeek = (DayOfWeek)row.Field<int>("fldFirstDayOfWeek"),
                    };

                    // StringReader rejects a null string, so both XML columns must hold text for
                    // the calendar to load.
                    StringReader workingDaysReader = new StringReader(row.Field<string>("fldWorkingDays"));
                    StringReader recurenceRulesReader = new StringReader(row.Field<string>("fldRecurrenceRules"));

                    calendar.WorkingDays = (WorkingDayCollection)workingDaysSerializer.Deserialize(workingDaysReader);
                    calendar.RecurrenceRules = (RecurrenceRuleCollection)recurrenceRulesSerializer.Deserialize(recurenceRulesReader);
                }
            }
            return calendar;
        }

        internal static BusinessCalendar GetCalendar(Guid id, DataRow dataRow)
        {
            // Unlike the provider overload, a missing row here is an error rather than a null
            // result.
            if (dataRow == null)
            {
                throw ThrowUtil.ItemDoesNotExist();
            }

            var workingDaysSerializer = new XmlSerializer(typeof(WorkingDayCollection));
            var recurrenceRulesSerializer = new XmlSerializer(typeof(RecurrenceRuleCollection));


            var calendar = new BusinessCalendar(dataRow.Field<Guid>("fldGuid"))
            {
                Name = dataRow.Field<string>("fldName"),
                Description = dataRow.Field<string>("fldDescription"),
                FirstDayOfWeek = (DayOfWeek)dataRow.Field<int>("fldFirstDayOfWeek"),
            };

            StringReader workingDaysReader = new StringReader(dataRow.Field<string>("fldWorkingDays"));
            StringReader recurenceRulesReader = new StringReader(dataRow.Field<string>("fldRecurrenceRules"));

            calendar.WorkingDays = (WorkingDayCollection)workingDaysSerializer.Deserialize(workingDaysReader);
            calendar.RecurrenceRules = (RecurrenceRuleCollection)recurrenceRulesSerializer.Deserialize(recurenceRulesReader);

            return calendar;
        }

        internal static ISystemDefinitionObject ToSystemDefinitionObject(BusinessCalendar businessCalendar)
        {
            return new BusinessCalendarSystemDefinitionObject
            {
                Id = businessCalendar.Id,
                Name = businessCalendar.Name,
                Description = businessCalendar.Description,
                FirstDayOfWeek = businessCalendar.FirstDayOfWeek,
                WorkingDays = businessCalendar.WorkingDays,
                RecurrenceRules = businessCalendar.RecurrenceRules
            };
        }

        internal static IEnumerable<BusinessCalendar> GetCalendars(IServiceProvider provider)
        {
            Guard.ArgumentNotNull("provider", provider);

            var data = GetBusinessCalendarDataTable(provider);
            // Stays null when tblCalendars is absent, so callers get null instead of an empty
            // sequence in that case.
            IList<BusinessCalendar> calendars = null;
            if (data.Tables["tblCalendars"] != null)
            {
                calendars = new List<BusinessCalendar>();
                foreach (DataRow row in
                    data.Tables["tblCalendars"].AsEnumerable().OrderBy(r => r.Field<string>("fldName")))
                {
                    // The Guid is rebuilt by parsing the column's string form, and the row itself
                    // is passed so that no second table lookup is made.
                    calendars.Add(GetCalendar(new Guid(row["fldGuid"].ToString()), row));
                }
            }

            return calendars;
        }
    }
}
