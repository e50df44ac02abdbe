/*
 * A RadWindow preset as a modal dialog that can be moved and closed, with no status bar and hidden
 * on page load. The presets are set before base.OnInit runs.
 */
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Sequence.Client.Web.UI.Controls
{
    [AspNetHostingPermission(SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class ModalWindow : RadWindow
    {
        protected override void OnInit(EventArgs e)
        {
            Modal = true;
            Behaviors = WindowBehaviors.Move | WindowBehaviors.Close;
            VisibleStatusbar = false;
            VisibleOnPageLoad = false;

            base.OnInit(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }

        protected override IEnumerable<ScriptReference> GetScriptReferences()
        {
            // Without a page, an empty sequence is returned and the base script lookup is skipped.
            if (Page == null)
            {
                return new ScriptReference[] { };
            }

            return base.GetScriptReferences();
        }
    }
}
