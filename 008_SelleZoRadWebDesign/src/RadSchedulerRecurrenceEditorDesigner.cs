/*
 * Supplies design-time support for a RadSchedulerRecurrenceEditor. Initialize keeps the component,
 * and DateFormat and the action list rely on that reference, so Initialize must run before them.
 * GetDesignTimeHtml renders a preview copy seeded with a sample rule. PreFilterProperties reroutes
 * the DateFormat property grid entry through this designer, with the current culture's short date
 * pattern as its default. ActionLists adds recurrence-specific smart tag actions to the base ones.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading;
using System.Web.UI.Design;
using SelleZo.Rad.Web.UI;
using SelleZo.Rad.Web.UI.Scheduler;

namespace SelleZo.Rad.Web.Design
{
    public class RadSchedulerRecurrenceEditorDesigner : ControlDesigner
    {
        private RadSchedulerRecurrenceEditor _recurrenceEditor;

        public RadSchedulerRecurrenceEditor SchedulerRecurrenceEditor
        {
            get { return _recurrenceEditor; }
        }

        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            // The cast throws if the designer is attached to any other component type.
            _recurrenceEditor = (RadSchedulerRecurrenceEditor)component;
        }

        /// <summary>
        /// Returning true makes ViewControl a temporary copy, so the sample rule set for rendering
        /// never reaches the real control.
        /// </summary>
        protected override bool UsePreviewControl
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Sets a daily rule whose range starts at the current time, so the preview shows filled-in
        /// settings and not an empty editor.
        /// </summary>
        public override string GetDesignTimeHtml()
        {
            ((RecurrenceEditor)ViewControl).RecurrenceRule = new DailyRecurrenceRule(1, new RecurrenceRange(DateTime.Now,TimeSpan.FromHours(1),DateTime.MaxValue,5));
            return base.GetDesignTimeHtml();
        }

        protected override void PreFilterProperties(IDictionary properties)
        {
            base.PreFilterProperties(properties);
            // The default follows the thread culture, so the grid treats the value as default only
            // when it matches that culture's short date pattern.
            Attribute[] attrs = new Attribute[]
                                    {
                                        new DefaultValueAttribute(
                                            Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern)
                                    };
            CreateProperty("DateFormat", properties, attrs);
        }

        private void CreateProperty(string property, IDictionary properties, Attribute[] attributes)
        {
            PropertyDescriptor propertyDescriptor = (PropertyDescriptor)properties[property];
            // Builds the descriptor on the designer's own type, so grid reads and writes go
            // through the DateFormat property below.
            propertyDescriptor = TypeDescriptor.CreateProperty(GetType(), propertyDescriptor, attributes);
            properties[property] = propertyDescriptor;
        }

        public string DateFormat
        {
            get
            {
                return _recurrenceEditor.DateFormat;
            }
            set
            {
                _recurrenceEditor.DateFormat = value;
            }
        }

        public override DesignerActionListCollection ActionLists
        {
            get
            {
                var collection = new DesignerActionListCollection();
                // Base actions are added first, so the recurrence actions appear after them.
                collection.AddRange(base.ActionLists);
                collection.Add(new RadRecurrenceEditorActionList(this));
                return collection;
            }
        }
    }
}
