/*
 * Edits the numeric entity type kind of a number dashboard filter and registers itself with the
 * hosting page, which must implement IFilterPropertiesEditor. The stored kind preselects the
 * dropdown on the first request. UpdateProperties parses the selection back into the adapter.
 */
using System;
using System.Web;
using System.Web.UI;
using SelleZo.Sequence.Design.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.DataStreams.Design.Views.Dashboards
{
    public partial class NumberFilterProperties : SequenceUserControl, IFilterPropertiesOptionEditor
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
                // Expects a numeric adapter on the page's filter; without the kind key the
                // dropdown keeps its default.
                NumericDashboardFilterPropertiesAdapter adapter = Editor.FilterProperty.PropertiesAdapter as NumericDashboardFilterPropertiesAdapter;
                if (adapter.Properties.ContainsKey(adapter.NumericEntityTypeKindKey))
                {
                    NumberTypeDropDownList.SelectedValue = adapter.Properties[adapter.NumericEntityTypeKindKey].ToString();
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
            NumericDashboardFilterPropertiesAdapter adapter = Editor.FilterProperty.PropertiesAdapter as NumericDashboardFilterPropertiesAdapter;
            // Unlike the date editor, the kind is written only when the key already exists;
            // otherwise the selection is dropped.
            if (adapter.Properties.ContainsKey(adapter.NumericEntityTypeKindKey))
            {
                // The selected value must be an EntityTypeKind name or number, or Enum.Parse
                // throws.
                EntityTypeKind numberType = (EntityTypeKind)Enum.Parse(typeof(EntityTypeKind), NumberTypeDropDownList.SelectedValue);
                adapter.Properties[adapter.NumericEntityTypeKindKey] = numberType;
            }
        }
    }
}
