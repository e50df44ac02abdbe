using System.ComponentModel;
using System.Web.UI.HtmlControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// The button an input may show after its text (an anchor, <see cref="ButtonContainer"/>, that a
    /// derived control fills and adds to its children). Used by 039's expression pickers.
    /// </summary>
    public abstract partial class RadInputControl
    {
        private HtmlGenericControl buttonContainer;

        [DefaultValue(false)]
        public virtual bool ShowButton
        {
            get { return GetViewStateValue("ShowButton", false); }
            set { ViewState["ShowButton"] = value; }
        }

        [DefaultValue("")]
        public virtual string ButtonCssClass
        {
            get { return GetViewStateValue("ButtonCssClass", string.Empty); }
            set { ViewState["ButtonCssClass"] = value; }
        }

        [Browsable(false)]
        public HtmlGenericControl ButtonContainer
        {
            get
            {
                if (this.buttonContainer == null)
                {
                    this.buttonContainer = new HtmlGenericControl("a");
                }
                return this.buttonContainer;
            }
        }
    }
}
