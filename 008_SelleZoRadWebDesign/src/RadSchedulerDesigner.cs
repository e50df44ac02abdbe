/*
 * Supplies design-time support for a RadScheduler in the web forms designer. Initialize captures
 * the component and turns on template editing, and GetDesignTimeHtml seeds the preview copy with a
 * sample appointment before rendering. PreFilterProperties swaps selected property descriptors so
 * the property grid goes through this designer's same-named pass-through properties, each of which
 * reads and writes the captured scheduler. The smart-tag list and the wizard form both receive the
 * designer itself, so Initialize must have run before they touch any scheduler property.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data.Design;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System.Windows.Forms;
using System.Resources;
using System.Web.UI.Design.WebControls;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    public class RadSchedulerDesigner : DataBoundControlDesigner
    {
        /// <summary>
        /// Set only in Initialize; every pass-through property dereferences it, so using them
        /// earlier throws a NullReferenceException.
        /// </summary>
        private RadScheduler _scheduler;
        public RadScheduler Scheduler
        {
            get { return _scheduler; }
        }

        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            _scheduler = (RadScheduler)component;

            // Enables template editing on the design surface for this control.
            this.SetViewFlags(ViewFlags.TemplateEditing, true);
        }

        /// <summary>
        /// Returning true makes ViewControl a temporary copy, so the sample data added in
        /// GetDesignTimeHtml changes only the rendering, not the persisted control.
        /// </summary>
        protected override bool UsePreviewControl
        {
            get
            {
                return true;
            }
        }

        public override string GetDesignTimeHtml()
        {
            RadScheduler scheduler = (RadScheduler)ViewControl;
            // A time-only string parses to today's date, so this appointment runs 10:00 to 11:00
            // today, which matches SelectedDate below and keeps it visible.
            Appointment app = new Appointment("", Convert.ToDateTime("10:00"), Convert.ToDateTime("11:00"), "Appointment");
            app.Owner = scheduler;
            scheduler.Appointments.Add(app);
            scheduler.SelectedDate = DateTime.Today;
            // The provider is set on the preview copy before base rendering so the sample
            // appointment renders through it.
            scheduler.ProviderName = "Integrated"; 
            return base.GetDesignTimeHtml();
        }

      

        protected override void PreFilterProperties(IDictionary properties)
        {
            base.PreFilterProperties(properties);

            // DataFieldConverter makes the grid offer a drop-down of field names from the selected
            // data source for the four properties below.
            Attribute[] hidden = new Attribute[1] { new TypeConverterAttribute(typeof(DataFieldConverter)) };

            CreateProperty("DataKeyField", properties, hidden);
            CreateProperty("DataStartField", properties, hidden);
            CreateProperty("DataEndField", properties, hidden);
            CreateProperty("DataSubjectField", properties, hidden);


            // The default follows the current thread culture, e.g. "M/d/yyyy" under en-US, so the
            // grid treats a value equal to it as unchanged.
            Attribute[] dateFormat = new Attribute[1] { new DefaultValueAttribute(Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern) };
            CreateProperty("EditFormDateFormat", properties, dateFormat);


            Attribute[] timeFormat = new Attribute[1] { new DefaultValueAttribute(Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortTimePattern) };
            CreateProperty("EditFormTimeFormat", properties, timeFormat);
            CreateProperty("HoursPanelTimeFormat", properties, timeFormat);

            // DateTime.Today is captured when the properties are filtered, not each time the grid
            // is shown.
            Attribute[] dateAttr = new Attribute[1] { new DefaultValueAttribute(DateTime.Today) };
            CreateProperty("SelectedDate", properties, dateAttr);
        }


        /// <summary>
        /// Rebuilds the descriptor with this designer's type as the component type, so the grid
        /// reads and writes through the designer property of the same name; the name must already
        /// exist in the dictionary and on the designer.
        /// </summary>
        private void CreateProperty(string property, IDictionary properties, Attribute[] attributes)
        {
            PropertyDescriptor prop = (PropertyDescriptor)properties[property];
            prop = TypeDescriptor.CreateProperty(this.GetType(), prop, attributes);
            properties[property] = prop;
        }

        public string DataKeyField
        {
            get { return _scheduler.DataKeyField; }
            set { _scheduler.DataKeyField = value; }
        }

        public string DataSubjectField
        {
            get { return _scheduler.DataSubjectField; }
            set { _scheduler.DataSubjectField = value; }
        }

        public string DataDescriptionField
        {
            get { return _scheduler.DataDescriptionField; }
            set { _scheduler.DataDescriptionField = value; }
        }

        public string DataReminderField
        {
            get { return _scheduler.DataReminderField; }
            set { _scheduler.DataReminderField = value; }
        }
        public string DataEndField
        {
            get { return _scheduler.DataEndField; }
            set { _scheduler.DataEndField = value; }
        }

        public string DataStartField
        {
            get { return _scheduler.DataStartField; }
            set { _scheduler.DataStartField = value; }
        }

        public string DataRecurrenceField
        {
            get { return _scheduler.DataRecurrenceField; }
            set { _scheduler.DataRecurrenceField = value; }
        }


        public string DataRecurrenceParentKeyField
        {
            get { return _scheduler.DataRecurrenceParentKeyField; }
            set { _scheduler.DataRecurrenceParentKeyField = value; }
        }

        public string EditFormDateFormat
        {
            // Both edit-form formats live on the AdvancedForm sub-object, not on the scheduler
            // itself.
            get { return _scheduler.AdvancedForm.DateFormat; }
            set { _scheduler.AdvancedForm.DateFormat = value; }
        }

        public string EditFormTimeFormat
        {
            get { return _scheduler.AdvancedForm.TimeFormat; }
            set { _scheduler.AdvancedForm.TimeFormat = value; }
        }

        public string HoursPanelTimeFormat
        {
            get { return _scheduler.HoursPanelTimeFormat; }
            set { _scheduler.HoursPanelTimeFormat = value; }
        }

        public DateTime SelectedDate
        {
            get { return _scheduler.SelectedDate; }
            set { _scheduler.SelectedDate = value; }
        }


        public string DataModelID
        {
            get { return _scheduler.DataModelID; }
            set { _scheduler.DataModelID = value; }
        }

        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection lists = new DesignerActionListCollection();
                // Base actions come first; the scheduler's own list follows and is built around
                // this designer.
                lists.AddRange(base.ActionLists);
                lists.Add(new RadSchedulerDesignerActionList(this));
                return lists;
            }
        }

        internal string CreateNewDataSource()
        {
            string dataSourceName;
            // Passing true asks the dialog to also run the new data source's configuration step;
            // the name comes back through the out parameter.
            ShowCreateDataSourceDialog(this, typeof(IDataSource), true, out dataSourceName);

            return dataSourceName;
        }

        public void ShowWizardForm()
        {
            SchedulerWizardForm configForm = new SchedulerWizardForm("General", this);
            // Modal, so the call blocks until the wizard is closed.
            configForm.ShowDialog();
        }

    }
}
