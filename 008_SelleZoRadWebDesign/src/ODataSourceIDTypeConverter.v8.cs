using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web.UI.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Offers the IDs of RadODataDataSource controls, with "(None)" placed first.
    /// </summary>
    class ODataSourceIDTypeConverter : ControlIDConverter
    {
        /// <summary>
        /// Represents "(None)" as value.
        /// </summary>
        public const string None_Key = "(None)";

        /// <summary>
        /// Verifies the Control type to return only RadODataDataSource.
        /// </summary>
        /// <param name="control">The Control to verify.</param>
        /// <returns>True or False depending on the verification.</returns>
        protected override bool FilterControl(Control control)
        {
            if (control is RadODataDataSource)
                return true;
            return false;
        }

        /// <summary>
        /// Gets the standard controls collection.
        /// </summary>
        /// <param name="context"></param>
        /// <returns>Returns the StandardValuesCollection object containing the available DataSource controls.</returns>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return AppendStandardValues(base.GetStandardValues(context));
        }

        /// <summary>
        /// Appends the "(None)" to the control IDs.
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        private StandardValuesCollection AppendStandardValues(StandardValuesCollection values)
        {
            List<string> controlIDs = new List<string>();
            // "(None)" is added ahead of the base values so it always appears at the top of the
            // list.
            controlIDs.Add(None_Key);
            foreach (object obj in values)
            {
                controlIDs.Add((string)obj);
            }
            return new StandardValuesCollection(controlIDs);
        }
    }
}
