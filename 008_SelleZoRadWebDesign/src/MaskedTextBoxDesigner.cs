/*
 * Design-time support for the masked text box control. The designer puts its own smart tag list
 * ahead of the inherited lists and opens collection editors for the MaskParts and DisplayMaskParts
 * collections. Each editor call gets a descriptor context that returns the designer as the Windows
 * Forms editor service and sends every other service request to the component's site, so editor
 * dialogs are shown through the host's IUIService. The collection editor wraps the base edit in a
 * designer transaction with changing and changed notifications. Two modal editors edit the Mask
 * and DisplayMask strings through dialogs.
 */
namespace SelleZo.Rad.Web.Design
{
    using System;
    using System.Web.UI;
    using System.Web.UI.Design;
    using System.ComponentModel.Design;

    /// <summary>
    /// Acts both as the control designer and as the editor service handed to collection editors;
    /// the drop-down methods have empty bodies, so only ShowDialog does any work for an editor.
    /// </summary>
    internal class MaskedTextBoxDesigner : InputDesigner, System.Windows.Forms.Design.IWindowsFormsEditorService
    {
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection ret = new DesignerActionListCollection();

                // The masked text box list goes in ahead of the inherited lists, so its items come
                // first in the smart tag panel.
                ret.Add(new RadMaskedTextBoxActionList(this));
                ret.AddRange(base.ActionLists);

                return ret;
            }
        }

        /// <summary>
        /// Opens the collection editor on the control's MaskParts; any exception raised while
        /// editing is caught here and the call just returns.
        /// </summary>
        public void ShowMaskPartsCollectionEditor()
        {
            // Passing the component picks the two-argument constructor, which marks the editor as
            // called from the designer so EditValue skips its header setup.
            MaskPartCollectionEditor editor = new MaskPartCollectionEditor(typeof(SelleZo.Rad.Web.UI.MaskPartCollection), base.Component);
            RadMaskedTextBoxMaskPartsTypeDescriptorContext descriptorContext = new RadMaskedTextBoxMaskPartsTypeDescriptorContext(base.Component, this);

            try
            {
                // The context is given as both context and service provider, so the editor's
                // request for IWindowsFormsEditorService comes back to this designer and other
                // requests go to the component's site.
                editor.EditValue(descriptorContext, descriptorContext, ((SelleZo.Rad.Web.UI.RadMaskedTextBox)base.Component).MaskParts);
            }
            catch (Exception)
            {
 
            }
        }

        /// <summary>
        /// Same flow as ShowMaskPartsCollectionEditor, but the context reports the DisplayMaskParts
        /// descriptor and DisplayMaskParts is the collection edited.
        /// </summary>
        public void ShowDisplayMaskPartsCollectionEditor()
        {
            MaskPartCollectionEditor editor = new MaskPartCollectionEditor(typeof(SelleZo.Rad.Web.UI.MaskPartCollection), base.Component);
            RadMaskedTextBoxDisplayMaskPartsTypeDescriptorContext descriptorContext = new RadMaskedTextBoxDisplayMaskPartsTypeDescriptorContext(base.Component, this);

            try
            {
                editor.EditValue(descriptorContext, descriptorContext, ((SelleZo.Rad.Web.UI.RadMaskedTextBox)base.Component).DisplayMaskParts);
            }
            catch (Exception)
            {

            }
        }

        public void CloseDropDown()
        {
 
        }

        public void DropDownControl(System.Windows.Forms.Control control)
        {
 
        }

        public System.Windows.Forms.DialogResult ShowDialog(System.Windows.Forms.Form dialog)
        {
            // The dialog is shown through the IUIService from the component's site, so the
            // component must be sited and the host must provide that service.
            return ((System.Windows.Forms.Design.IUIService)base.Component.Site.GetService(typeof(System.Windows.Forms.Design.IUIService))).ShowDialog(dialog);
        }
    }

    /// <summary>
    /// MaskParts context that captures the site once in its constructor, so the instance must
    /// already be sited then; the two contexts below read the instance's Site on every call
    /// instead.
    /// </summary>
    internal class MaskedTextBoxTypeDescriptorContext : System.ComponentModel.ITypeDescriptorContext, System.IServiceProvider
    {
        private System.ComponentModel.IComponent _instance;
        private MaskedTextBoxDesigner _designer;
        private System.ComponentModel.ISite _site;

        public MaskedTextBoxTypeDescriptorContext(System.ComponentModel.IComponent instance, MaskedTextBoxDesigner designer)
        {
            _instance = instance;
            _designer = designer;
            _site = instance.Site;
        }


        #region ITypeDescriptorContext Members

        public void OnComponentChanged()
        {

        }

        public System.ComponentModel.IContainer Container
        {
            get { return _site.Container; }
        }

        /// <summary>
        /// Always allows the change; the real notifications are raised by
        /// MaskPartCollectionEditor.EditValue through IComponentChangeService.
        /// </summary>
        public bool OnComponentChanging()
        {
            return true;
        }

        public object Instance
        {
            get { return _instance; }
        }

        public System.ComponentModel.PropertyDescriptor PropertyDescriptor
        {
            get { return System.ComponentModel.TypeDescriptor.GetProperties(_instance)["MaskParts"]; }
        }

        #endregion

        #region ISite Members

        /// <summary>
        /// Routing the editor service to the designer makes a collection editor's dialog end up in
        /// MaskedTextBoxDesigner.ShowDialog.
        /// </summary>
        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(System.Windows.Forms.Design.IWindowsFormsEditorService))
            {
                return _designer;
            }
            else
            {
                return _site.GetService(serviceType);
            }
        }

        #endregion
    }

    internal class MaskPartCollectionEditor : TelerikCollectionEditor
    {
        /// <summary>
        /// True when built with a component, false for the type-only constructor; EditValue sets
        /// header properties only when it is false.
        /// </summary>
        private bool CalledFromDesigner;

        public MaskPartCollectionEditor(Type type, System.ComponentModel.IComponent component)
            : base(type, component, "RadMaskedTextBox")
        {
            this.CalledFromDesigner = true;
        }

        public MaskPartCollectionEditor(Type type)
            : base(type)
        {
            this.CalledFromDesigner = false;
        }

        /// <summary>
        /// New entries can be any of these seven mask part types, offered in this order.
        /// </summary>
        protected override Type[] CreateNewItemTypes()
        {
            return new Type[] { typeof(SelleZo.Rad.Web.UI.LiteralMaskPart), 
                                typeof(SelleZo.Rad.Web.UI.DigitMaskPart), 
                                typeof(SelleZo.Rad.Web.UI.EnumerationMaskPart), 
                                typeof(SelleZo.Rad.Web.UI.NumericRangeMaskPart), 
                                typeof(SelleZo.Rad.Web.UI.LowerMaskPart), 
                                typeof(SelleZo.Rad.Web.UI.UpperMaskPart), 
                                typeof(SelleZo.Rad.Web.UI.FreeMaskPart) };
        }

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
            object returnObject;

            // Outside the designer path the header is set from the edited control, or from a fresh
            // control when the context instance is not one.
            if (!this.CalledFromDesigner)
            {
                SelleZo.Rad.Web.UI.RadMaskedTextBox radMaskedTextBox = context.Instance as SelleZo.Rad.Web.UI.RadMaskedTextBox;
                if (radMaskedTextBox == null)
                {
                    radMaskedTextBox = new SelleZo.Rad.Web.UI.RadMaskedTextBox();
                }
                SetHeaderProperties(radMaskedTextBox, "RadMaskedTextBox");
            }
            // Starts as the incoming value, so with no provider the collection comes back
            // unchanged and no editor opens.
            returnObject = value;

            if (provider != null)
            {
                System.ComponentModel.Design.DesignerTransaction transaction;
                System.ComponentModel.Design.IDesignerHost host = (System.ComponentModel.Design.IDesignerHost)provider.GetService(typeof(System.ComponentModel.Design.IDesignerHost));
                transaction = host.CreateTransaction("ChunkCollectionEditor");
                try
                {
                    // tell the designer that the component will be changed
                    System.ComponentModel.Design.IComponentChangeService changeService = (System.ComponentModel.Design.IComponentChangeService)provider.GetService(typeof(System.ComponentModel.Design.IComponentChangeService));
                    // A null member tells the change service that any part of the component may
                    // change.
                    changeService.OnComponentChanging(context.Instance, null);
                    try
                    {
                        returnObject = base.EditValue(context, provider, value);
                    }
                    finally
                    {
                        // Placed in finally so each changing notification is paired with a changed
                        // one, even when the base edit throws.
                        changeService.OnComponentChanged(context.Instance, null, null, null);
                    }
                    transaction.Commit();
                }
                catch (Exception)
                {
                    // Any exception, from the notifications or the edit, cancels the transaction
                    // and is not rethrown; if it came before base.EditValue returned, the original
                    // value is returned.
                    transaction.Cancel();
                }
            }

            return returnObject;
        }
    }

    /// <summary>
    /// Context for MaskParts that reaches the site through the instance on each call, so the
    /// instance only has to be sited when those members run.
    /// </summary>
    internal class RadMaskedTextBoxMaskPartsTypeDescriptorContext : System.ComponentModel.ITypeDescriptorContext, System.IServiceProvider
    {
        private System.ComponentModel.IComponent _instance;
        private MaskedTextBoxDesigner _designer;

        public RadMaskedTextBoxMaskPartsTypeDescriptorContext(System.ComponentModel.IComponent instance, MaskedTextBoxDesigner designer)
        {
            _instance = instance;
            _designer = designer;
        }

        #region ITypeDescriptorContext Members

        public void OnComponentChanged()
        {

        }

        public System.ComponentModel.IContainer Container
        {
            get { return _instance.Site.Container; }
        }

        public bool OnComponentChanging()
        {
            return true;
        }

        public object Instance
        {
            get { return _instance; }
        }

        public System.ComponentModel.PropertyDescriptor PropertyDescriptor
        {
            // Tells the collection editor which property it edits.
            get { return System.ComponentModel.TypeDescriptor.GetProperties((_instance as SelleZo.Rad.Web.UI.RadMaskedTextBox))["MaskParts"]; }
        }

        #endregion

        #region ISite Members

        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(System.Windows.Forms.Design.IWindowsFormsEditorService))
            {
                return _designer;
            }
            else
            {
                return _instance.Site.GetService(serviceType);
            }
        }

        #endregion
    }

    /// <summary>
    /// Identical to the MaskParts context except that PropertyDescriptor names DisplayMaskParts.
    /// </summary>
    internal class RadMaskedTextBoxDisplayMaskPartsTypeDescriptorContext : System.ComponentModel.ITypeDescriptorContext, System.IServiceProvider
    {
        private System.ComponentModel.IComponent _instance;
        private MaskedTextBoxDesigner _designer;

        public RadMaskedTextBoxDisplayMaskPartsTypeDescriptorContext(System.ComponentModel.IComponent instance, MaskedTextBoxDesigner designer)
        {
            _instance = instance;
            _designer = designer;
        }

        #region ITypeDescriptorContext Members

        public void OnComponentChanged()
        {

        }

        public System.ComponentModel.IContainer Container
        {
            get { return _instance.Site.Container; }
        }

        public bool OnComponentChanging()
        {
            return true;
        }

        public object Instance
        {
            get { return _instance; }
        }

        public System.ComponentModel.PropertyDescriptor PropertyDescriptor
        {
            get { return System.ComponentModel.TypeDescriptor.GetProperties((_instance as SelleZo.Rad.Web.UI.RadMaskedTextBox))["DisplayMaskParts"]; }
        }

        #endregion

        #region ISite Members

        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(System.Windows.Forms.Design.IWindowsFormsEditorService))
            {
                return _designer;
            }
            else
            {
                return _instance.Site.GetService(serviceType);
            }
        }

        #endregion
    }

    /// <summary>
    /// Property grid editor for the Mask string; the Modal edit style gives the property an
    /// ellipsis button that opens the dialog.
    /// </summary>
    public class MaskPropertyEditor : System.Drawing.Design.UITypeEditor
    {
        public MaskPropertyEditor()
        {

        }

        /// <summary>
        /// Static, so the dialog can be shown without an editor instance; on OK the dialog's mask
        /// is returned, otherwise the control's current Mask, so cancelling writes back the value
        /// already there.
        /// </summary>
        internal static string EditValue(SelleZo.Rad.Web.UI.RadMaskedTextBox target)
        {
            MaskEditorDialog dialog = new MaskEditorDialog(target);

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                return dialog.Mask;
            }
            else
            {
                return target.Mask;
            }
        }

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
            if (context != null && provider != null)
            {
                // The incoming value is ignored and the dialog is built on the context's instance.
                return EditValue(context.Instance as SelleZo.Rad.Web.UI.RadMaskedTextBox);
            }

            // Without both a context and a provider no dialog opens and the value is kept as is.
            return value;
        }

        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return System.Drawing.Design.UITypeEditorEditStyle.Modal;
        }
    }

    /// <summary>
    /// Modal editor for DisplayMask, built the same way as MaskPropertyEditor but with the display
    /// mask dialog.
    /// </summary>
    public class DisplayMaskPropertyEditor : System.Drawing.Design.UITypeEditor
    {
        public DisplayMaskPropertyEditor()
        {

        }

        internal static string EditValue(SelleZo.Rad.Web.UI.RadMaskedTextBox target)
        {
            DisplayMaskEditorDialog dialog = new DisplayMaskEditorDialog(target);

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                return dialog.Mask;
            }
            else
            {
                // Any result other than OK returns the control's current DisplayMask, leaving the
                // property as it was.
                return target.DisplayMask;
            }
        }

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
            if (context != null && provider != null)
            {
                return EditValue(context.Instance as SelleZo.Rad.Web.UI.RadMaskedTextBox);
            }

            return value;
        }

        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return System.Drawing.Design.UITypeEditorEditStyle.Modal;
        }
    }
}
