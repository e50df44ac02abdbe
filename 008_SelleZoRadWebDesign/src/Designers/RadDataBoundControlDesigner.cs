using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.Design.WebControls;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Base designer of the data-bound controls (grid, tile list): the schema of the data source
    /// and the fields the control can bind to, found in the refreshed schema, else in the data
    /// source control named by DataSourceID, else in the DataSource object.
    /// </summary>
    public class RadDataBoundControlDesigner : DataBoundControlDesigner
    {
        /// <summary>The schema of the data source's view, or null where none is known.</summary>
        public virtual IDataSourceViewSchema GetDataSourceSchema()
        {
            DesignerDataSourceView view = DesignerView;
            if (view == null)
            {
                return null;
            }
            try
            {
                return view.Schema;
            }
            catch (NotSupportedException)
            {
                return null;
            }
        }

        /// <summary>Asks the data source's designer to refresh its schema, where it can.</summary>
        public virtual void RefreshSchema(bool preferSilent)
        {
            if (DataSourceDesigner != null && DataSourceDesigner.CanRefreshSchema)
            {
                DataSourceDesigner.RefreshSchema(preferSilent);
            }
        }

        /// <summary>The names of the fields the control can bind to.</summary>
        public virtual IList<string> GetBindableFields()
        {
            IDataSourceViewSchema schema = GetDataSourceSchema();
            if (schema != null)
            {
                List<string> names = new List<string>();
                foreach (IDataSourceFieldSchema field in schema.GetFields())
                {
                    names.Add(field.Name);
                }
                return names;
            }
            if (!string.IsNullOrEmpty(DataSourceID))
            {
                return GetBindableFields(DataSourceID);
            }
            if (DataSource is IEnumerable)
            {
                return GetBindableFields((IEnumerable)DataSource);
            }
            return new List<string>();
        }

        /// <summary>The fields of the first view of the data source control with that ID.</summary>
        protected virtual IList<string> GetBindableFields(string dataSourceId)
        {
            IList<string> fields = new List<string>();
            IDataSource dataSource = DesignTimeData.GetSelectedDataSource(Component, dataSourceId) as IDataSource;
            if (dataSource == null)
            {
                return fields;
            }
            ICollection viewNames = dataSource.GetViewNames();
            string viewName = string.Empty;
            foreach (string name in viewNames)
            {
                viewName = name;
                break;
            }
            DataSourceView view = dataSource.GetView(viewName);
            if (view != null)
            {
                try
                {
                    view.Select(DataSourceSelectArguments.Empty, delegate(IEnumerable data) { fields = GetBindableFields(data); });
                }
                catch (Exception)
                {
                    // A data source whose select needs parameters the design surface lacks has no fields to offer.
                }
            }
            return fields;
        }

        /// <summary>The fields of the items of the data.</summary>
        protected virtual IList<string> GetBindableFields(IEnumerable data)
        {
            List<string> names = new List<string>();
            PropertyDescriptorCollection properties = data == null ? null : DesignTimeData.GetDataFields(data);
            if (properties != null)
            {
                foreach (PropertyDescriptor property in properties)
                {
                    names.Add(property.Name);
                }
            }
            return names;
        }
    }
}
