/*
 * Warns when a data-bound control's DataSourceID names no data source control. It first searches
 * the control tree upward from the control's parent. If that finds nothing, it searches the
 * controls reparsed from the parse data that the form view validator placed in context.State.
 * Without that state entry, no warning is raised.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using SelleZo.Sequence.Forms.Web;
using System.Linq;
using System.Web.UI.Design;

namespace SelleZo.Sequence.ComponentModel
{
    internal sealed class DataBoundValidationProvider : ValidationProvider
    {
        public override Validator GetValidator(object instance, IServiceProvider serviceProvider)
        {
            return new DataBoundValidation((DataBoundControl)instance);
        }

        class DataBoundValidation : Validator
        {
            new DataBoundControl Instance
            {
                get { return (DataBoundControl)base.Instance; }
            }

            public DataBoundValidation(DataBoundControl instance) :
                base(instance)
            {
            }

            protected override void ValidateInstance(ValidationContext context)
            {
                // Both lookups must miss before the warning is added; the second lookup matches by
                // ID among top-level parsed controls only.
                if (FindControl(Instance.Parent, Instance.DataSourceID) == null)
                {
                    DesignTimeParseData parseData = context.State["DesignTimeParseData"] as DesignTimeParseData;

                    // Parse data is missing when this validator runs outside a form view
                    // validation, and in that case the check ends silently.
                    if (parseData != null && !DesignTimeTemplateParser.ParseControls(parseData).OfType<DataSourceControl>().Any(ds => ds.ID == Instance.DataSourceID))
                    {
                        ValidationError error = new ValidationError(string.Format(RsEx.CmValDataBoundControlMissingDataSource, Instance.DataSourceID, Instance.ID), ValidationErrorLevel.Warning, null, context.SourceFullPath, Instance);

                        context.Errors.Add(error);
                    }
                }
            }

            /// <summary>
            /// Calls FindControl on each ancestor in turn until the parent is null. Example: a
            /// control inside a panel inside a page checks the panel first, then the page. A
            /// control that has the ID but is not a DataSourceControl counts as a miss.
            /// </summary>
            private DataSourceControl FindControl(Control control, string controlID)
            {
                if (control == null)
                    return null;

                DataSourceControl ds = control.FindControl(controlID) as DataSourceControl;

                if (ds != null)
                    return ds;

                return FindControl(control.Parent, controlID);
            }

            /// <summary>
            /// No member-level validation is done for data-bound controls.
            /// </summary>
            protected override bool CanValidateMember(string name, System.Collections.Generic.IEnumerable<Attribute> attributes, object value, ValidationContext context)
            {
                return false;
            }
        }
    }
}
