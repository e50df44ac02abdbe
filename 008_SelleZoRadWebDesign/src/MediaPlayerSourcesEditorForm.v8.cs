/*
 * Wraps the designer's collection editor for a RadMediaPlayer's sources so that only
 * MediaPlayerSource items can be added. EditValue works out the player from the context instance,
 * which is either the player itself or its smart-tag action list. It then runs the base edit
 * inside a designer transaction, between component-changing and component-changed notifications.
 * MediaPlayerTypeDescriptorContext serves as both context and service provider for that call: it
 * exposes the "Sources" property and sends editor-service requests to the designer and all other
 * requests to the component's site.
 */
using System;

using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Reflection;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    internal class MediaPlayerSourcesEditorForm : TelerikCollectionEditor
    {
        public MediaPlayerSourcesEditorForm(Type type, IComponent component, string title)
            : base(type, component, title)
        {
            
        }

        protected override Type[] CreateNewItemTypes()
        {
            // The editor offers no item types other than MediaPlayerSource.
            return new Type[] { typeof(MediaPlayerSource) };
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            object retVal = value;
            System.ComponentModel.Design.IComponentChangeService cs = null;
            System.ComponentModel.Design.DesignerTransaction dt = null;
            if (!(provider == null))
            {
                System.ComponentModel.Design.IDesignerHost host = (System.ComponentModel.Design.IDesignerHost)provider.GetService(typeof(System.ComponentModel.Design.IDesignerHost));
                RadMediaPlayer mediaPlayer = null;
                // The smart-tag action list is handled too, because its Component is the player
                // being designed.
                if (context.Instance is RadMediaPlayer)
                {
                    mediaPlayer = ((RadMediaPlayer)(context.Instance));
                }
                else if (context.Instance is MediaPlayerDesignerActionList)
                {
                    mediaPlayer = ((RadMediaPlayer)((MediaPlayerDesignerActionList)(context.Instance)).Component);
                }
                if (mediaPlayer == null)
                {
                    // If neither case matches, the incoming value is returned unchanged and no
                    // transaction is opened.
                    return retVal;
                }
                dt = host.CreateTransaction("MediaPlayerColumnsEditor");
                try
                {
                    cs = (System.ComponentModel.Design.IComponentChangeService)provider.GetService(typeof(System.ComponentModel.Design.IComponentChangeService));
                    // Changing is raised before the edit; the finally block raises Changed even
                    // when the base edit throws, so the two notifications stay paired.
                    cs.OnComponentChanging(mediaPlayer, null);
                    try
                    {
                        retVal = base.EditValue(context, provider, value);
                    }
                    finally
                    {
                        cs.OnComponentChanged(mediaPlayer, null, null, null);
                    }
                    // Commit is reached only if nothing above threw.
                    dt.Commit();
                }
                catch
                {
                    // Any exception cancels the transaction and is not rethrown; if the base edit
                    // itself threw, retVal still holds the incoming value.
                    dt.Cancel();
                }
            }
            return retVal;
        }
    }

    internal class MediaPlayerTypeDescriptorContext : ITypeDescriptorContext, IServiceProvider
    {
        private IComponent _instance;
        private RadMediaPlayerDesigner _designer;
        public MediaPlayerTypeDescriptorContext(IComponent instance, RadMediaPlayerDesigner designer)
        {
            _instance = instance;
            _designer = designer;
        }
        public void OnComponentChanged()
        {
            
        }

        public System.ComponentModel.IContainer Container
        {
            get
            {
                // Requires the component to be sited, since both this and GetService go through
                // Site.
                return _instance.Site.Container;
            }
        }

        public bool OnComponentChanging()
        {
            // The context raises no notifications itself; EditValue raises them through
            // IComponentChangeService instead.
            return true;
        }

        public object Instance
        {
            get
            {
                return _instance;
            }
        }

        public System.ComponentModel.PropertyDescriptor PropertyDescriptor
        {
            get
            {
                return System.ComponentModel.TypeDescriptor.GetProperties(_instance)["Sources"];
            }
        }

        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(System.Windows.Forms.Design.IWindowsFormsEditorService))
            {
                // The designer implements IWindowsFormsEditorService, and its ShowDialog displays
                // forms through the site's IUIService.
                return _designer;
            }
            return _instance.Site.GetService(serviceType); 
        }
    }
}
