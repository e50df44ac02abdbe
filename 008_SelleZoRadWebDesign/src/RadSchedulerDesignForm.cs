/*
 * Serves as a base dialog for RadScheduler design forms, with helpers that fill combo boxes from
 * data sources on the design surface. Field names come either from a DesignerDataSourceView schema
 * or from a model in a RadODataDataSource schema. Data source IDs come from the DataSourceID
 * property's converter or from the container's components. Every lookup starts from the designer
 * passed to the second constructor, and OK and Cancel clicks are forwarded to virtual hooks for
 * derived forms.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Web.UI.Design;
using System.Web.UI;
using System.ComponentModel.Design;
using System.Collections;
using SelleZo.Rad.Web.UI;
using SelleZo.Rad.Web.UI.ODataSource;
using System.Linq;

namespace SelleZo.Rad.Web.Design
{
    public partial class RadSchedulerDesignForm : Form
    {
        /// <summary>
        /// Supplies the component and site that the data source lookups start from; it is null when
        /// the parameterless constructor was used.
        /// </summary>
        internal RadSchedulerDesigner _designer;
        internal IList<IDataSourceDesigner> _suppressedDataSources;
        /// <summary>
        /// Holds the boxes that EnableCombos toggles; it is not created here, so a derived form
        /// must assign it before calling EnableCombos.
        /// </summary>
        internal List<ComboBox> _comboboxes;        

        public RadSchedulerDesignForm()
        {
            InitializeComponent();           
        }

        public RadSchedulerDesignForm(RadSchedulerDesigner designer) : this()
        {            
            _designer = designer;            
        }

        protected void EnableCombos(bool enabled)
        {
            foreach (ComboBox cb in _comboboxes)
            {
                cb.Enabled = enabled;
            }
        }
        
        protected void ClearCombos(List<ComboBox> comboBoxes)
        {
            foreach (ComboBox cb in comboBoxes)
            {
                cb.Items.Clear();
                cb.Text = string.Empty;
            }
        }

        protected void FillCombos(List<ComboBox> comboBoxes, bool preserveSelection, DesignerDataSourceView designerView)
        {
            foreach (ComboBox cb in comboBoxes)
            {
                FillCombo(cb, preserveSelection, designerView);
            }
        }

        protected void FillCombos(List<ComboBox> comboBoxes, bool preserveSelection, RadODataDataSource oDataSource, string modelID)
        {
            foreach (ComboBox cb in comboBoxes)
            {
                FillCombo(cb, preserveSelection, oDataSource, modelID);
            }
        }

        protected void FillCombo(ComboBox combo, bool preserveSelection, RadODataDataSource oDataSource, string modelID)
        {
            // The selection is captured before Clear so that SetSelectedItem can restore it once
            // the list is rebuilt.
            object selectedItem = combo.SelectedItem;
            combo.Items.Clear();
            combo.Text = "";
            
            // Finds the model whose ModelID matches, and its Fields are read next, so modelID must
            // name a model in the schema.
            DataModel model = oDataSource.Schema.Find(p => p.ModelID == modelID);

            combo.Items.AddRange(model.Fields.Select(p => p.FieldName).ToArray());
            
            SetSelectedItem(combo, preserveSelection, selectedItem);
        }

        protected void FillCombo(ComboBox combo, bool preserveSelection, DesignerDataSourceView designerView)
        {
            object selectedItem = combo.SelectedItem;
            combo.Items.Clear();
            combo.Text = "";
            
            IDataSourceFieldSchema[] schemas = GetFieldSchemas(designerView);
            // With no schema or no fields, the combo stays empty and the earlier selection is
            // dropped, because SetSelectedItem is skipped.
            if (schemas != null && schemas.Length != 0)
            {
                foreach (IDataSourceFieldSchema fields in schemas)
                {
                    combo.Items.Add(fields.Name);
                }

                SetSelectedItem(combo, preserveSelection, selectedItem);
            }
        }

        /// <summary>
        /// Selects the first item that matches defaultValue ignoring case: with items Start and
        /// End, the value start selects index 0. A null or empty value clears the combo, and a
        /// value with no match leaves the selection unchanged when the list has items.
        /// </summary>
        protected void SetSelectedItem(ComboBox comboBox, string defaultValue)
        {
            if (string.IsNullOrEmpty(defaultValue))
            {
                comboBox.Text = string.Empty;
                comboBox.SelectedIndex = -1;
                return;
            }

            int index = -1;
            for (int i = 0; i < comboBox.Items.Count; i++)
            {
                if (String.Compare(comboBox.Items[i].ToString(), defaultValue, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    index = i;
                    break;
                }
            }

            if (comboBox.Items.Count > 0)
            {
                if (index >= 0)
                {
                    comboBox.SelectedIndex = index;
                }
            }
            else
            {
                // preserve string value
                comboBox.Items.Add(defaultValue);
                comboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Restores the previous selection only when preserveSelection is set and one existed; an
        /// item the refilled list lacks is inserted at the top so the old value is kept.
        /// </summary>
        protected void SetSelectedItem(ComboBox comboBox, bool preserveSelection, object selectedItem)
        {
            if (selectedItem != null && preserveSelection)
            {
                if (comboBox.Items.Contains(selectedItem))
                {
                    comboBox.SelectedItem = selectedItem;
                }
                else
                {
                    // preserve selection
                    comboBox.Items.Insert(0, selectedItem);
                    comboBox.SelectedIndex = 0;
                }
            }
        }

        protected void FillDataSourceList(ComboBox dataSourceBox, string dataSourceID)
        {
            dataSourceBox.Items.Clear();
            IComponent component = _designer.Component;
            // The DataSourceID property's type converter supplies the candidate IDs through
            // GetStandardValues, in a context built on the designed component.
            TypeConverter converter = TypeDescriptor.GetProperties(component)["DataSourceID"].Converter;

            ITypeDescriptorContext context = new TypeDescriptorContext(component);
            foreach (string value in converter.GetStandardValues(context))
            {
                dataSourceBox.Items.Add(value);
            }

            // Length is read here, so dataSourceID must not be null. An ID the converter did not
            // list is appended and selected so a saved value still shows. An empty ID selects
            // (None), or nothing if the converter did not list (None).
            if (dataSourceID.Length > 0)
            {
                int index = dataSourceBox.Items.IndexOf(dataSourceID);
                if (index > -1)
                {
                    dataSourceBox.SelectedIndex = index;
                }
                else
                {
                    dataSourceBox.SelectedIndex = dataSourceBox.Items.Add(dataSourceID);
                }
            }
            else
            {
                dataSourceBox.SelectedIndex = dataSourceBox.Items.IndexOf("(None)");
            }
        }

        protected void FillODataSourceList(ComboBox odataSourceBox, string odataSourceID)
        {
            odataSourceBox.Items.Clear();
            TypeDescriptorContext vsc = new TypeDescriptorContext(_designer.Component);
            // (None) is added first here, unlike in FillDataSourceList, so the fallbacks below
            // always find it.
            odataSourceBox.Items.Add("(None)");

            // Lists the ID of every RadODataDataSource in the container that holds the designed
            // component.
            foreach (object component in vsc.Container.Components)
            {
                if (component is RadODataDataSource)
                {
                    odataSourceBox.Items.Add((component as RadODataDataSource).ID);                    
                }
            }

            // An ID with no matching source falls back to (None) instead of being appended.
            if (odataSourceID.Length > 0)
            {
                int index = odataSourceBox.Items.IndexOf(odataSourceID);
                if (index > -1)
                {
                    odataSourceBox.SelectedIndex = index;
                }
                else
                {
                    odataSourceBox.SelectedIndex = odataSourceBox.Items.IndexOf("(None)");
                }
            }
            else
            {
                odataSourceBox.SelectedIndex = odataSourceBox.Items.IndexOf("(None)");
            }
        }

        protected void FillModelsList(ComboBox modelsBox, string odataSourceID)
        {
            modelsBox.Items.Clear();

            // GetODataSourceControl returns null for an empty or unresolved ID, so odataSourceID
            // must name a sited RadODataDataSource.
            foreach (DataModel model in GetODataSourceControl(odataSourceID).Schema)
            {
                modelsBox.Items.Add(model.ModelID);
            }

            if (modelsBox.Items.Count > 0)
            {
                modelsBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Finds the control by ID on the design surface and returns it only when it is sited and
        /// is a RadODataDataSource; otherwise returns null.
        /// </summary>
        protected RadODataDataSource GetODataSourceControl(string oDataSourceID)
        {
            if (!string.IsNullOrEmpty(oDataSourceID))
            {
                IComponent component = _designer.Component;
                DesignSurfaceFacade surfaceFacade = new DesignSurfaceFacade(component.Site);
                IComponent dataSource = surfaceFacade.FindControl(_designer.Component, oDataSourceID);
                if (dataSource != null && dataSource.Site != null)
                {
                    return dataSource as RadODataDataSource;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null when there is no view or the view has no schema; FillCombo checks for both
        /// null and empty.
        /// </summary>
        protected IDataSourceFieldSchema[] GetFieldSchemas(DesignerDataSourceView designerView)
        {
            IDataSourceFieldSchema[] fields = null;

            IDataSourceViewSchema schema = null;
            if (designerView != null)
            {
                schema = designerView.Schema;
            }
            
            if (schema != null)
            {
                fields = schema.GetFields();
            }

            return fields;
        }

        /// <summary>
        /// Records each data source designer so that SuppressDataSourceEvents runs at most once per
        /// designer; null and repeat calls do nothing.
        /// </summary>
        protected void SuppressChangedEvents(IDataSourceDesigner dsd)
        {
            if (dsd != null && !SuppressedDataSources.Contains(dsd))
            {
                SuppressedDataSources.Add(dsd);
                dsd.SuppressDataSourceEvents();
            }
        }

        /// <summary>
        /// The list is created on first access, so it is never null when read through this
        /// property.
        /// </summary>
        protected IList<IDataSourceDesigner> SuppressedDataSources
        {
            get
            {
                if (_suppressedDataSources == null)
                {
                    _suppressedDataSources = new List<IDataSourceDesigner>();
                }
                return _suppressedDataSources;
            }
        }

        /// <summary>
        /// Returns null when the ID is empty or no sited data source designer is found; otherwise
        /// returns the view that the designer's GetView returns.
        /// </summary>
        protected DesignerDataSourceView DesignerView(string dataSourceID)
        {
            DesignerDataSourceView view = null;
            IDataSourceDesigner dsd = GetDataSourceDesigner(dataSourceID);
            if (dsd != null)
            {
                view = dsd.GetView("");
            }
            return view;
        }

        /// <summary>
        /// Resolves the ID through a DesignSurfaceFacade on the component's site; the cast to
        /// IDataSourceDesigner throws if the found control's designer is of another kind.
        /// </summary>
        private IDataSourceDesigner GetDataSourceDesigner(string dataSourceID)
        {
            IDataSourceDesigner designer = null;
            if (!string.IsNullOrEmpty(dataSourceID))
            {                
                IComponent component = _designer.Component;
                DesignSurfaceFacade surfaceFacade = new DesignSurfaceFacade(component.Site);
                IComponent dataSource = surfaceFacade.FindControl(_designer.Component, dataSourceID);
                if (dataSource != null && dataSource.Site != null)
                {
                    designer = (IDataSourceDesigner)surfaceFacade.GetDesigner(dataSource);
                }
            }
            return designer;
        }

        /// <summary>
        /// Wired to the OK button's Click in the designer code and only forwards to OnOkClicked.
        /// </summary>
        private void OkClicked(object sender, EventArgs e)
        {
            OnOkClicked();
        }

        private void CancelClicked(object sender, EventArgs e)
        {
            OnCancelClicked();
        }      

        /// <summary>
        /// Empty by default; derived forms override these hooks to act on OK or Cancel.
        /// </summary>
        protected virtual void OnOkClicked()
        {}

        protected virtual void OnCancelClicked()
        {}
    }
}
