/*
 * Attaches a FormControl method to another control's event, as declared by an event attribute in
 * the markup. TargetId, EventName and HandlerName come from the parser filter's attributes.
 */
using System;
using System.Web.UI;
using System.ComponentModel;

namespace SelleZo.Sequence.Forms.Web.UI.Parsing
{
    [ToolboxItem(false)]
    public class EventHookupControl : CodeControl
    {
        private string targetId;
        private string eventName;
        private string handlerName;

        public EventHookupControl()
        {
        }

        public string TargetId
        {
            get { return targetId; }
            set { targetId = value; }
        }

        public string EventName
        {
            get { return eventName; }
            set { eventName = value; }
        }

        public string HandlerName
        {
            get { return handlerName; }
            set { handlerName = value; }
        }

        /// <summary>
        /// Runs after the base host check, during Init, so the target must already exist by then,
        /// and the handler is attached before later page events.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            Control control = FindControlInternal(targetId);
            FormTemplateControl.GetFormTemplateControl(this).HookupControlEvent(control, EventName, HandlerName, Line);
        }
    }
}
