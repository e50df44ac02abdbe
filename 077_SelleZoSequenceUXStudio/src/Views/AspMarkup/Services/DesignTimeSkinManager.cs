using System;
using System.Web.UI;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Services
{
    /// <summary>
    /// Added to the design-time page of a form: before the page renders, the stylesheet of each skinned
    /// control's skin is linked in the page's header, through a style sheet manager of its own, so the
    /// surface shows the controls as the running form does.
    /// </summary>
    internal abstract class DesignTimeSkinManager : Control
    {
        private readonly RadStyleSheetManager styleSheetManager = new RadStyleSheetManager();

        protected DesignTimeSkinManager(Page page)
        {
            this.Page = page;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Controls.Add(styleSheetManager);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            RegisterSkins(Page);
        }

        private void RegisterSkins(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                var skinnable = control as ISkinnableControl;
                if (skinnable != null && skinnable.EnableEmbeddedSkins && !string.IsNullOrEmpty(skinnable.Skin))
                {
                    styleSheetManager.RegisterSkinnableControl(skinnable);
                }
                RegisterSkins(control);
            }
        }
    }

    /// <summary>The skin manager of the design-time page of a v7 form.</summary>
    internal sealed class DesignTimeSkinManagerV7 : DesignTimeSkinManager
    {
        internal DesignTimeSkinManagerV7(Page page)
            : base(page)
        {
        }
    }

    /// <summary>The skin manager of the design-time page of a v8 form.</summary>
    internal sealed class DesignTimeSkinManagerV8 : DesignTimeSkinManager
    {
        internal DesignTimeSkinManagerV8(Page page)
            : base(page)
        {
        }
    }
}
