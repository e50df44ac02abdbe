/*
 * Drop-down type editor that lists IDs of controls implementing IRadFilterableContainer and
 * assigns the chosen one to RadFilter.FilterContainerID. EditValue finds the RadFilter from the
 * selection or the smart-tag list and fills a combo box. It does this by walking naming containers
 * from the filter up to the page. It then shows the box through the editor service. The selection
 * handler writes the property through TypeDescriptor, and EditValue itself returns the value it
 * was given.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using SelleZo.Rad.Web.UI;


namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Provides a UI typeconverter resulting in a select that lists all filterable containers on the page
    /// </summary>
    public class RadFilterFilterableControlEditor : System.Drawing.Design.UITypeEditor
    {
        #region Vars

        /// <summary>
        /// Returns the control's ID when it implements IRadFilterableContainer, else null. An empty
        /// ID returns null early. A null ID also yields null because val is just the ID.
        /// </summary>
        private readonly UI.Functions.TFunc<System.Web.UI.Control, object> isValidFilterableContainer = control =>
        {        //empty IDs are not allowed and controls that are not filterable containers are not legal
            if (control.ID == String.Empty)
            {
                return null;
            }

            object val = null;

            if (control is IRadFilterableContainer)
            {
                val = control.ID;
            }

            return val;
        };

        /// <summary>
        /// These three fields are replaced on every EditValue call and are read later by the
        /// selection handler.
        /// </summary>
        internal IWindowsFormsEditorService editorService;
        internal IComponent component;
        internal ComboBox ComboBox1;

        #endregion


        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return System.Drawing.Design.UITypeEditorEditStyle.DropDown;
        }

        public override bool IsDropDownResizable
        {
            get { return false; }
        }

        internal static IComponent GetComponent(IServiceProvider serviceProvider)
        {
            // Takes the designer's primary selection. The cast throws if it is not an IComponent,
            // and the result is null when nothing is selected.
            return (IComponent)((ISelectionService)serviceProvider.GetService(typeof(ISelectionService))).PrimarySelection;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            this.component = GetComponent(provider);
            // Check for SmartTag implementation
            if (this.component == null)
            {
                // With no selection, the editor was opened from the smart-tag panel, so the
                // component is read from the action list instance.
                this.component = ((DesignerActionList)context.Instance).Component;
            }

            this.editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            this.ComboBox1 = new ComboBox();
            this.ComboBox1.AutoCompleteMode = AutoCompleteMode.Append;
            this.ComboBox1.AutoCompleteSource = AutoCompleteSource.ListItems;
            // Simple style shows the list permanently inside the drop-down, so a click picks an
            // entry without opening a second list.
            this.ComboBox1.DropDownStyle = ComboBoxStyle.Simple;
            this.ComboBox1.SelectedValueChanged += ComboBox1_SelectedValueChanged;

            // The list is filled before the current ID is assigned, so the combo box already holds
            // the entries it selects from.
            this.LocateAllFilterableContainers(((RadFilter)this.component).NamingContainer);
            this.ComboBox1.SelectedValue = ((RadFilter)this.component).FilterContainerID;

            // Blocks until CloseDropDown is called from the selection handler or the drop-down is
            // dismissed.
            this.editorService.DropDownControl(this.ComboBox1);

            // The base UITypeEditor returns the incoming value, so the property change comes only
            // from the selection handler.
            return base.EditValue(context, provider, value);
        }

        private void ComboBox1_SelectedValueChanged(object sender, EventArgs e)
        {
            if (((ComboBox)sender).SelectedItem != null)
            {
                // Writes through the property descriptor so the designer records the change; a
                // null selection writes nothing.
                TypeDescriptor.GetProperties(typeof(RadFilter))["FilterContainerID"].SetValue(this.component, ((ComboBox)sender).SelectedItem);
            }

            if (this.editorService != null)
            {
                this.editorService.CloseDropDown();
            }
        }

        /// <summary>
        /// Checks only the direct children of each container, then recurses into its naming
        /// container. For example, a filter inside a user control on a page lists the user
        /// control's direct children, then the page's direct children, and stops at the page.
        /// </summary>
        private void LocateAllFilterableContainers(System.Web.UI.Control container)
        {
            foreach (System.Web.UI.Control ctrl in container.Controls)
            {
                object ctrlModel = isValidFilterableContainer(ctrl);
                if (ctrlModel != null)
                {
                    this.ComboBox1.Items.Add(ctrlModel);
                }

            }

            // if not the page itself
            if (container != container.Page)
                LocateAllFilterableContainers(container.NamingContainer);
        }

    }
}
