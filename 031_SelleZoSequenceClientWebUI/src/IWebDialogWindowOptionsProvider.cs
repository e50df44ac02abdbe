/*
 * Returns WebDialogWindowOptions for a dialog window, given a service provider.
 */
using System;

namespace SelleZo.Sequence.Client.Web.UI
{
    public interface IWebDialogWindowOptionsProvider
    {
        WebDialogWindowOptions GetWindowOptions(IServiceProvider serviceProvider);
    }
}
