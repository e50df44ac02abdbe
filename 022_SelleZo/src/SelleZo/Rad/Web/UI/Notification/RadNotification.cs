using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A notification shown over the page: its text, or the content template the page gives it.</summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadNotification : RadWebControl
    {
        private Control contentContainer;

        [DefaultValue("")]
        public string Text
        {
            get { return GetViewStateValue("Text", string.Empty); }
            set { ViewState["Text"] = value; }
        }

        /// <summary>The notification's content from the page, placed in <see cref="ContentContainer"/>.</summary>
        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateInstance(TemplateInstance.Single)]
        public ITemplate ContentTemplate { get; set; }

        /// <summary>The container the content template is instantiated in.</summary>
        [Browsable(false)]
        public Control ContentContainer
        {
            get
            {
                EnsureChildControls();
                return contentContainer;
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            contentContainer = new Control();
            if (ContentTemplate != null)
            {
                ContentTemplate.InstantiateIn(contentContainer);
            }
            Controls.Add(contentContainer);
        }
    }
}
