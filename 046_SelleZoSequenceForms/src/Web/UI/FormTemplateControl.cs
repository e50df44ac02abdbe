/*
 * Per-FormControl helper used by the parsing controls: it evaluates their expressions and attaches
 * their event handlers against the hosting FormControl. The static methods locate the helper from
 * any control's template control. They also bind a template control to its form view template and
 * data model, using the form virtual path provider to tell form files apart from ordinary user
 * controls.
 */
using System;
using System.Web.UI;
using SelleZo.Sequence.Forms.Web.Hosting;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Data;
using System.Reflection;
using System.Web;
using System.Web.Compilation;
using SelleZo.Sequence.Web.Hosting;
using SelleZo.Sequence.Web.Compilation;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.Forms.Web.UI
{
    internal class FormTemplateControl
    {
        private FormControl templateControl;

        internal FormTemplateControl(FormControl templateControl)
        {
            this.templateControl = templateControl;
        }

        /// <summary>
        /// Throws, naming the control's path, when the nearest template control doesn't implement
        /// IFormTemplateControl. CodeControl calls this at Init, so a misplaced parsing control
        /// fails early.
        /// </summary>
        internal static FormTemplateControl GetFormTemplateControl(Control c)
        {
            TemplateControl templateControl = c.TemplateControl;
            if (templateControl is IFormTemplateControl)
            {
                return ((IFormTemplateControl)templateControl).FormTemplateControl;
            }
            else
            {
                throw new Exception("The control '" + templateControl.AppRelativeVirtualPath + "' doesn't have the expected FormControl type");
            }
        }

        internal static void InitializeFormViewTemplate(TemplateControl control)
        {
            // When no form provider is registered, nothing is assigned.
            FormVirtualPathProvider formVirtualPathProvider = AspFormsRuntime.VirtualPathProvider;
            if (formVirtualPathProvider != null)
            {
                string path = VirtualPathUtilityEx.ToAbsolute(control.AppRelativeVirtualPath);
                FormVirtualFile virtualFile = formVirtualPathProvider.GetFile(path) as FormVirtualFile;
                // A form file supplies both the template and, through template.FormTemplate.Form,
                // the data model. A control that implements only one of the accessors receives
                // only that value.
                if (virtualFile != null)
                {
                    IFormViewTemplate template = virtualFile.Template;
                    if (template != null)
                    {
                        IFormViewTemplateAccessor templateAccessor = control as IFormViewTemplateAccessor;
                        if (templateAccessor != null)
                        {
                            templateAccessor.Template = template;
                        }

                        IDataModelAccessor dataModelAccessor = control as IDataModelAccessor;
                        if (dataModelAccessor != null)
                        {
                            dataModelAccessor.DataModel = template.FormTemplate.Form.DataModel;
                        }
                    }
                }
                else
                {
                    // Any other file, such as an ordinary user control from the previous provider,
                    // inherits the data model of the nearest ancestor template control that has
                    // one.
                    IDataModelAccessor dataModelAccessor = control as IDataModelAccessor;
                    if (dataModelAccessor != null && control.Parent != null)
                    {
                        dataModelAccessor.DataModel = GetParentDataModel(control.Parent.TemplateControl);
                    }
                }
            }
        }

        /// <summary>
        /// Walks up through each parent's template control. The first one that implements
        /// IDataModelAccessor wins, even a Page; a Page or parentless control without it ends the
        /// search with null.
        /// </summary>
        private static DataModel GetParentDataModel(TemplateControl templateControl)
        {
            if (templateControl == null)
            {
                return null;
            }

            IDataModelAccessor dataModelAccessor = templateControl as IDataModelAccessor;
            if (dataModelAccessor != null)
            {
                return dataModelAccessor.DataModel;
            }
            else if (templateControl is Page || templateControl.Parent == null)
            {
                return null;
            }

            return GetParentDataModel(templateControl.Parent.TemplateControl);
        }

        internal object EvaluateDataBindingExpression(Control c, string expr, int line)
        {
            // The data item comes from the binding container, so inside a data-bound template it
            // is the current item.
            object dataItem = DataBinder.GetDataItem(c.BindingContainer);
            return EvaluateExpression(c, expr, line, dataItem);
        }

        internal object EvaluateExpression(Control c, string expr, int line)
        {
            return EvaluateExpression(c, expr, line, null);
        }

        /// <summary>
        /// The event is looked up among the target's public events, and the handler among the
        /// FormControl's public and non-public instance methods. A missing handler throws a parse
        /// error at the markup line, and CreateDelegate throws if the handler's signature doesn't
        /// fit the event's delegate type.
        /// </summary>
        internal void HookupControlEvent(Control control, string eventName, string handlerName, int line)
        {
            EventInfo eventInfo = control.GetType().GetEvent(eventName);
            if (eventInfo == null)
            {
                throw new Exception("Control '" + control.ID + "' doesn't have an event named '" + eventName + "'");
            }

            MethodInfo mi = templateControl.GetType().GetMethod(handlerName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (mi == null)
            {
                throw new HttpParseException("The form control doesn't have an event handler named  '" + handlerName + "'", null, templateControl.AppRelativeVirtualPath, null, line);
            }

            Delegate handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, templateControl, mi);
            eventInfo.AddEventHandler(control, handler);
        }

        private object EvaluateExpression(Control c, string expr, int line, object dataItem)
        {
            // A new expression builder is created for every evaluation.
            SqExpressionBuilder builder = new SqExpressionBuilder();
            return builder.EvaluateExpression(expr, c, dataItem);
        }
    }
}
