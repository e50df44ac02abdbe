/*
 * Edits the time data type of a date dashboard filter and registers itself with the hosting page,
 * which must implement IFilterPropertiesEditor. On the first request it preselects the stored
 * type. When the page calls UpdateProperties, it writes the selection back into the filter's
 * adapter.
 */
using System;
using System.Web;
using System.Web.UI;
using SelleZo.Sequence.Design.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.DataStreams.Design.Views.Dashboards
{
    public partial class DateFilterProperties : SequenceUserControl, IFilterPropertiesOptionEditor
    {
        IFilterPropertiesEditor Editor
        {
            get
            {
                return Page as IFilterPropertiesEditor;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (!IsPostBack)
            {
                // Expects the page's filter to use a date adapter; the dropdown keeps its default
                // selection when the type key is absent.
                DateDashboardFilterPropertiesAdapter adapter = Editor.FilterProperty.PropertiesAdapter as DateDashboardFilterPropertiesAdapter;
                if (adapter.Properties.ContainsKey(adapter.MetadataTypeKey))
                {
                    string timeDataType = adapter.Properties[adapter.MetadataTypeKey].ToString();
                    DateTypeDropDownList.SelectedValue = timeDataType;
                }
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Editor.RegisterFilterPropertiesEditor(this);
        }

        void IFilterPropertiesOptionEditor.UpdateProperties()
        {
            DateDashboardFilterPropertiesAdapter adapter = Editor.FilterProperty.PropertiesAdapter as DateDashboardFilterPropertiesAdapter;
            string timeDataType = DateTypeDropDownList.SelectedValue;
            // Writes the key whether or not it already existed.
            adapter.Properties[adapter.MetadataTypeKey] = timeDataType;
        }
    }
}
