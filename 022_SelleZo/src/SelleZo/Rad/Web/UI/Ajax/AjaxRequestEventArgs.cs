using System;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>The argument a page's script passed to the AJAX manager's request (AjaxRequest).</summary>
    public class AjaxRequestEventArgs : EventArgs
    {
        public AjaxRequestEventArgs(string argument)
        {
            Argument = argument;
        }

        public string Argument { get; private set; }
    }

    public delegate void AjaxRequestEventHandler(object sender, AjaxRequestEventArgs e);
}
