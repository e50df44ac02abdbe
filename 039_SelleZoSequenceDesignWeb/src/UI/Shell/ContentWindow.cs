/*
 * Defines windows whose body comes from a Content template. The template is instantiated only when
 * the window is switched to content mode, so in frame mode it renders without those controls;
 * DocumentWindow is a ContentWindow with nothing added.
 */
using System.ComponentModel;

using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Shell
{
    [ParseChildren(true)]
    public class ContentWindow : Window, INamingContainer
    {
        private ITemplate content;

        [
        Browsable(false),
        DefaultValue(null),
        PersistenceMode(PersistenceMode.InnerProperty),
        TemplateContainer(typeof(ContentWindow))
        ]
        public ITemplate Content
        {
            get
            {
                return content;
            }
            set
            {
                content = value;
                ResetChildControlsCreated();
            }
        }

        [Browsable(false)]
        public override ControlCollection Controls
        {
            get
            {
                EnsureChildControls();
                return base.Controls;
            }
        }

        internal override void SetRenderMode(WindowRenderMode renderMode)
        {
            base.SetRenderMode(renderMode);
            // EnsureChildControls runs first so that the controls added next are not discarded by
            // a later first call to CreateChildControls.
            EnsureChildControls();

            if (content != null && renderMode == WindowRenderMode.Content)
            {
                content.InstantiateIn(this);
            }
        }
    }

    [ParseChildren(true)]
    public class DocumentWindow : ContentWindow
    {
        public DocumentWindow()
        {
        }
    }
}
