/*
 * Edits a ControlParameter by listing in a combo box the controls whose type declares a named
 * ControlValuePropertyAttribute. The chosen control's ID and value property name are written back
 * to the parameter. A ViewState flag, cleared whenever a parameter is loaded, makes the list
 * rebuild once at pre-render and select the current ControlID; later postbacks keep the list.
 * Candidates come from the container of the design surface's element designer component and from
 * each naming container above it, found through the control designer adapters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Design.Web;
using SelleZo.Sequence.Forms.Web;
using SelleZo.Sequence.Forms.Web.UI;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource.Parameters
{
    [SuppressMessage("Microsoft.Reliability", "CA2006:UseSafeHandleToEncapsulateNativeResources", Justification = "Implements IDisposable")]
    public partial class ControlParameterEditor : StaticParameterEditor
    {
        private Label controlIdLabel;

        /// <summary>
        /// Stored in ViewState with a default of false so that it survives postbacks; when true,
        /// the combo box items already match the loaded parameter.
        /// </summary>
        private bool Initialized
        {
            get => SelleZo.Sequence.Web.UI.UIExtensions.Get(ViewState, "initialized", false);
            set => ViewState.Set<bool>("initialized", value);
        }

        protected internal override Parameter CreateParameter()
        {
            return new ControlParameter();
        }

        protected override void Initialize(Parameter parameter)
        {
            // Cleared before the base load so the next OnPreRender rebuilds the list for the new
            // parameter.
            Initialized = false;
            base.Initialize(parameter);
        }

        protected override void OnPreRender(EventArgs e)
        {
            // The flag is set before populating, so repeated pre-renders skip the rebuild until
            // Initialize clears it again.
            if (!Initialized)
            {
                Initialized = true;
                PopulatePageControls();

                var param = (ControlParameter) Parameter;
                controlIdComboBox.SelectedValue = param.ControlID;
            }
        }

        private void OnControlIdComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            var param = (ControlParameter) Parameter;
            
            var selectedItem = controlIdComboBox.SelectedItem;

            param.ControlID = selectedItem.Value;
            // Each item carries its value property name in a "propertyName" attribute, so one
            // selection fills both parameter fields; the leading blank item is given no such
            // attribute.
            param.PropertyName = selectedItem.Attributes["propertyName"];

            OnParameterChange();
        }

        private void PopulatePageControls()
        {
            controlIdComboBox.Items.Clear();

            var formDesignSurfacePage = Page as FormElementDesignSurfacePage;

            // The blank first item lets the user choose no control, and it is added even when the
            // page is not a design surface page.
            controlIdComboBox.Items.Add(new RadComboBoxItem(string.Empty, string.Empty));

            if (formDesignSurfacePage != null)
            {
                using (var session = formDesignSurfacePage.CreateElementReadSession())
                {
                    if (session.ElementDesigner != null)
                    {
                        foreach (RadComboBoxItem item in GetControlListItems(session.ElementDesigner.Component as Control))
                        {
                            var newItem = new RadComboBoxItem(item.Text, item.Value);
                            newItem.Attributes["propertyName"] = item.Attributes["propertyName"];
                            controlIdComboBox.Items.Add(newItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns combo box items for the controls, in the specified control's naming container and those above it,
        /// that declare a value property.
        /// </summary>
        /// <param name="control">The designer component instance that corresponds to the form element designer surface</param>
        /// <returns>A collection of control list items.</returns>
        private static IList<RadComboBoxItem> GetControlListItems(Control control)
        {
            IList<RadComboBoxItem> controls = new List<RadComboBoxItem>();

            // RAD-129 : Populate the Control ID list in the Data Source Wizard with all controls from different naming containers
            foreach (Control component in ControlParameterEditorHelper.GetAllControls(control))
            {
                // A control is listed only when its type descriptor reports a
                // ControlValuePropertyAttribute with a non-empty Name; its ID serves as both text
                // and value.
                var attr = (ControlValuePropertyAttribute)TypeDescriptor.GetAttributes(component)[typeof(ControlValuePropertyAttribute)];
                if (attr != null && !string.IsNullOrEmpty(attr.Name))
                {
                    var newItem = new RadComboBoxItem(component.ID, component.ID);
                    newItem.Attributes["propertyName"] = attr.Name;
                    controls.Add(newItem);
                }
            }

            return controls;
        }

        private static class ControlParameterEditorHelper
        {
            /// <summary>
            /// Starts at component and climbs through naming containers until an adapter or naming
            /// container designer is missing, so the list runs from the innermost container to the
            /// outermost.
            /// </summary>
            internal static IList<Control> GetAllControls(Control component)
            {
                var controls = new List<Control>();
                while (component != null)
                {
                    IList<Control> localControls = GetControlsInContainer(component);
                    controls.AddRange(localControls);

                    IControlDesignerView adapter = ControlDesignerAdapter.GetControlDesignerAdapter(component);
                    // Reset before the lookup so the loop ends when no parent naming container is
                    // found.
                    component = null;
                    if (adapter != null && adapter.NamingContainerDesigner != null)
                    {
                        component = adapter.NamingContainerDesigner.Component as Control;
                    }
                }

                return controls;
            }

            private static IList<Control> GetControlsInContainer(Control component)
            {
                var controls = new List<Control>();

                // A control that is not sited, or whose site has no container, contributes
                // nothing; components without an ID are skipped.
                if (component.Site != null && component.Site.Container != null)
                {
                    foreach (var item in component.Site.Container.Components)
                    {
                        Control childComponent = item as Control;
                        if (childComponent != null && !String.IsNullOrEmpty(childComponent.ID))
                        {
                            controls.Add(childComponent);
                        }
                    }
                }

                return controls;
            }
        }
    }
}
