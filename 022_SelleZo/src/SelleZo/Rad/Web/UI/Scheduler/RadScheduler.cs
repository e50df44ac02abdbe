/*
 * Holds a scheduler's configuration: view and form settings objects and resource types, created
 * once with the control and filled from inner markup; an appointment collection owned by this
 * scheduler; and ViewState-backed values for culture, date, working hours and data field names.
 * ParseChildren(true) makes the page parser treat the tags inside the control as property values
 * rather than child controls, which is how DayView and the other inner properties receive their
 * markup. Getters go through GetViewStateValue with a default, except Culture, which falls back by
 * itself.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A scheduler: appointments from its data source shown in day, week, month and other views.</summary>
    [EmbeddedSkin("Scheduler")]
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadScheduler : RadDataBoundControl
    {
        /// <summary>
        /// The settings objects are readonly and created here, so markup and code always modify
        /// these instances in place and never replace them.
        /// </summary>
        private readonly DayViewSettings dayView = new DayViewSettings();
        private readonly MultiDayViewSettings multiDayView = new MultiDayViewSettings();
        private readonly AgendaViewSettings agendaView = new AgendaViewSettings();
        private readonly AdvancedFormSettings advancedForm = new AdvancedFormSettings();
        private readonly AppointmentCollection appointments;
        private readonly ResourceTypeCollection resourceTypes = new ResourceTypeCollection();

        public RadScheduler()
        {
            // Built in the constructor because it takes the scheduler itself as an argument, and a
            // field initializer cannot reference this.
            appointments = new AppointmentCollection(this);
        }

        /// <summary>
        /// InnerProperty with Content serialization persists DayView as a nested tag holding its
        /// members rather than as an attribute.
        /// </summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DayViewSettings DayView
        {
            get { return dayView; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public MultiDayViewSettings MultiDayView
        {
            get { return multiDayView; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public AgendaViewSettings AgendaView
        {
            get { return agendaView; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public AdvancedFormSettings AdvancedForm
        {
            get { return advancedForm; }
        }

        /// <summary>The appointments shown; filled from the data source or added in code.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AppointmentCollection Appointments
        {
            get { return appointments; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ResourceTypeCollection ResourceTypes
        {
            get { return resourceTypes; }
        }

        /// <summary>The culture dates and times are shown in; the page's culture unless set.</summary>
        [TypeConverter(typeof(CultureInfoConverter))]
        public virtual CultureInfo Culture
        {
            // While unset, CultureInfo.CurrentCulture is read at each access, so the result
            // follows the current thread's culture; a stored value wins once set.
            get { return (CultureInfo)ViewState["Culture"] ?? CultureInfo.CurrentCulture; }
            set { ViewState["Culture"] = value; }
        }

        /// <summary>The day the views show; today unless set.</summary>
        public virtual DateTime SelectedDate
        {
            // DateTime.Today is evaluated on every read while the key is unset, so an unset
            // SelectedDate moves to the next day after midnight; a stored date stays fixed across
            // postbacks.
            get { return GetViewStateValue("SelectedDate", DateTime.Today); }
            set { ViewState["SelectedDate"] = value; }
        }

        [DefaultValue(typeof(TimeSpan), "08:00:00")]
        public virtual TimeSpan WorkDayStartTime
        {
            // The default working hours run from 8:00 to 17:00, matching the DefaultValue
            // attributes; nothing here checks that the start comes before the end.
            get { return GetViewStateValue("WorkDayStartTime", new TimeSpan(8, 0, 0)); }
            set { ViewState["WorkDayStartTime"] = value; }
        }

        [DefaultValue(typeof(TimeSpan), "17:00:00")]
        public virtual TimeSpan WorkDayEndTime
        {
            get { return GetViewStateValue("WorkDayEndTime", new TimeSpan(17, 0, 0)); }
            set { ViewState["WorkDayEndTime"] = value; }
        }

        /// <summary>The format of the times in the hours panel.</summary>
        public virtual string HoursPanelTimeFormat
        {
            // htt is a custom .NET time format: h is the hour on a 12-hour clock without a leading
            // zero and tt the AM/PM designator, so 13:00 shows as 1PM in an English culture.
            get { return GetViewStateValue("HoursPanelTimeFormat", "htt"); }
            set { ViewState["HoursPanelTimeFormat"] = value; }
        }

        /// <summary>The name of the provider that stores the appointments, when no data source is used.</summary>
        public virtual string ProviderName
        {
            get { return GetViewStateValue("ProviderName", string.Empty); }
            set { ViewState["ProviderName"] = value; }
        }

        /// <summary>The ID of the OData data source's model the appointments are read from.</summary>
        public virtual string DataModelID
        {
            get { return GetViewStateValue("DataModelID", string.Empty); }
            set { ViewState["DataModelID"] = value; }
        }

        /// <summary>
        /// The Data*Field properties hold field names as plain strings, each empty until set;
        /// nothing here checks them against the data source.
        /// </summary>
        public virtual string DataKeyField
        {
            get { return GetViewStateValue("DataKeyField", string.Empty); }
            set { ViewState["DataKeyField"] = value; }
        }

        public virtual string DataSubjectField
        {
            get { return GetViewStateValue("DataSubjectField", string.Empty); }
            set { ViewState["DataSubjectField"] = value; }
        }

        public virtual string DataDescriptionField
        {
            get { return GetViewStateValue("DataDescriptionField", string.Empty); }
            set { ViewState["DataDescriptionField"] = value; }
        }

        public virtual string DataStartField
        {
            get { return GetViewStateValue("DataStartField", string.Empty); }
            set { ViewState["DataStartField"] = value; }
        }

        public virtual string DataEndField
        {
            get { return GetViewStateValue("DataEndField", string.Empty); }
            set { ViewState["DataEndField"] = value; }
        }

        public virtual string DataRecurrenceField
        {
            get { return GetViewStateValue("DataRecurrenceField", string.Empty); }
            set { ViewState["DataRecurrenceField"] = value; }
        }

        public virtual string DataRecurrenceParentKeyField
        {
            get { return GetViewStateValue("DataRecurrenceParentKeyField", string.Empty); }
            set { ViewState["DataRecurrenceParentKeyField"] = value; }
        }

        public virtual string DataReminderField
        {
            get { return GetViewStateValue("DataReminderField", string.Empty); }
            set { ViewState["DataReminderField"] = value; }
        }

        /// <summary>Whether the scheduler can read its appointments from an OData data source: it can, through DataModelID.</summary>
        [Browsable(false)]
        public virtual bool SupportsOData
        {
            // Always true and not stored in ViewState, so it cannot change per instance except by
            // overriding.
            get { return true; }
        }
    }
}
